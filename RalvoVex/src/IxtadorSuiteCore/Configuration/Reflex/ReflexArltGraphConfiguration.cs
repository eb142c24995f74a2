/*
 * Holds the settings for a reflex ARLT graph as change-tracked properties that can be serialized.
 * The settings are ear layout, probe tone, admittance status, stimulus ear, stimulus options and
 * graph grid layout. Each constructor builds a value chooser from fixed defaults, from another
 * instance, or from a deserialized source, and passes it to one shared helper. That helper creates
 * every property, replaces nulls with defaults, trims the stimulus options and builds the items
 * that present the settings. Saved data at version 1.0 is upgraded by mapping its row count onto a
 * graph layout; other unknown versions are rejected.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Properties;

#endregion

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
    /// <summary>
    /// Raises property-changed notifications through its base class whenever a property created by
    /// the factory changes value.
    /// </summary>
    public class ReflexArltGraphConfiguration :
        NotifyPropertyChanged, IComponentConfiguration,
        IReflexArltGraphConfiguration
    {
        #region Construction

        /// <summary>
        /// Starts from fixed defaults: right ear, enumeration defaults for probe tone, admittance
        /// status and stimulus ear, an empty options object and a one-by-one layout.
        /// </summary>
        public ReflexArltGraphConfiguration()
        {
            var initializer = new Initializer
            {
                Layout = Ear.Right,
                ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue,
                StimulusEarOption = Enumeration<StimulusEarOption>.DefaultValue,
                ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions(),
                GraphLayout = GraphLayout.OneByOne
            };
            CtorHelper(new DelegateValueChooser<IReflexArltGraphConfiguration>(initializer));
        }

        /// <summary>
        /// Copies layout, probe tone, admittance status and graph layout from the other instance.
        /// Stimulus ear and stimulus options are not copied; they start from their defaults
        /// instead.
        /// </summary>
        public ReflexArltGraphConfiguration(ReflexArltGraphConfiguration other)
        {
            var initializer = new Initializer
            {
                Layout = other.Layout,
                ProbeTone = other.ProbeTone,
                AdmittanceStatus = other.AdmittanceStatus,
                StimulusEarOption = Enumeration<StimulusEarOption>.DefaultValue,
                ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions(),
                GraphLayout = other.GraphLayout
            };
            CtorHelper(new DelegateValueChooser<IReflexArltGraphConfiguration>(initializer));
        }

        /// <summary>
        /// Runs OnCompletion only after CtorHelper. For version 1.0 data it assigns GraphLayout,
        /// and that setter needs the property the helper creates.
        /// </summary>
        public ReflexArltGraphConfiguration(IObjectSource objectSource)
        {
            var valueChooser = CreateValueChooser(objectSource);
            CtorHelper(valueChooser);
            valueChooser.OnCompletion(this);
        }

        /// <summary>
        /// Every property must be created before SetMissingOptionDefault and RemoveOption run,
        /// because those read the property values.
        /// </summary>
        private void CtorHelper(IValueChooser<IReflexArltGraphConfiguration> valueChooser)
        {
            // The factory receives the change callback, so each property created through it
            // reports its own changes. The factory also later serializes, tracks changes for and
            // disposes those properties.
            propertyFactory = new PropertyFactory<ReflexArltGraphConfiguration>(OnPropertyChangedEvent);
            // Choose pulls the initial value for the property named by the lambda from whichever
            // chooser was supplied: defaults, a copy, or stored data.
            propertyFactory.CreateProperty(LayoutPropertyName, out layoutProperty,
                valueChooser.Choose(p => p.Layout));
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty,
                valueChooser.Choose(p => p.ProbeTone));
            propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty,
                valueChooser.Choose(p => p.AdmittanceStatus));
            propertyFactory.CreateProperty(StimulusEarOptionPropertyName, out stimulusEarOptionProperty,
                valueChooser.Choose(p => p.StimulusEarOption));
            // The options object is read with ChooseSerializable, so it is rebuilt as a serialized
            // object rather than as a simple value.
            propertyFactory.CreateProperty(ReflexGraphStimulusOptionsPropertyName, out reflexGraphStimulusOptionsProperty,
                valueChooser.ChooseSerializable(p => p.ReflexGraphStimulusOptions));
            propertyFactory.CreateProperty(GraphLayoutPropertyName, out graphLayoutProperty,
                valueChooser.Choose(p => p.GraphLayout));

            // A deserialized source can leave values null. Filling them here keeps the
            // RemoveOption calls below from dereferencing a null options object.
            SetMissingOptionDefault();

            // As a phrase of this had already been released, fixuing it to remove unwanted options.
            reflexGraphStimulusOptionsProperty.Value.RemoveOption("MultiTone");
            reflexGraphStimulusOptionsProperty.Value.RemoveOption("NarrowBandNoise");

            Header = Resources.ReflexArltGraphPropertiesPhrase;

            // The mappers pair each enumeration value with a display string for the items below.
            var earMapper = new Mapper<Ear,string>(Ear.EarTuples);
            var stimulusEarOptionMapper = new Mapper<StimulusEarOption, string>(StimulusEarOption.StimulusEarOptionTuples);
            // Each item is bound to this instance, mostly through a property lambda. The options
            // item instead receives the current options object.
            ConfigurationItems = new List<IConfigurationItem>
                {
                    new EnumerationConfigurationItem<ReflexArltGraphConfiguration, Ear>(this, p => p.Layout,
                        Resources.EarPhrase, Resources.LayoutToolTip, earMapper),
                    new EnumerationConfigurationItem<ReflexArltGraphConfiguration, StimulusEarOption>(this, p => p.StimulusEarOption,
                        Resources.StimulusEarPhrase, Resources.StimulusEarTooltip, stimulusEarOptionMapper),
                    new OptionsConfigurationItem<ReflexArltGraphConfiguration, ReflexGraphStimulusOptions>(this, ReflexGraphStimulusOptions,
                        Resources.StimulusOptionsPhrase, Resources.StimulusOptionsTooltip),
                    new ListConfigurationItem<ReflexArltGraphConfiguration, GraphLayout>(this, p => p.GraphLayout,
                        Resources.GraphLayout, Resources.GraphLayoutToolTip,
                        new Mapper<GraphLayout, string>(GraphLayout.ReflexGraphLayoutTuples))
                };
        }
        /// <summary>
        /// Uses the same defaults as the parameterless constructor, and only for properties that
        /// came back null. Stimulus ear is written through the public setter, which sets the same
        /// underlying property.
        /// </summary>
        private void SetMissingOptionDefault()
        {
            if (layoutProperty.Value == null)
            {
                layoutProperty.Value = Ear.Right;
            }

            if (probeToneProperty.Value == null)
            {
                probeToneProperty.Value = Enumeration<ProbeTone>.DefaultValue;
            }

            if (admittanceStatusProperty.Value == null)
            {
                admittanceStatusProperty.Value = Enumeration<AdmittanceStatus>.DefaultValue;
            }

            if (stimulusEarOptionProperty.Value == null)
            {
                StimulusEarOption = Enumeration<StimulusEarOption>.DefaultValue;
            }

            if (reflexGraphStimulusOptionsProperty.Value == null)
            {
                reflexGraphStimulusOptionsProperty.Value = new ReflexGraphStimulusOptions();
            }

            if (graphLayoutProperty.Value == null)
            {
                graphLayoutProperty.Value = GraphLayout.OneByOne;
            }
        }

        #endregion // Construction

        #region Properties

        /// <summary>
        /// Names are taken from the property lambdas through TypeUtil rather than typed as
        /// literals. They are static, so they exist before any constructor calls CtorHelper.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(p => p.AdmittanceStatus);
        public static readonly string StimulusEarOptionPropertyName = GetPropertyName(p => p.StimulusEarOption);
        public static readonly string ReflexGraphStimulusOptionsPropertyName = GetPropertyName(p => p.ReflexGraphStimulusOptions);
        public static readonly string GraphLayoutPropertyName = GetPropertyName(p => p.GraphLayout);
        /// <summary>
        /// Filled by CtorHelper; Dispose disposes each item and empties the list.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }
        public string Header { get; private set; }

        /// <summary>
        /// Gets or sets the layout.
        /// </summary>
        /// <value>
        /// The layout.
        /// </value>
        public Ear Layout
        {
            get { return layoutProperty.Value; }
            set { layoutProperty.Value = value; }
        }

        public ProbeTone ProbeTone
        {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }

        public AdmittanceStatus AdmittanceStatus
        {
            get { return admittanceStatusProperty.Value; }
            set { admittanceStatusProperty.Value = value; }
        }

        public StimulusEarOption StimulusEarOption
        {
            get { return stimulusEarOptionProperty.Value; }
            set { stimulusEarOptionProperty.Value = value; }
        }


        public ReflexGraphStimulusOptions ReflexGraphStimulusOptions
        {
            get { return reflexGraphStimulusOptionsProperty.Value; }
            set { reflexGraphStimulusOptionsProperty.Value = value; }
        }

        public GraphLayout GraphLayout
        {
            get { return graphLayoutProperty.Value; }
            set { graphLayoutProperty.Value = value; }
        }

        #endregion // Properties

        #region ICustomSerializable Members

        /// <summary>
        /// Written by Serialize and compared by CreateValueChooser when the data is read back.
        /// </summary>
        private const string VersionValue = "1.1";
        public const string Moniker = "ReflexArltGraphConfiguration";

        /// <summary>
        /// Writes the name, then the version, then the properties. CreateValueChooser reads the
        /// version first to choose how to read the rest.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        #endregion // ICustomSerializable Members

        #region IChanged Members

        /// <summary>
        /// Reports whatever the property factory tracks across all six properties.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        #endregion // IChanged Members

        #region Utility Members

        /// <summary>
        /// The lambda returns object, so one helper serves properties of every type.
        /// </summary>
        private static string GetPropertyName(Expression<Func<ReflexArltGraphConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<ReflexArltGraphConfiguration>(propertyExpression);
        }

        /// <summary>
        /// For example, "1.1" gets a plain deserializing chooser and "1.0" gets the upgrading
        /// chooser. Any other version, such as "2.0", throws a FrameworkException with the
        /// newer-data phrase.
        /// </summary>
        private static DeserializerValueChooser<ReflexArltGraphConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<ReflexArltGraphConfiguration>(objectSource);
            }

            if (version == Version10ToVersion11.Version10)
            {
                return new Version10ToVersion11(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.ReflexArltGraphPropertiesPhrase);
        }

        /// <summary>
        /// Reads 1.0 data like 1.1 data through the base chooser. It additionally keeps the stored
        /// row count, which is turned into a graph layout once construction finishes.
        /// </summary>
        private class Version10ToVersion11 : DeserializerValueChooser<ReflexArltGraphConfiguration>
        {
            public const string Version10 = "1.0";

            public Version10ToVersion11(IObjectSource objectSource)
                : base(objectSource)
            {
                // Verifies that the source argument is present and stores it.
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

                // Checks the version again here so the class rejects anything but 1.0 when it is
                // constructed directly.
                if (SerializableUtil.ReadVersion(objectSource) != Version10)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }

                // The row count is read during construction and held until OnCompletion runs.
                this.objectSource.Choose(RowCountMoniker, out rowCountValue);
            }

            /// <summary>
            /// For example, "1" gives OneByOne and "2" gives TwoByOne. Any other value, such as
            /// "4", gives FourByOne. This overrides whatever graph layout CtorHelper chose.
            /// </summary>
            public override void OnCompletion(ReflexArltGraphConfiguration configuration)
            {
                if (rowCountValue == "1")
                {
                    configuration.GraphLayout = GraphLayout.OneByOne;
                }
                else if (rowCountValue == "2")
                {
                    configuration.GraphLayout = GraphLayout.TwoByOne;
                }
                else
                {
                    configuration.GraphLayout = GraphLayout.FourByOne;
                }
            }

            private const string RowCountMoniker = "RowCount";

            private readonly string rowCountValue;
        }

        #endregion // Utility Members

        #region Implementation

        /// <summary>
        /// Plain holder of the interface's values, which DelegateValueChooser reads as initial
        /// property values. Its Dispose does nothing, and its PropertyChanged event is never raised
        /// here.
        /// </summary>
        private class Initializer : IReflexArltGraphConfiguration
        {
            #region Implementation of IReflexArltGraphConfiguration

            public Ear Layout
            {
                get;
                set;
            }

            public ProbeTone ProbeTone
            {
                get;
                set;
            }

            public AdmittanceStatus AdmittanceStatus
            {
                get;
                set;
            }

            public StimulusEarOption StimulusEarOption
            {
                get;
                set;
            }

            public ReflexGraphStimulusOptions ReflexGraphStimulusOptions
            {
                get;
                set;
            }

            public GraphLayout GraphLayout
            {
                get;
                set;
            }

            #endregion

            public void Dispose()
            {
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }

        private PropertyFactory<ReflexArltGraphConfiguration> propertyFactory;

        private Property<Ear> layoutProperty;
        private Property<ProbeTone> probeToneProperty;
        private Property<AdmittanceStatus> admittanceStatusProperty;
        private Property<StimulusEarOption> stimulusEarOptionProperty;
        private Property<ReflexGraphStimulusOptions> reflexGraphStimulusOptionsProperty;
        private Property<GraphLayout> graphLayoutProperty;

        /// <summary>
        /// Disposes the factory and every configuration item, then clears the list so the disposed
        /// items are no longer reachable from it.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(o => o.Dispose());
            ConfigurationItems.Clear();
        }

        #endregion // Implementation
    }
}
