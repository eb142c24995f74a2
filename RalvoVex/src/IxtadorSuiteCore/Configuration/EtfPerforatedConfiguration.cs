namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Configurations;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Interfaces;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Properties;

    /// <summary>
    /// Configuration for the Etf Perforated component.
    /// </summary>
    public class EtfPerforatedConfiguration : NotifyPropertyChanged, IComponentConfiguration, IEtfPerforatedConfiguration
    {
        /// <summary>
        /// Name of the options param.
        /// </summary>
        public static readonly string OptionsPropertyName = GetPropertyName(p => p.PerforatedOptions);

        /// <summary>
        /// Name of the layout param.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);

        /// <summary>
        /// Moniker for serialization.
        /// </summary>
        public const string Moniker = "EtfPerforatedConfiguration";

        /// <summary>
        /// Version for serialization.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// PropertyFactory for property changed.
        /// </summary>
        private PropertyFactory<EtfPerforatedConfiguration> propertyFactory;

        /// <summary>
        /// Backing store for Layout.
        /// </summary>
        private Property<Ear> layoutProperty;

        /// <summary>
        /// Backing store for PerforatedOptions.
        /// </summary>
        private Property<PerforatedOptions> optionsProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="EtfPerforatedConfiguration"/> class.
        /// </summary>
        public EtfPerforatedConfiguration()
        {
            // Defaults are a right-ear layout and options with both graph and table on.
            Initializer initializer = new Initializer
                                          {
                                              Layout = Ear.Right,
                                              PerforatedOptions = new PerforatedOptions()
                                          };

            this.CtorHelper(new DelegateValueChooser<IEtfPerforatedConfiguration>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EtfPerforatedConfiguration"/> class.
        /// </summary>
        /// <param name="other">The object to copy.</param>
        public EtfPerforatedConfiguration(EtfPerforatedConfiguration other)
        {
            // other must not be null. The options go through the PerforatedOptions copy
            // constructor, so the new instance gets its own Option objects for graph and table.
            Initializer initializer = new Initializer
                                          {
                                              Layout = other.Layout,
                                              PerforatedOptions = new PerforatedOptions(other.PerforatedOptions as IPerforatedOptions)
                                          };

            this.CtorHelper(new DelegateValueChooser<IEtfPerforatedConfiguration>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EtfPerforatedConfiguration"/> class.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        public EtfPerforatedConfiguration(IObjectSource objectSource)
        {
            // A load may lack either value; the null checks in CtorHelper fill in the defaults.
            this.CtorHelper(new DeserializerValueChooser<IEtfPerforatedConfiguration>(objectSource));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EtfPerforatedConfiguration"/> class.
        /// </summary>
        /// <param name="initialValueChooser">The value chooser to use to pick initial values.</param>
        private void CtorHelper(IValueChooser<IEtfPerforatedConfiguration> initialValueChooser)
        {
            // Created before the properties, which register with it and report changes through
            // OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<EtfPerforatedConfiguration>(this.OnPropertyChangedEvent);

            // Registered as "PerforatedOptions" via OptionsPropertyName. The options object has
            // its own Serialize and is read with ChooseSerializable, while the layout below is
            // read with Choose.
            this.propertyFactory.CreateProperty(
                OptionsPropertyName,
                out this.optionsProperty,
                initialValueChooser.ChooseSerializable(p => p.PerforatedOptions));

            this.propertyFactory.CreateProperty(
                LayoutPropertyName,
                out this.layoutProperty,
                initialValueChooser.Choose(p => p.Layout));

            // These fallbacks keep both values non-null after a load. They repeat the
            // parameterless constructor's defaults and need to stay in step with them.
            if (this.optionsProperty.Value == null)
            {
                this.optionsProperty.Value = new PerforatedOptions();
            }

            if (this.layoutProperty.Value == null)
            {
                this.layoutProperty.Value = Ear.Right;
            }

            // Header is not registered with the factory, so it is neither saved nor counted by
            // IsChanged. It is taken from Resources on every construction path.
            this.Header = Resources.EtfPerforatedGraphProperties;

            // Pairs each Ear value in Ear.EarTuples with its display string for the layout item.
            var layoutMapper = new Mapper<Ear, string>(Ear.EarTuples);

            // Built last because the options item is handed the PerforatedOptions instance held at
            // this moment, which the fallback above guarantees is not null.
            this.ConfigurationItems = new List<IConfigurationItem>
                                      {
                                          new EnumerationConfigurationItem<EtfPerforatedConfiguration, Ear>(
                                              this,
                                              p => p.Layout,
                                              Resources.EarPhrase,
                                              Resources.LayoutToolTip,
                                              layoutMapper),
                                                   new OptionsConfigurationItem<EtfPerforatedConfiguration, PerforatedOptions>
                                                       (
                                                       this,
                                                       this.PerforatedOptions,
                                                       Resources.EtfTableOptionsPhrase,
                                                       Resources.EtfTableOptionsToolTip)
                                      };
        }

        /// <summary>
        /// Gets a List of configuration items.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        /// <summary>
        /// Gets the header text for the control.  If null or the empty string there is no header.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Gets or sets the layout, which is left to right or right to left.
        /// </summary>
        public Ear Layout
        {
            get
            {
                // Reads and writes go through the factory-created property, which is what
                // Serialize writes and IsChanged checks.
                return ((IxtadorCore.Framework.Property.ValueHolder<Ear>)this.layoutProperty).Value;
            }

            set
            {
                ((IxtadorCore.Framework.Property.ValueHolder<Ear>)this.layoutProperty).Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the options for the perforated component.
        /// </summary>
        public PerforatedOptions PerforatedOptions
        {
            get
            {
                return ((IxtadorCore.Framework.Property.ValueHolder<PerforatedOptions>)this.optionsProperty).Value;
            }

            set
            {
                ((IxtadorCore.Framework.Property.ValueHolder<PerforatedOptions>)this.optionsProperty).Value = value;
            }
        }

        /// <summary>
        /// Serializes the object using the specified serializer.
        /// </summary>
        /// <param name="serializer">A serializer to serialize with.</param>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            // The version is written ahead of the property values.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Returns true if the object has changed since it was created or since the 
        /// last call to serialize or <see cref="ResetIsChanged"/>.
        /// </summary>
        /// <returns>
        /// True if the object has changed.
        /// </returns>
        public bool IsChanged()
        {
            // Covers only the two properties registered with the factory.
            return this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Resets <see cref="IsChanged"/> to <c>false</c>.
        /// </summary>
        public void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Returns the property name.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The property name.</returns>
        private static string GetPropertyName(
            Expression<Func<EtfPerforatedConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes this object.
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
        /// Class used to initialize EtfPerforatedConfiguration.
        /// </summary>
        private class Initializer : IEtfPerforatedConfiguration
        {
            /// <summary>
            /// Gets or sets the PerforatedOptions.
            /// </summary>
            public PerforatedOptions PerforatedOptions { get; set; }

            /// <summary>
            /// Gets or sets the Layout.
            /// </summary>
            public Ear Layout { get; set; }
        }
    }
}
