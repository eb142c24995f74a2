using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration
{
    /// <summary>
    /// Settings for the OAE results display: the ear, the print grid layout, which chart parts
    /// show, and the summary item order. They are saved under Moniker at version 1.1. Version 1.0
    /// data is upgraded on load, and any other version is rejected.
    /// </summary>
    public class OaeGraphConfiguration : NotifyPropertyChanged, IOaeGraphConfiguration
    {

        #region Data Members
        public const string Moniker = "OaeGraphConfiguration";
        /// <summary>
        /// Serialize writes this value, and CreateValueChooser compares it as an exact string.
        /// Raising it needs a chooser that upgrades the previous version, or files in that version
        /// will no longer load.
        /// </summary>
        private const string VersionValue = "1.1";
        #endregion

        #region Property Support
        private PropertyFactory<OaeGraphConfiguration> propertyFactory;
        private Property<Ear> layoutProperty;
        private Property<GraphLayout> graphLayoutProperty;
        private Property<OaeGraphOptions> oaeGraphOptionsProperty;
        private Property<OaeTestSummaryOptions> oaeTestSummaryOptionsProperty;
        #endregion

        #region Property Names
        /// <summary>
        /// Name used for Layout PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        /// <summary>
        /// Name used for GraphLayout PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string GraphLayoutPropertyName = GetPropertyName(p => p.GraphLayout);
        /// <summary>
        /// Name used for OaeGraphOptions PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string OaeGraphOptionsPropertyName = GetPropertyName(p => p.OaeGraphOptions);
        /// <summary>
        /// Name used for OaeTestSummaryOptions PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string OaeTestSummaryOptionsPropertyName = GetPropertyName(p => p.OaeTestSummaryOptions);
        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OaeGraphConfiguration class to default values.
        /// </summary>
        public OaeGraphConfiguration()
        {
            CtorHelper(new DelegateValueChooser<IOaeGraphConfiguration>(new Initializer()));
        }

        /// <summary>
        /// Initializes a new instance of the OaeGraphConfiguration class from an existing object source.
        /// </summary>
        /// <param name="other">
        /// An instance which implements IOaeGraphConfiguration from which
        /// to copy property values. 
        /// </param>
        public OaeGraphConfiguration(IOaeGraphConfiguration other)
        {
            CtorHelper(new DelegateValueChooser<IOaeGraphConfiguration>(other));
        }

        /// <summary>
        /// Initializes a new instance of the OaeGraphConfiguration class from an object
        /// source that was deserialized.
        /// </summary>
        /// <param name="objectSource">Serialized object from which to initialize properties.</param>
        public OaeGraphConfiguration(IObjectSource objectSource)
        {
            // The chooser is picked from the stored version before any property exists.
            // OnCompletion must run after CtorHelper because it writes through properties that
            // CtorHelper creates. For 1.0 data it also has to overwrite the default GraphLayout
            // that SetMissingOptionDefault has just filled in.
            var deserializer = CreateValueChooser(objectSource);
            CtorHelper(deserializer);
            deserializer.OnCompletion(this);
        }

        /// <summary>
        /// Common constructor code.
        /// </summary>
        /// <param name="initialValueChooser">Supplies initial property values.</param>
        private void CtorHelper(IValueChooser<IOaeGraphConfiguration> initialValueChooser)
        {
            //Creates and initializes both the actual property objects and the
            //UserSettingProperty objects.
            propertyFactory = new PropertyFactory<OaeGraphConfiguration>(base.OnPropertyChangedEvent);

            propertyFactory.CreateProperty<Ear>(LayoutPropertyName,
                                        out layoutProperty,
                                        initialValueChooser.Choose(p => p.Layout));

            propertyFactory.CreateProperty(OaeGraphOptionsPropertyName,
                                        out oaeGraphOptionsProperty,
                                        initialValueChooser.ChooseSerializable(p => p.OaeGraphOptions));

            propertyFactory.CreateProperty(OaeTestSummaryOptionsPropertyName,
                                        out oaeTestSummaryOptionsProperty,
                                        initialValueChooser.ChooseSerializable(p => p.OaeTestSummaryOptions));

            propertyFactory.CreateProperty(GraphLayoutPropertyName,
                                        out graphLayoutProperty,
                                        initialValueChooser.Choose(p => p.GraphLayout));

            Header = Resources.OaeGraphPropertiesPhrase;

            // This runs after all four properties exist, because it reads and writes through them.
            // It also runs before the configuration items are built, so those items never see a
            // null Layout or GraphLayout. Stored data without a graph layout gets OneByOne here.
            SetMissingOptionDefault();

            List<IConfigurationItem> items = new List<IConfigurationItem>();

            items.Add(new EnumerationConfigurationItem<OaeGraphConfiguration, Ear>(
                                                  this,
                                                  p => p.Layout,
                                                  Resources.EarPhrase, Resources.LayoutToolTip,
                                                  new IxtadorCore.Util.Mapper<Ear, string>(Ear.EarTuples)));

            items.Add(new ListConfigurationItem<OaeGraphConfiguration, GraphLayout>(
                                                  this,
                                                  p => p.GraphLayout,
                                                  Resources.GraphLayout, Resources.GraphLayoutToolTip,
                                                  new IxtadorCore.Util.Mapper<GraphLayout, string>(GraphLayout.OaeGraphLayoutTuples)));

            // The options objects are passed as instances, not as expressions, so their properties
            // must already be created above. The item receives whatever instance the property
            // holds at this moment.
            items.Add(new OptionsConfigurationItem<OaeGraphConfiguration, OaeGraphOptions>(
                                                  this,
                                                  OaeGraphOptions,
                                                  Resources.OaeGraphOptionsPhrase, Resources.OaeGraphOptionsPhrase));

            items.Add(new OrderedOptionsConfigurationItem<OaeGraphConfiguration, OaeTestSummaryOptions>(
                                                  this,
                                                  OaeTestSummaryOptions,
                                                  Resources.OaeTestSummaryOptionsPhrase, Resources.OaeTestSummaryOptionsPhrase));

            ConfigurationItems = items;
        }

        /// <summary>
        /// Helper function to set all options to their default values
        /// when reading from the older settings that has no graph layout option
        /// </summary>
        private void SetMissingOptionDefault()
        {
            // Ear and GraphLayout are compared to null, so a value missing from stored data
            // arrives here as null rather than as a default.
            if (GraphLayout == null)
            {
                GraphLayout = GraphLayout.OneByOne;
            }
            if (Layout == null)
            {
                Layout = Ear.Right;
            }
        }
        #endregion

        #region Public Properties

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        /// <summary>
        /// Gets or sets the Layout property.  Changes to that property's value raise the PropertyChanged event.
        /// <value>Ear specifying the layout type to use for the OAE Graph.</value>
        /// </summary>
        public Ear Layout
        {
            get { return layoutProperty.Value; }
            set { layoutProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the GraphLayout property. Changes to that property's value raise the PropertyChanged event.
        /// <value>GraphLayout enum specifying the layout of the OAE Graph in auto printing.</value>
        /// </summary>
        public GraphLayout GraphLayout
        {
            get { return graphLayoutProperty.Value; }
            set { graphLayoutProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the OaeGraphOptions property. Changes to that property's value raise the PropertyChanged event.
        /// <value>Collection of OaeGraphOptions that enable or disable what parts get shown
        /// in the OAE Display.</value>
        /// </summary>
        public OaeGraphOptions OaeGraphOptions
        {
            get { return oaeGraphOptionsProperty.Value; }
            set { oaeGraphOptionsProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the OaeTestSummaryOptions property. Changes to that property's value raise the PropertyChanged event.
        /// <value>Collection of OaeTestSummaryOptions that specifies the order of items in the
        /// OAE Test Summary.</value>
        /// </summary>
        public OaeTestSummaryOptions OaeTestSummaryOptions
        {
            get { return oaeTestSummaryOptionsProperty.Value; }
            set { oaeTestSummaryOptionsProperty.Value = value; }
        }

        #endregion

        #region INotify Support

        /// <summary>
        /// Property names come from expressions rather than literals, so renaming a property keeps
        /// the names used for its events and factory entry in step.
        /// </summary>
        private static string GetPropertyName(
            Expression<Func<OaeGraphConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<OaeGraphConfiguration>(propertyExpression);
        }
        #endregion

        #region IChanged Members

        /// <summary>
        /// Returns true when one or more of its properties have been changed since
        /// the last call to the ResetIsChanged method.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        /// <summary>
        /// Resets its IChanged state to unchanged.
        /// </summary>
        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Serializes itself to the given serializer.
        /// </summary>
        /// <param name="serializer">The serializer to which to serialize.</param>
        public void Serialize(ISerializer serializer)
        {
            // The version is written ahead of the properties so a reader can pick the matching
            // chooser before reading any of them.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// The version string decides how stored data is read. The current version is read directly
        /// and 1.0 goes through the upgrade chooser. Any other version, including a newer one,
        /// throws a FrameworkException.
        /// </summary>
        private static DeserializerValueChooser<OaeGraphConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);

            if (version == VersionValue)
            {
                return new DeserializerValueChooser<OaeGraphConfiguration>(objectSource);
            }
            if (version == Version10ToVersion11.Version10)
            {
                return new Version10ToVersion11(objectSource);
            }
            else
            {
                throw new FrameworkException(SerializableUtil.NewerDataPhrase,
                    new Object[] {Resources.ReflexArltGraphPropertiesPhrase });
            }
        }
        
        /// <summary>
        /// Reads version 1.0 data, which stores a RowCount entry instead of a graph layout. The row
        /// count is captured at construction and turned into a GraphLayout only in OnCompletion,
        /// once the configuration's properties exist.
        /// </summary>
        private class Version10ToVersion11: DeserializerValueChooser<OaeGraphConfiguration>
        {
            public const string Version10 = "1.0";
            private const string RowCountMoniker = "RowCount";
            private readonly string rowCountValue;

            public Version10ToVersion11(IObjectSource objectSource) : base(objectSource)
            {
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
                // This chooser only understands 1.0 data and throws on any other version, even
                // when constructed directly.
                if (SerializableUtil.ReadVersion(objectSource) != Version10)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase,
                        new Object[] { OaeGraphConfiguration.Moniker });
                }
                this.objectSource.Choose(RowCountMoniker, out rowCountValue);
            }

            /// <summary>
            /// Maps the old row count to a layout: "1" gives OneByOne, "2" gives TwoByOne, and any
            /// other value, such as "3" or a null string, gives FourByOne. This replaces the
            /// OneByOne default set during construction.
            /// </summary>
            public override void OnCompletion(OaeGraphConfiguration configuration)
            {
                switch (rowCountValue)
                {
                    case "1":
                        configuration.GraphLayout = GraphLayout.OneByOne;
                        break;
                    case "2":
                        configuration.GraphLayout = GraphLayout.TwoByOne;
                        break;
                    default:
                        configuration.GraphLayout = GraphLayout.FourByOne;
                        break;

                }
            }
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Cleans up any resources held by the OaeGraphConfiguration instance.
        /// </summary>
        public void Dispose()
        {
            // The factory is disposed first, then each configuration item. Every item is cast to
            // IDisposable, so anything added to ConfigurationItems must implement it. The option
            // sets are disposed last, and null ones are skipped.
            propertyFactory.Dispose();

            ConfigurationItems.ForEach(item => ((IDisposable)item).Dispose());
            ConfigurationItems.Clear();

            OaeGraphOptions?.Dispose();
            ((OptionsBase)OaeTestSummaryOptions)?.Dispose();
        }
        #endregion

        #region Nested Class: Initializer
        /// <summary>
        /// Defaults for a new configuration: right ear, a one-by-one grid, and fresh option sets
        /// that fill in their own defaults.
        /// </summary>
        private class Initializer : IOaeGraphConfiguration
        {
            public Initializer()
            {
                Layout = Ear.Right;
                OaeGraphOptions = new OaeGraphOptions();
                OaeTestSummaryOptions = new OaeTestSummaryOptions();
                GraphLayout = GraphLayout.OneByOne;
            }

            #region IOaeGraphConfiguration Members

            public Ear Layout { get; set; }

            public GraphLayout GraphLayout { get; set; }

            public OaeTestSummaryOptions OaeTestSummaryOptions { get; set; }

            public OaeGraphOptions OaeGraphOptions { get; set; }

            #endregion
        }
        #endregion
    }
}
