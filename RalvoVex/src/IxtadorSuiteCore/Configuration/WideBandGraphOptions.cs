/*
 * Holds three on/off display options for a wide-band graph, each an Option kept in a Property. The
 * PropertyFactory's callback re-raises each change under the property name on this object. Every
 * constructor chains to the value-chooser one, with all-enabled defaults, copies of another
 * instance's options, or values read from an object source. That constructor replaces missing
 * options with enabled defaults, sets labels from resources, and then gathers the three options
 * into the list exposed as Options. Dispose releases the base, the factory and each listed option.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class WideBandGraphOptions : OptionsBase
    {
        private const string VersionValue = "1.0";
        public const string Moniker = "WideBandGraphOptions";

        /// <summary>
        /// Each option has a property name, used as its key when the factory creates it, and a
        /// moniker, passed to the Option constructor.
        /// </summary>
        public static readonly string WideBandTympanometryGraphPropertyName =
            GetPropertyName(p => p.WideBandTympanometryGraph);

        public const string WideBandTympanometryGraphMoniker = "WideBandTympanometryGraph";

        public static readonly string WideBandTympInformationPropertyName =
            GetPropertyName(p => p.WideBandTympInformation);

        public const string WideBandTympInformationMoniker = "WideBandTympInformation";

        public static readonly string WideBandTympReferencePropertyName =
            GetPropertyName(p => p.WideBandTympReference);

        public const string WideBandTympReferenceMoniker = "WideBandTympReference";

        private readonly PropertyFactory<Option> propertyFactory;
        private readonly Property<Option> widebandTympanometryGraphProperty;
        private readonly Property<Option> widebandTympInformationProperty;
        private readonly Property<Option> widebandTympReferenceProperty;

        private readonly List<Option> options;

        public WideBandGraphOptions()
            : this(new DelegateValueChooser<IWideBandGraphOptions>(new Initializer
            {
                WideBandTympanometryGraph = new Option(true, WideBandTympanometryGraphMoniker),
                WideBandTympInformation = new Option(true, WideBandTympInformationMoniker),
                WideBandTympReference = new Option(true, WideBandTympReferenceMoniker)
            }))
        {
        }

        /// <summary>
        /// Each option is rebuilt with Option's copy constructor, and SetOptionLabels sets the
        /// labels again afterwards.
        /// </summary>
        public WideBandGraphOptions(WideBandGraphOptions other)
            : this(new DelegateValueChooser<IWideBandGraphOptions>(new Initializer
            {
                WideBandTympanometryGraph = new Option(other.WideBandTympanometryGraph),
                WideBandTympInformation = new Option(other.WideBandTympInformation),
                WideBandTympReference = new Option(other.WideBandTympReference)
            }))
        {
        }

        public WideBandGraphOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IWideBandGraphOptions>(objectSource))
        {
        }

        /// <summary>
        /// The steps run in order: create the properties, fill nulls and set labels, then build the
        /// list. The list is built after CheckMissingOptions, so it never holds null. It keeps the
        /// instances present at this point, so a later protected set does not change it.
        /// </summary>
        public WideBandGraphOptions(IValueChooser<IWideBandGraphOptions> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<Option>((sender, args) =>
            {
                RaisePropertyChangedEvent(args.PropertyName);
            });

            // Along with the selector, ChooseSerializable gets the property's type, taken from an
            // expression on the property.
            propertyFactory.CreateProperty(WideBandTympanometryGraphPropertyName, out widebandTympanometryGraphProperty,
                initialValueChooser.ChooseSerializable(p => p.WideBandTympanometryGraph,
                    TypeUtil.GetType(() => WideBandTympanometryGraph)));
            propertyFactory.CreateProperty(WideBandTympInformationPropertyName, out widebandTympInformationProperty,
                initialValueChooser.ChooseSerializable(p => p.WideBandTympInformation,
                    TypeUtil.GetType(() => WideBandTympInformation)));
            propertyFactory.CreateProperty(WideBandTympReferencePropertyName, out widebandTympReferenceProperty,
                initialValueChooser.ChooseSerializable(p => p.WideBandTympReference,
                    TypeUtil.GetType(() => WideBandTympReference)));

            CtorHelper();

            options = new List<Option>
            {
                WideBandTympanometryGraph,
                WideBandTympInformation,
                WideBandTympReference
            };
        }

        /// <summary>
        /// CheckMissingOptions must run first, because SetOptionLabels dereferences each property
        /// value and would throw on null.
        /// </summary>
        void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        public Option WideBandTympanometryGraph
        {
            get => widebandTympanometryGraphProperty.Value;
            protected set => widebandTympanometryGraphProperty.Value = value;
        }

        public Option WideBandTympInformation
        {
            get => widebandTympInformationProperty.Value;
            protected set => widebandTympInformationProperty.Value = value;
        }

        public Option WideBandTympReference
        {
            get => widebandTympReferenceProperty.Value;
            protected set => widebandTympReferenceProperty.Value = value;
        }

        public override IEnumerable<Option> Options => options;

        private static string GetPropertyName(Expression<Func<WideBandGraphOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Runs on every construction path and overwrites any label an option already had.
        /// </summary>
        protected override void SetOptionLabels()
        {
            widebandTympanometryGraphProperty.Value.Label = Resources.WideBandTympanometryGraphPhrase;
            widebandTympInformationProperty.Value.Label = Resources.WideBandTympInformationPhrase;
            widebandTympReferenceProperty.Value.Label = Resources.TympReferencePhrase;
        }

        /// <summary>
        /// These options have no tooltips, so the override is empty.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Each null is replaced on its own by an enabled option with its moniker. For example, if
        /// only WideBandTympReference comes back null, the other two keep their chosen values and
        /// that one becomes new Option(true, WideBandTympReferenceMoniker).
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (widebandTympanometryGraphProperty.Value == null)
            {
                widebandTympanometryGraphProperty.Value = new Option(true, WideBandTympanometryGraphMoniker);
            }

            if (widebandTympInformationProperty.Value == null)
            {
                widebandTympInformationProperty.Value = new Option(true, WideBandTympInformationMoniker);
            }

            if (widebandTympReferenceProperty.Value == null)
            {
                widebandTympReferenceProperty.Value = new Option(true, WideBandTympReferenceMoniker);
            }
        }

        /// <summary>
        /// Disposes the base first, then the factory, then each option in the list, and then
        /// empties the list.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            options.ForEach(o => { o.Dispose(); });
            options.Clear();
        }

        /// <summary>
        /// Holds values for DelegateValueChooser through the same interface that the deserializing
        /// chooser serves.
        /// </summary>
        private class Initializer : IWideBandGraphOptions
        {
            public Option WideBandTympanometryGraph { get; set; }

            public Option WideBandTympInformation { get; set; }

            public Option WideBandTympReference { get; set; }
        }
    }
}
