/*
 * Holds the speech table results settings: the Ear used for the table layout and a
 * SpeechTableOptions object. Each of the three constructors builds a value chooser from fixed
 * defaults, from another instance or from a deserialization source, and hands it to CtorHelper.
 * CtorHelper creates both properties through one PropertyFactory, fills any null value with a
 * default and then builds the configuration items that edit them. Property changes reach
 * OnPropertyChangedEvent through the factory, which also carries Serialize, change tracking and
 * part of Dispose.
 */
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

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class SpeechTableResultsConfiguration : NotifyPropertyChanged, IComponentConfiguration, ISpeechTableResultsConfiguration
    {
        public const string Moniker = "SpeechTableResultsConfiguration";

        /// <summary>
        /// Private carrier that implements the settings interface, so a DelegateValueChooser can
        /// read initial values from plain properties.
        /// </summary>
        private class Initializer : ISpeechTableResultsConfiguration
        {
            public Ear SpeechTableLayout { get; set; }
            public SpeechTableOptions SpeechTableOptions { get; set; }
        }

        private const string VersionValue = "1.0";

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        private PropertyFactory<SpeechTableResultsConfiguration> propertyFactory;

        /// <summary>
        /// Static name keys that CreateProperty uses for each property; they are set before any
        /// constructor runs, so CtorHelper can rely on them.
        /// </summary>
        public static readonly string SpeechTableLayoutPropertyName = GetPropertyName(p => p.SpeechTableLayout);
        private Property<Ear> speechTableLayoutProperty;
        public Ear SpeechTableLayout
        {
            get { return speechTableLayoutProperty.Value; }
            set { speechTableLayoutProperty.Value = value; }
        }

        public static readonly string SpeechTableOptionsPropertyName = GetPropertyName(p => p.SpeechTableOptions);
        private Property<SpeechTableOptions> speechTableOptionsProperty;
        public SpeechTableOptions SpeechTableOptions
        {
            get { return speechTableOptionsProperty.Value; }
            set { speechTableOptionsProperty.Value = value; }
        }

        public SpeechTableResultsConfiguration()
        {
            var ic = new Initializer()
            {
                SpeechTableLayout = Ear.Right,
                SpeechTableOptions = new SpeechTableOptions()
            };
            CtorHelper(new DelegateValueChooser<ISpeechTableResultsConfiguration>(ic));
        }

        /// <summary>
        /// Copies the layout value and builds a new SpeechTableOptions from the other's, so the
        /// copy does not share that options object with other.
        /// </summary>
        public SpeechTableResultsConfiguration(SpeechTableResultsConfiguration other)
        {
            var ic = new Initializer()
            {
                SpeechTableLayout = other.SpeechTableLayout,
                SpeechTableOptions = new SpeechTableOptions(other.SpeechTableOptions)
            };
            CtorHelper(new DelegateValueChooser<ISpeechTableResultsConfiguration>(ic));
        }

        /// <summary>
        /// Any property that comes back null from the source ends up with the parameterless
        /// constructor's defaults, Ear.Right and a new SpeechTableOptions, through CtorHelper.
        /// </summary>
        public SpeechTableResultsConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<ISpeechTableResultsConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<ISpeechTableResultsConfiguration> initialValueChooser)
        {
            // The factory must exist before the properties, since each CreateProperty call fills
            // the matching out field that the public properties read; its handler is how changes
            // reach OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<SpeechTableResultsConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SpeechTableLayoutPropertyName, out speechTableLayoutProperty, initialValueChooser.Choose(p => p.SpeechTableLayout));
            propertyFactory.CreateProperty(SpeechTableOptionsPropertyName, out speechTableOptionsProperty, initialValueChooser.ChooseSerializable(p => p.SpeechTableOptions));

            Header = Resources.SpeechTableProperteisPhrase;

            // Nulls are replaced after creation and before ConfigurationItems is built, because
            // the options item below is handed the current SpeechTableOptions instance, which
            // would otherwise be null.
            if (speechTableLayoutProperty.Value == null)
                speechTableLayoutProperty.Value = Ear.Right;
            if (speechTableOptionsProperty.Value == null)
                speechTableOptionsProperty.Value = new SpeechTableOptions();

            // Pairs Ear values with strings from Ear.AllEarTuples; the enumeration item uses it
            // for the layout choice.
            var sitemaper = new Mapper<Ear, string>(Ear.AllEarTuples);

            ConfigurationItems = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<SpeechTableResultsConfiguration, Ear>(this, p => p.SpeechTableLayout, Resources.EarPhrase, Resources.LayoutToolTip, sitemaper),
                new OptionsConfigurationItem<SpeechTableResultsConfiguration, SpeechTableOptions>(this, SpeechTableOptions, Resources.SpeechTableOptionsPhrasse, Resources.SpeechTableOptionsToolTip)
            };
        }

        #region Serialization

        /// <summary>
        /// Writes in this order: the moniker as the serializer name, then version 1.0, then the
        /// properties held by the factory.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChangedWithResetting

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        #endregion

        private static string GetPropertyName(Expression<Func<SpeechTableResultsConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region IDisposable

        /// <summary>
        /// Disposes the factory, then each configuration item, then empties the list so the
        /// disposed items are no longer reachable through ConfigurationItems.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        #endregion
    }
}
