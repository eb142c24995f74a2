/*
 * Holds the user settings for a reflex decay graph (ear, probe tone, admittance status, stimulus
 * ear, stimulus options, graph layout) as change-tracked properties, and exposes them as editable
 * configuration items. Each of the three constructors builds a value chooser (from fixed defaults,
 * a copy of another instance, or serialized data) and passes it to CtorHelper. CtorHelper creates
 * every property through one PropertyFactory, fills in any null values, then builds the header and
 * item list. Serialize writes version 1.1, while reading accepts 1.1 directly and upgrades 1.0
 * data by mapping its stored row count to a graph layout after construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
    public class ReflexDecayGraphConfiguration : NotifyPropertyChanged, IComponentConfiguration, IReflexDecayGraphConfiguration
    {
        /// <summary>
        /// Written as the serializer name, and used as the context text when a version 1.0 reader
        /// meets data of another version.
        /// </summary>
        public const string Moniker = "ReflexDecayGraphConfiguration";

        /// <summary>
        /// Version stamped by Serialize; CreateValueChooser compares the stored version string
        /// against this exact text.
        /// </summary>
        private const string VersionValue = "1.1";

        /// <summary>
        /// Property names are resolved from lambdas, so renaming a property updates its key;
        /// CtorHelper uses these keys to register each property with the factory.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(p => p.AdmittanceStatus);
        public static readonly string StimulusEarOptionPropertyName = GetPropertyName(p => p.StimulusEarOption);
        public static readonly string ReflexGraphStimulusOptionsPropertyName = GetPropertyName(p => p.ReflexGraphStimulusOptions);
        public static readonly string GraphLayoutPropertyName = GetPropertyName(p => p.GraphLayout);

        private Property<Ear> layoutProperty;
        private Property<ProbeTone> probeToneProperty;
        private Property<AdmittanceStatus> admittanceStatusProperty;
        private Property<StimulusEarOption> stimulusEarOptionProperty;
        private Property<ReflexGraphStimulusOptions> reflexGraphStimulusOptionsProperty;
        private Property<GraphLayout> graphLayoutProperty;
        /// <summary>
        /// Owns all six properties and is created only in CtorHelper, so every constructor must
        /// call CtorHelper before any property accessor, IsChanged, Serialize or Dispose is used.
        /// </summary>
        private PropertyFactory<ReflexDecayGraphConfiguration> propertyFactory;

        /// <summary>
        /// Plain holder implementing the interface so a DelegateValueChooser can read the starting
        /// values from it; it never raises PropertyChanged and its Dispose does nothing.
        /// </summary>
        private class Initializer : IReflexDecayGraphConfiguration
        {
            public Ear Layout { get; set; }
            public ProbeTone ProbeTone { get; set; }
            public AdmittanceStatus AdmittanceStatus { get; set; }
            public StimulusEarOption StimulusEarOption { get; set; }
            public ReflexGraphStimulusOptions ReflexGraphStimulusOptions { get; set; }
            public GraphLayout GraphLayout { get; set; }

            public void Dispose()
            {
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        public ReflexDecayGraphConfiguration()
        {
            Initializer initializer = new Initializer
            {
                Layout = Ear.Right,
                ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue,
                StimulusEarOption = Enumeration<StimulusEarOption>.DefaultValue,
                ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions(),
                GraphLayout = GraphLayout.OneByOne
            };

            // Starts as Right ear, one-by-one layout, the enumeration defaults and fresh stimulus
            // options.
            CtorHelper(new DelegateValueChooser<IReflexDecayGraphConfiguration>(initializer));
        }

        public ReflexDecayGraphConfiguration(ReflexDecayGraphConfiguration other)
        {
            Initializer initializer = new Initializer
            {
                Layout = other.Layout,
                ProbeTone = other.ProbeTone,
                AdmittanceStatus = other.AdmittanceStatus,
                StimulusEarOption = other.StimulusEarOption,
                ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions(other.ReflexGraphStimulusOptions),
                GraphLayout = other.GraphLayout
            };

            CtorHelper(new DelegateValueChooser<IReflexDecayGraphConfiguration>(initializer));
        }

        public ReflexDecayGraphConfiguration(IObjectSource objectSource)
        {
            DeserializerValueChooser<ReflexDecayGraphConfiguration> valueChooser = CreateValueChooser(objectSource);

            CtorHelper(valueChooser);

            // Must run after CtorHelper, because the 1.0 upgrade chooser writes GraphLayout
            // through the property setter, which needs the property created there.
            valueChooser.OnCompletion(this);
        }

        private void CtorHelper(IValueChooser<IReflexDecayGraphConfiguration> valueChooser)
        {
            // Every property made by this factory reports changes through OnPropertyChangedEvent,
            // and the factory is later asked for IsChanged, ResetIsChanged, Serialize and Dispose
            // across all of them.
            propertyFactory = new PropertyFactory<ReflexDecayGraphConfiguration>(OnPropertyChangedEvent);

            // Instantiate all the properties.

            propertyFactory.CreateProperty(LayoutPropertyName, out layoutProperty,
                valueChooser.Choose(p => p.Layout));

            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty,
                valueChooser.Choose(p => p.ProbeTone));

            propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty,
                valueChooser.Choose(p => p.AdmittanceStatus));

            propertyFactory.CreateProperty(StimulusEarOptionPropertyName, out stimulusEarOptionProperty,
                valueChooser.Choose(p => p.StimulusEarOption));

            // The options object is picked with ChooseSerializable rather than Choose, unlike the
            // five other values.
            propertyFactory.CreateProperty(ReflexGraphStimulusOptionsPropertyName,
                out reflexGraphStimulusOptionsProperty, valueChooser.ChooseSerializable(p => p.ReflexGraphStimulusOptions));

            propertyFactory.CreateProperty(GraphLayoutPropertyName, out graphLayoutProperty,
                valueChooser.Choose(p => p.GraphLayout));

            // Runs after all properties exist and before the items are built, so the options
            // instance passed to the options item below is already non-null.
            SetMissingOptionDefault();

            Header = Resources.ReflexDecayGraphPropertiesPhrase;

            // Each mapper is built from the type's tuple table, which pairs values with the
            // strings shown in the editor.
            Mapper<Ear, string> layoutMapper = new Mapper<Ear, string>(Ear.EarTuples);
            Mapper<ProbeTone, string> probeToneMapper = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);
            Mapper<StimulusEarOption, string> stimulusEarMapper = new Mapper<StimulusEarOption, string>(StimulusEarOption.StimulusEarOptionTuples);

            List<IConfigurationItem> configurationItems = new List<IConfigurationItem>();
            configurationItems.Add(new EnumerationConfigurationItem<ReflexDecayGraphConfiguration, Ear>(this,
                                                        p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip, layoutMapper));
            configurationItems.Add(new EnumerationConfigurationItem<ReflexDecayGraphConfiguration, ProbeTone>(this,
                                                        p => p.ProbeTone, Resources.ProbeTonePhrase, Resources.ProbeToneToolTip, probeToneMapper));
            configurationItems.Add(new EnumerationConfigurationItem<ReflexDecayGraphConfiguration, StimulusEarOption>(this,
                                                        p => p.StimulusEarOption, Resources.StimulusEarPhrase, Resources.StimulusEarTooltip, stimulusEarMapper));
            // Unlike the other items, this one is given the options instance current at this point
            // rather than a property selector.
            configurationItems.Add(new OptionsConfigurationItem<ReflexDecayGraphConfiguration, ReflexGraphStimulusOptions>(this,
                                                        ReflexGraphStimulusOptions, Resources.StimulusOptionsPhrase, Resources.StimulusOptionsTooltip));
            configurationItems.Add(new ListConfigurationItem<ReflexDecayGraphConfiguration, GraphLayout>(this,
                                                        p => p.GraphLayout, Resources.GraphLayout, Resources.GraphLayoutToolTip,
                                                        new Mapper<GraphLayout, string>(GraphLayout.ReflexGraphLayoutTuples)));
            ConfigurationItems = configurationItems;
        }

        /// <summary>
        /// Replaces each null value, for example one absent from older serialized data, with the
        /// same default the parameterless constructor uses.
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
                // Goes through the public setter, which writes the same stimulusEarOptionProperty
                // as the other branches write directly.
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

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        public Ear Layout
        {
            get
            {
                return layoutProperty.Value;
            }
            set
            {
                layoutProperty.Value = value;
            }
        }

        public ProbeTone ProbeTone
        {
            get
            {
                return probeToneProperty.Value;
            }
            set
            {
                probeToneProperty.Value = value;
            }
        }

        public AdmittanceStatus AdmittanceStatus
        {
            get
            {
                return admittanceStatusProperty.Value;
            }
            set
            {
                admittanceStatusProperty.Value = value;
            }
        }

        public StimulusEarOption StimulusEarOption
        {
            get
            {
                return stimulusEarOptionProperty.Value;
            }
            set
            {
                stimulusEarOptionProperty.Value = value;
            }
        }


        public ReflexGraphStimulusOptions ReflexGraphStimulusOptions
        {
            get
            {
                return reflexGraphStimulusOptionsProperty.Value;
            }
            set
            {
                reflexGraphStimulusOptionsProperty.Value = value;
            }
        }

        public GraphLayout GraphLayout
        {
            get
            {
                return graphLayoutProperty.Value;
            }
            set
            {
                graphLayoutProperty.Value = value;
            }
        }

        /// <summary>
        /// Writes the name, then version 1.1, then lets the factory write every registered
        /// property, so the output is always read back through the 1.1 branch of
        /// CreateValueChooser.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// True when the factory reports a change in any of its properties; ResetIsChanged clears
        /// that state through the same factory.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Picks a reader by exact version text: "1.1" gives the standard chooser, "1.0" gives the
        /// upgrading chooser, and any other value, including a newer one, throws a
        /// FrameworkException.
        /// </summary>
        private static DeserializerValueChooser<ReflexDecayGraphConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            string versionValue = SerializableUtil.ReadVersion(objectSource);
            if (versionValue == VersionValue)
            {
                return new DeserializerValueChooser<ReflexDecayGraphConfiguration>(objectSource);
            }

            if (versionValue == Version10ToVersion11.Version10)
            {
                return new Version10ToVersion11(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.ReflexDecayGraphPropertiesPhrase);
        }

        /// <summary>
        /// Reads version 1.0 data, which stored a row count where 1.1 stores GraphLayout, and turns
        /// that count into a layout once the configuration is built.
        /// </summary>
        private class Version10ToVersion11 : DeserializerValueChooser<ReflexDecayGraphConfiguration>
        {
            public const string Version10 = "1.0";
            private const string RowCountMoniker = "RowCount";

            private readonly string rowCountValue;

            public Version10ToVersion11(IObjectSource objectSource) : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");

                // Reads the version from the source again and refuses anything but "1.0".
                if (SerializableUtil.ReadVersion(objectSource) != Version10)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, ReflexDecayGraphConfiguration.Moniker);
                }

                // Captures the stored row count text for OnCompletion.
                this.objectSource.Choose(RowCountMoniker, out rowCountValue);
            }

            /// <summary>
            /// Overwrites whatever GraphLayout CtorHelper set: "1" gives OneByOne, "2" gives
            /// TwoByOne, and any other text, including "4", "3" or a missing value, gives
            /// FourByOne.
            /// </summary>
            public override void OnCompletion(ReflexDecayGraphConfiguration configuration)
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
        }

        /// <summary>
        /// Disposes the factory and each configuration item, then empties the list.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();

            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Used only by the static name fields; the lambda is typed to return object, so any
        /// property of this class can be named with it.
        /// </summary>
        private static string GetPropertyName(Expression<Func<ReflexDecayGraphConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
