/*
 * Holds five on/off display options for a screening graph, each an Option kept in a change-tracked
 * property, and lists them through Options for OptionsBase. The public constructors only pick
 * starting values: enabled defaults, copies of another instance's options, or a serialized source.
 * They then chain into the private constructor, which creates the five properties through one
 * PropertyFactory and replaces any null Option with an enabled default. It then sets every label
 * from resources and finally captures the Option instances in the options list. Each change the
 * factory reports is raised again under the same property name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{

    public class ScreeningGraphOptions : OptionsBase
    {
        /// <summary>
        /// Starting values for the two constructors that do not deserialize; wrapping them in a
        /// DelegateValueChooser lets all three paths meet in the private constructor.
        /// </summary>
        private class Initializer : IScreeningGraphOptions
        {
            public Option TympanometryGraph { get; set; }
            public Option NormativeCurve { get; set; }
            public Option TympInformation { get; set; }
            public Option TympReference { get; set; }
            public Option ReflexInformation { get; set; }
        }


        #region Constants 

        private const string VersionValue = "1.0";
        /// <summary>
        /// These names come from the property expressions and are the names each property is
        /// created under in the factory.
        /// </summary>
        public static readonly string TympanometryGraphPropertyName = GetPropertyName(p => p.TympanometryGraph);
        public static readonly string NormativeCurvePropertyName = GetPropertyName(p => p.NormativeCurve);
        public static readonly string TympInformationPropertyName = GetPropertyName(p => p.TympInformation);
        public static readonly string TympReferencePropertyName = GetPropertyName(p => p.TympReference);
        public static readonly string ReflexInformationPropertyName = GetPropertyName(p => p.ReflexInformation);
        public const string Moniker = "ScreeningGraphOptions";


        #endregion


        #region Fields

        private readonly PropertyFactory<Option> propertyFactory;

        private readonly Property<Option> tympanometryGraphProperty;
        private readonly Property<Option> normativeCurveProperty;
        private readonly Property<Option> tympInformationProperty;
        private readonly Property<Option> tympReferenceProperty;
        private readonly Property<Option> reflexInformationProperty;

        private readonly List<Option> options;

        #endregion


        #region Construction

        /// <summary>
        /// Every option starts enabled, and the string given to each Option matches its property
        /// name.
        /// </summary>
        public ScreeningGraphOptions() : this(new DelegateValueChooser<IScreeningGraphOptions>(
            new Initializer
                {TympanometryGraph = new Option(true, "TympanometryGraph"), NormativeCurve = new Option(true, "NormativeCurve"),
                 TympInformation = new Option(true, "TympInformation"), TympReference = new Option(true, "TympReference"),
                 ReflexInformation = new Option(true, "ReflexInformation")}))
        { }

        /// <summary>
        /// Each option is rebuilt with new Option from the source's value, so setting labels on the
        /// copy leaves the source's Option objects untouched.
        /// </summary>
        public ScreeningGraphOptions(ScreeningGraphOptions other) : this(new DelegateValueChooser<IScreeningGraphOptions>(
            new Initializer
                {TympanometryGraph = new Option(other.TympanometryGraph), NormativeCurve = new Option(other.NormativeCurve), TympInformation = new Option(other.TympInformation),
                 TympReference = new Option(other.TympReference), ReflexInformation = new Option(other.ReflexInformation)}))
        { }

        /// <summary>
        /// Any option chosen as null here is replaced with an enabled default in
        /// CheckMissingOptions.
        /// </summary>
        public ScreeningGraphOptions(IObjectSource objectSource) : this(new DeserializerValueChooser<IScreeningGraphOptions>(objectSource)) { }

        [SuppressMessage("ReSharper", "AccessToStaticMemberViaDerivedType")]
        private ScreeningGraphOptions(IValueChooser<IScreeningGraphOptions> initialValueChooser)
        {
            // Only the property name is taken from the factory's change event and raised again as
            // this object's own notification.
            propertyFactory = new PropertyFactory<Option>(
                (sender, args) => RaisePropertyChangedEvent(args.PropertyName));

            propertyFactory.CreateProperty(TympanometryGraphPropertyName,
                out tympanometryGraphProperty,
                initialValueChooser.ChooseSerializable(p => p.TympanometryGraph,
                    TypeUtil.GetType(() => TympanometryGraph)));

            propertyFactory.CreateProperty(NormativeCurvePropertyName,
                out normativeCurveProperty,
                initialValueChooser.ChooseSerializable(p => p.NormativeCurve,
                    TypeUtil.GetType(() => NormativeCurve)));

            propertyFactory.CreateProperty(TympInformationPropertyName,
                out tympInformationProperty,
                initialValueChooser.ChooseSerializable(p => p.TympInformation,
                    TypeUtil.GetType(() => TympInformation)));

            propertyFactory.CreateProperty(TympReferencePropertyName,
                out tympReferenceProperty,
                initialValueChooser.ChooseSerializable(p => p.TympReference,
                    TypeUtil.GetType(() => TympReference)));

            propertyFactory.CreateProperty(ReflexInformationPropertyName,
                out reflexInformationProperty,
                initialValueChooser.ChooseSerializable(p => p.ReflexInformation,
                    TypeUtil.GetType(() => ReflexInformation)));

            // All five properties must exist before this call, because CheckMissingOptions and
            // SetOptionLabels both work through each property's Value.
            CtorHelper();

            // The list keeps the Option instances held after CtorHelper, in this order, with
            // ReflexInformation before TympReference; Options yields them in this order.
            options = new List<Option>
            {
                TympanometryGraph,
                NormativeCurve,
                TympInformation,
                ReflexInformation,
                TympReference
            };
        }

        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        #endregion


        #region Properties

        /// <summary>
        /// The setters are protected, so only this class and derived classes can replace an Option
        /// instance.
        /// </summary>
        public Option TympanometryGraph
        {
            get => tympanometryGraphProperty.Value;
            protected set => tympanometryGraphProperty.Value = value;
        }

        public Option NormativeCurve
        {
            get => normativeCurveProperty.Value;
            protected set => normativeCurveProperty.Value = value;
        }

        public Option TympInformation
        {
            get => tympInformationProperty.Value;
            protected set => tympInformationProperty.Value = value;
        }

        public Option TympReference
        {
            get => tympReferenceProperty.Value;
            protected set => tympReferenceProperty.Value = value;
        }

        public Option ReflexInformation
        {
            get => reflexInformationProperty.Value;
            protected set => reflexInformationProperty.Value = value;
        }
        
        public override IEnumerable<Option> Options => options;

        private static string GetPropertyName(Expression<Func<ScreeningGraphOptions, object>> propertyExpression) =>
            TypeUtil.GetPropertyName(propertyExpression);

        #endregion


        #region Functions

        /// <summary>
        /// Labels are always overwritten with resource text, so a label carried in by a copied or
        /// deserialized Option does not survive construction.
        /// </summary>
        protected override void SetOptionLabels()
        {
            tympanometryGraphProperty.Value.Label = Resources.TympanometryGraphPhrase;
            normativeCurveProperty.Value.Label = Resources.NormativeCurvePhrase;
            tympInformationProperty.Value.Label = Resources.TympInformationPhrase;
            tympReferenceProperty.Value.Label = Resources.TympReferencePhrase;
            reflexInformationProperty.Value.Label = Resources.ReflexInformationPhrase;
        }

        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// This must run before SetOptionLabels, which writes to each Value and would throw a
        /// NullReferenceException on a null Option; afterwards all five properties hold an Option.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (tympanometryGraphProperty.Value is null) tympanometryGraphProperty.Value = 
                new Option(true, "TympanometryGraph");
            
            if (normativeCurveProperty.Value is null) normativeCurveProperty.Value = 
                new Option(true, "NormativeCurve");

            if (tympInformationProperty.Value is null) tympInformationProperty.Value = 
                new Option(true, "TympInformation");

            if (tympReferenceProperty.Value is null) tympReferenceProperty.Value = 
                new Option(true, "TympReference");

            if (reflexInformationProperty.Value is null) reflexInformationProperty.Value = 
                new Option(true, "ReflexInformation");
        }

        #endregion


        #region Interface Implementations

        #region IDisposable implementation

        /// <summary>
        /// The base class is disposed first, then the factory, and the options list is emptied so
        /// Options yields nothing afterwards.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
            options.Clear();
        }

        #endregion

        #endregion

    }
}
