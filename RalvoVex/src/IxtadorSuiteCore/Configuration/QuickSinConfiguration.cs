namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Configurations;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Interfaces;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Properties;

    /// <summary>
    /// Configuration for the Quick Sin component.
    /// </summary>
    public class QuickSinConfiguration : NotifyPropertyChanged, IComponentConfiguration, IQuickSinConfiguration
    {
        /// <summary>
        /// Name of the Layout property.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);

        /// <summary>
        /// Name of the ShowGroups property.
        /// </summary>
        public static readonly string ShowGroupsPropertyName = GetPropertyName(p => p.SinGroupOptions);

        /// <summary>
        /// Name of the ShowLabels property.
        /// </summary>
        public static readonly string ShowLabelsPropertyName = GetPropertyName(p => p.ShowLabelsOptions);

        /// <summary>
        /// Moniker for serialization.
        /// </summary>
        public const string Moniker = "QuickSinConfiguration";

        /// <summary>
        /// Version for serialization.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Backing store for the ShowLabels Setting.
        /// </summary>
        private Property<ShowLabelsOptions> showLabelsProperty;

        /// <summary>
        /// Backing store the PropertyChanged support.
        /// </summary>
        private PropertyFactory<QuickSinConfiguration> propertyFactory;

        /// <summary>
        /// Backing store for Layout.
        /// </summary>
        private Property<EarBinaural> layoutProperty;

        /// <summary>
        /// Backing store for ShowGroups.
        /// </summary>
        private Property<SinGroupOptions> showGroupsProperty;

        /// <summary>
        /// Initializes a new QuickSinConfiguration.
        /// </summary>
        public QuickSinConfiguration()
        {
            // Defaults are a right-ear layout, group 1 and a new ShowLabelsOptions.
            Initializer initializer = new Initializer
                                          {
                                              Layout = EarBinaural.Right,
                                              SinGroupOptions = SinGroupOptions.Group1,
                                              ShowLabelsOptions = new ShowLabelsOptions()
                                          };
            this.CtorHelper(new DelegateValueChooser<IQuickSinConfiguration>(initializer));
        }

        /// <summary>
        /// Initializes a new QuickSinConfiguration.
        /// </summary>
        /// <param name="other">Another object to copy.</param>
        public QuickSinConfiguration(QuickSinConfiguration other)
        {
            // other must not be null. Its three current values seed the new instance through the
            // same chooser path as the defaults.
            Initializer initializer = new Initializer
                                          {
                                              Layout = other.Layout,
                                              SinGroupOptions = other.SinGroupOptions,
                                              ShowLabelsOptions = new ShowLabelsOptions(other.ShowLabelsOptions)
                                          };
            this.CtorHelper(new DelegateValueChooser<IQuickSinConfiguration>(initializer));
        }

        /// <summary>
        /// Initializes a new QuickSinConfiguration.
        /// </summary>
        /// <param name="objectSource">An IObjectSource to initialize the object.</param>
        public QuickSinConfiguration(IObjectSource objectSource)
        {
            // A load may lack any of the three values; CtorHelper fills in defaults for those that
            // come back null.
            this.CtorHelper(new DeserializerValueChooser<IQuickSinConfiguration>(objectSource));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickSinConfiguration"/> object.
        /// </summary>
        /// <param name="initialValueChooser">Used to retrieve value for initializing all members in this object.</param>
        private void CtorHelper(IValueChooser<IQuickSinConfiguration> initialValueChooser)
        {
            // Created before the properties, which register with it and report changes through
            // OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<QuickSinConfiguration>(this.OnPropertyChangedEvent);

            // Registered as "Layout". Layout and SinGroupOptions are read with Choose, and the
            // options object below with ChooseSerializable.
            this.propertyFactory.CreateProperty(
                LayoutPropertyName, 
                out this.layoutProperty, 
                initialValueChooser.Choose(p => p.Layout));
            
            // ShowGroupsPropertyName resolves to "SinGroupOptions", not "ShowGroups", so that is
            // the name this value is registered under. Renaming the SinGroupOptions property
            // changes it.
            this.propertyFactory.CreateProperty(
                ShowGroupsPropertyName,
                out this.showGroupsProperty,
                initialValueChooser.Choose(p => p.SinGroupOptions));

            // Likewise ShowLabelsPropertyName resolves to "ShowLabelsOptions".
            this.propertyFactory.CreateProperty(
                ShowLabelsPropertyName, 
                out this.showLabelsProperty,
                initialValueChooser.ChooseSerializable(p => p.ShowLabelsOptions));

            // These fallbacks leave all three values non-null after a load. They repeat the
            // parameterless constructor's defaults and need to stay in step with them.
            if (this.layoutProperty.Value == null)
            {
                this.layoutProperty.Value = EarBinaural.Right;
            }

            if (this.showGroupsProperty.Value == null)
            {
                this.showGroupsProperty.Value = SinGroupOptions.Group1;
            }

            if (this.showLabelsProperty.Value == null)
            {
                this.showLabelsProperty.Value = new ShowLabelsOptions();
            }

            // Header is not registered with the factory, so it is neither saved nor counted by
            // IsChanged. It is taken from Resources on every construction path.
            this.Header = Resources.QuickSinPropertiesPhrase;

            // Each mapper pairs the values in its tuple list with display strings for the matching
            // enumeration item.
            var layoutMapper = new Mapper<EarBinaural, string>(EarBinaural.EarBinauralTuples);
            var showGroupMapper = new Mapper<SinGroupOptions, string>(SinGroupOptions.SinGroupOptionsTuples);

            // Built after the fallbacks because the options item is handed the ShowLabelsOptions
            // instance held at this moment, which must not be null. The items are listed as
            // layout, group, then options.
            this.ConfigurationItems = new List<IConfigurationItem>
                                      {
                                          new EnumerationConfigurationItem<QuickSinConfiguration, EarBinaural>(
                                              this, 
                                              p => p.Layout, 
                                              Resources.EarPhrase, 
                                              Resources.LayoutToolTip, 
                                              layoutMapper),
                                          new EnumerationConfigurationItem
                                              <QuickSinConfiguration, SinGroupOptions>(
                                              this,
                                              p => p.SinGroupOptions,
                                              Resources.GroupsPhrase,
                                              Resources.GroupsToolTip,
                                              showGroupMapper),
                                          new OptionsConfigurationItem<QuickSinConfiguration, ShowLabelsOptions>(
                                              this,
                                              this.ShowLabelsOptions,
                                              Resources.OptionsPhrase,
                                              Resources.OptionsToolTip)
                                                        };
        }

        #region IComponentConfiguration Implementation

        /// <summary>
        ///     Gets the list of configuration items.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        /// <summary>
        ///     Gets the Header text for the control.  If null or the empty string there is no header.
        /// </summary>
        public string Header { get; private set; }

        #endregion

        /// <summary>
        /// Gets or sets the Layout, which is left to right or right to left.
        /// </summary>
        public EarBinaural Layout
        {
            get
            {
                return ((IxtadorCore.Framework.Property.ValueHolder<EarBinaural>)this.layoutProperty).Value;
            }

            set
            {
                ((IxtadorCore.Framework.Property.ValueHolder<EarBinaural>)this.layoutProperty).Value = value;
            }
        }

        /// <summary>
        /// Gets or sets which SIN group is shown.
        /// </summary>
        public SinGroupOptions SinGroupOptions
        {
            get
            {
                // The field keeps the ShowGroups name while the property is SinGroupOptions; both
                // refer to the same value.
                return ((IxtadorCore.Framework.Property.ValueHolder<SinGroupOptions>)this.showGroupsProperty).Value;
            }

            set
            {
                ((IxtadorCore.Framework.Property.ValueHolder<SinGroupOptions>)this.showGroupsProperty).Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the Labels property.
        /// </summary>
        public ShowLabelsOptions ShowLabelsOptions
        {
            get
            {
                // Reads and writes go through the factory-created property, which is what
                // Serialize writes and IsChanged checks.
                return ((IxtadorCore.Framework.Property.ValueHolder<ShowLabelsOptions>)this.showLabelsProperty).Value;
            }

            set
            {
                ((IxtadorCore.Framework.Property.ValueHolder<ShowLabelsOptions>)this.showLabelsProperty).Value = value;
            }
        }
        
        #region ICustomSerializable Implementation

        /// <summary>
        ///     Serializes the object using the given serializer.
        /// </summary>
        /// <param name="serializer">The serializer to use to persist.</param>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            // The version is written ahead of the property values.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Returns true if the object is changed from its last serialized state.
        /// </summary>
        /// <returns>True if the change state is true.</returns>
        public bool IsChanged()
        {
            // Covers only the three properties registered with the factory.
            return this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Resets the changed state of the object.
        /// </summary>
        public void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }

        #endregion

        #region IDisposable implementation.

        /// <summary>
        ///     Disposes of the object.
        /// </summary>
        public void Dispose()
        {
            // Disposal order is the factory, then each configuration item, then emptying the list;
            // afterwards ConfigurationItems is empty.
            this.propertyFactory.Dispose();
            this.ConfigurationItems.ForEach(item => item.Dispose());
            this.ConfigurationItems.Clear();
        }       

        #endregion

        /// <summary>
        /// Returns the property name.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The property name.</returns>
        private static string GetPropertyName(
            Expression<Func<QuickSinConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Class used to initialize QuickSinConfiguration.
        /// </summary>
        private class Initializer : IQuickSinConfiguration
        {
            /// <summary>
            /// Gets or sets the Layout.
            /// </summary>
            public EarBinaural Layout { get; set; }

            /// <summary>
            /// Gets or sets the SinGroupOptions.
            /// </summary>
            public SinGroupOptions SinGroupOptions { get; set; }

            /// <summary>
            /// Gets or sets the ShowLabelsOptions.
            /// </summary>
            public ShowLabelsOptions ShowLabelsOptions { get; set; }
        }
    }
}
