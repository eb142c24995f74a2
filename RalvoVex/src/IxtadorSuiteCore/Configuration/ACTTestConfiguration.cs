/*
 * Holds one show-labels setting as a change-tracked property and reports its changes through this
 * object's property-changed event. Each of the three constructors hands a value chooser to
 * CtorHelper, which creates the property and fills in any missing value. The chooser supplies
 * fresh defaults, another instance's value, or values read from an object source. Serialize writes
 * the moniker, a version string and then the factory's properties. IsChanged and ResetIsChanged
 * delegate to the factory, and Dispose releases the factory and every configuration item.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration {
    public class ACTTestConfiguration : NotifyPropertyChanged, IComponentConfiguration, IACTTestConfiguration {
        public const string Moniker = "ACTTestConfiguration";

        private const string VersionValue = "1.0";
        private PropertyFactory<ACTTestConfiguration> propertyFactory;
        private Property<ShowLabelsOptions> showLabelsProperty;

        /// <summary>
        /// Static, so it is computed before any constructor runs; CtorHelper registers the property
        /// under this name.
        /// </summary>
        public static readonly String ShowLabelsPropertyName = GetPropertyName(
            p => p.ShowLabelsOptions);

        /// <summary>
        /// Lets DelegateValueChooser serve initial values through the same property lambdas that a
        /// deserializing chooser uses.
        /// </summary>
        private class Initializer : IACTTestConfiguration {
            public ShowLabelsOptions ShowLabelsOptions { get; set; }
        }

        public ACTTestConfiguration() {
            var initializer = new Initializer
                                  {
                                      ShowLabelsOptions = new ShowLabelsOptions()
                                  };

            this.CtorHelper(new DelegateValueChooser<IACTTestConfiguration>(initializer));
        }

        public ACTTestConfiguration(ACTTestConfiguration other) {
            var initializer = new Initializer
                                  {
                                      ShowLabelsOptions = other.ShowLabelsOptions
                                  };

            this.CtorHelper(new DelegateValueChooser<IACTTestConfiguration>(initializer));
        }

        public ACTTestConfiguration(IObjectSource objectSource) {
            this.CtorHelper(new DeserializerValueChooser<ACTTestConfiguration>(objectSource));
        }

        /// <summary>
        /// Every constructor must call this, because the ShowLabelsOptions getter reads
        /// showLabelsProperty and would fail before the property exists.
        /// </summary>
        private void CtorHelper(IValueChooser<IACTTestConfiguration> initialValueChooser) {
            // Change events from the factory are routed to OnPropertyChangedEvent, so listeners on
            // this object see property changes.
            this.propertyFactory = new PropertyFactory<ACTTestConfiguration>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(
                ShowLabelsPropertyName,
                out this.showLabelsProperty,
                initialValueChooser.ChooseSerializable(p => p.ShowLabelsOptions));

            // A chooser may yield null. Replacing it here means the ShowLabelsOptions getter
            // returns a non-null value after construction.
            if (this.showLabelsProperty.Value == null) {
                this.showLabelsProperty.Value = new ShowLabelsOptions();
            }

            this.Header = Properties.Resources.ACTTestPropertiesPhrase;

            new Mapper<SinGroupOptions, string>(SinGroupOptions.SinGroupOptionsTuples);

            // Starts empty, and Dispose disposes and clears whatever has been added.
            this.ConfigurationItems = new List<IConfigurationItem>();
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }
        public string Header { get; private set; }

        public ShowLabelsOptions ShowLabelsOptions {
            get { return this.showLabelsProperty.Value; }
            set { this.showLabelsProperty.Value = value; }
        }

        public void Serialize(ISerializer serializer) {
            serializer.Name = Moniker;

            // The version is written before the properties, so a reader meets it first.
            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        public bool IsChanged() {
            return this.propertyFactory.IsChanged();
        }

        public void ResetIsChanged() {
            this.propertyFactory.ResetIsChanged();
        }

        private static String GetPropertyName(Expression<Func<ACTTestConfiguration, object>> propertyExpression) {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Items are disposed before the list is cleared, so no item is dropped without being
        /// disposed.
        /// </summary>
        public void Dispose() {
            this.propertyFactory.Dispose();

            this.ConfigurationItems.ForEach(item => item.Dispose());
            this.ConfigurationItems.Clear();
        }
    }
}
