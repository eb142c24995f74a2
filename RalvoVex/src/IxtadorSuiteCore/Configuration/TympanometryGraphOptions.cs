/*
 * Holds four Option settings for a tympanometry graph: the graph itself, a normative curve,
 * tympanometry information and a reference, each created with a moniker and labeled from
 * resources. Every public constructor chains into the one taking a value chooser. That constructor
 * creates the four properties in a PropertyFactory, runs CtorHelper to replace any null Option
 * with a default and set the labels, and finally collects the four Options into the list exposed
 * by Options. Factory change notices are re-raised on this object by property name.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class TympanometryGraphOptions : OptionsBase
    {
        private const string VersionValue = "1.0";
        /// <summary>
        /// The option monikers are passed into each default Option; the same constants appear in
        /// the parameterless constructor and in CheckMissingOptions, so both paths create identical
        /// defaults.
        /// </summary>
        public const string Moniker = "TympanometryGraphOptions";
        public const string TympanometryGraphMoniker = "TympanometryGraph";
        public const string NormativeCurveMoniker = "NormativeCurve";
        public const string TympInformationMoniker = "TympInformation";
        public const string TympReferenceMoniker = "TympReference";

        /// <summary>
        /// Private carrier implementing the interface, so a DelegateValueChooser can read the four
        /// initial Options from plain properties.
        /// </summary>
        private class Initializer : ITympanometryGraphOptions
        {
            public Option TympanometryGraph { get; set; }
            public Option NormativeCurve { get; set; }
            public Option TympInformation { get; set; }
            public Option TympReference { get; set; }
        }

        private readonly PropertyFactory<Option> propertyFactory;

        public static readonly string TympanometryGraphPropertyName = GetPropertyName(p => p.TympanometryGraph);
        private readonly Property<Option> tympanometryGraphProperty;
        /// <summary>
        /// Setters are protected, so outside code can read the Option instances but not replace
        /// them.
        /// </summary>
        public Option TympanometryGraph
        {
            get { return tympanometryGraphProperty.Value; }
            protected set { tympanometryGraphProperty.Value = value; }
        }

        public static readonly string NormativeCurvePropertyName = GetPropertyName(p => p.NormativeCurve);
        private readonly Property<Option> normativeCurveProperty;
        public Option NormativeCurve
        {
            get { return normativeCurveProperty.Value; }
            protected set { normativeCurveProperty.Value = value; }
        }

        public static readonly string TympInformationPropertyName = GetPropertyName(p => p.TympInformation);
        private readonly Property<Option> tympInformationProperty;
        public Option TympInformation
        {
            get { return tympInformationProperty.Value; }
            protected set { tympInformationProperty.Value = value; }
        }

        public static readonly string TympReferencePropertyName = GetPropertyName(p => p.TympReference);
        private readonly Property<Option> tympReferenceProperty;
        public Option TympReference
        {
            get { return tympReferenceProperty.Value; }
            protected set { tympReferenceProperty.Value = value; }
        }

        private readonly List<Option> options;

        /// <summary>
        /// Default path: each Option is created with true and its own moniker.
        /// </summary>
        public TympanometryGraphOptions()
            : this(new DelegateValueChooser<ITympanometryGraphOptions>(new Initializer()
            {
                TympanometryGraph = new Option(true, TympanometryGraphMoniker),
                NormativeCurve = new Option(true, NormativeCurveMoniker),
                TympInformation = new Option(true, TympInformationMoniker),
                TympReference = new Option(true, TympReferenceMoniker)
            }))
        {
        }

        /// <summary>
        /// Each Option is passed through new Option(...), so this instance holds new Option objects
        /// rather than the ones in other.
        /// </summary>
        public TympanometryGraphOptions(TympanometryGraphOptions other)
            : this(new DelegateValueChooser<ITympanometryGraphOptions>(new Initializer()
            {
                TympanometryGraph = new Option(other.TympanometryGraph),
                NormativeCurve = new Option(other.NormativeCurve),
                TympInformation = new Option(other.TympInformation),
                TympReference = new Option(other.TympReference)
            }))
        {
        }

        public TympanometryGraphOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<ITympanometryGraphOptions>(objectSource))
        {
        }

        /// <summary>
        /// All other constructors end here, so property creation, defaulting, labeling and list
        /// building happen once, in this order, whatever the source of values.
        /// </summary>
        public TympanometryGraphOptions(IValueChooser<ITympanometryGraphOptions> initialValueChooser)
        {
            // The handler passes only args.PropertyName on, so listeners of this object see the
            // same names the factory reports.
            propertyFactory = new PropertyFactory<Option>((sender, args) => RaisePropertyChangedEvent(args.PropertyName));
            // Besides the selector, ChooseSerializable also receives the type of each property
            // from TypeUtil.GetType.
            propertyFactory.CreateProperty(TympanometryGraphPropertyName, out tympanometryGraphProperty, initialValueChooser.ChooseSerializable(p => p.TympanometryGraph, TypeUtil.GetType(() => TympanometryGraph)));
            propertyFactory.CreateProperty(NormativeCurvePropertyName, out normativeCurveProperty, initialValueChooser.ChooseSerializable(p => p.NormativeCurve, TypeUtil.GetType(() => NormativeCurve)));
            propertyFactory.CreateProperty(TympInformationPropertyName, out tympInformationProperty, initialValueChooser.ChooseSerializable(p => p.TympInformation, TypeUtil.GetType(() => TympInformation)));
            propertyFactory.CreateProperty(TympReferencePropertyName, out tympReferenceProperty, initialValueChooser.ChooseSerializable(p => p.TympReference, TypeUtil.GetType(() => TympReference)));

            CtorHelper();

            // Built after CtorHelper so it holds the defaulted, labeled instances; it captures the
            // Option objects current at this point, and Options returns exactly this list.
            options = new List<Option>
            {
                TympanometryGraph,
                NormativeCurve,
                TympInformation,
                TympReference
            };
        }

        private void CtorHelper()
        {
            // Order matters: SetOptionLabels dereferences each property's Value, which would throw
            // on a null that CheckMissingOptions has not yet replaced.
            CheckMissingOptions();
            SetOptionLabels();
        }

        public override IEnumerable<Option> Options
        {
            get { return options; }
        }

        private static string GetPropertyName(Expression<Func<TympanometryGraphOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        protected override void SetOptionLabels()
        {
            // Labels are assigned on every construction, so even a deserialized or copied Option
            // gets its label from the current resource text.
            tympanometryGraphProperty.Value.Label = Resources.TympanometryGraphPhrase;
            normativeCurveProperty.Value.Label = Resources.NormativeCurvePhrase;
            tympInformationProperty.Value.Label = Resources.TympInformationPhrase;
            tympReferenceProperty.Value.Label = Resources.TympReferencePhrase;
        }

        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Each null property gets a fresh Option with true and its moniker, so a source lacking,
        /// say, TympReference still yields four Options with that one at its default.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (tympanometryGraphProperty.Value == null)
                tympanometryGraphProperty.Value = new Option(true, TympanometryGraphMoniker);
            if (normativeCurveProperty.Value == null)
                normativeCurveProperty.Value = new Option(true, NormativeCurveMoniker);
            if (tympInformationProperty.Value == null)
                tympInformationProperty.Value = new Option(true, TympInformationMoniker);
            if (tympReferenceProperty.Value == null)
                tympReferenceProperty.Value = new Option(true, TympReferenceMoniker);
        }

        /// <summary>
        /// Base cleanup runs first, then the factory, then each Option in the list is disposed and
        /// the list emptied, so Options yields nothing afterwards.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            options.ForEach(o => o.Dispose());
            options.Clear();
        }
    }
}
