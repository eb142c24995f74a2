/*
 * Holds one setting, the Stenger source, as a StengerSources value. Each constructor supplies a
 * value chooser: defaults with PureTone, a copy of another instance, or a deserialization source.
 * CtorHelper creates the property through a PropertyFactory, replaces a null result with PureTone
 * and builds a single enumeration item for editing it. Serialize and change tracking go to the
 * factory, and Dispose releases both the factory and the item.
 */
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

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class StengerConfiguration : NotifyPropertyChanged, IComponentConfiguration, IStengerConfiguration
    {
        public const string Moniker = "StengerConfiguration";

        /// <summary>
        /// Private carrier implementing the interface, so a DelegateValueChooser can read the
        /// initial Source from a plain property.
        /// </summary>
        private class Initializer : IStengerConfiguration
        {
            public StengerSources Source { get; set; }
        }

        private const string VersionValue = "1.0";

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        private PropertyFactory<StengerConfiguration> propertyFactory;

        public static readonly string SourcePropertyName = GetPropertyName(p => p.Source);
        private Property<StengerSources> sourceProperty;
        public StengerSources Source
        {
            get { return sourceProperty.Value; }
            set { sourceProperty.Value = value; }
        }

        public StengerConfiguration()
        {
            var ic = new Initializer()
            {
                Source = StengerSources.PureTone
            };
            CtorHelper(new DelegateValueChooser<IStengerConfiguration>(ic));
        }

        /// <summary>
        /// Copies only Source; Header and the item list are rebuilt by CtorHelper for the new
        /// instance.
        /// </summary>
        public StengerConfiguration(StengerConfiguration other)
        {
            var ic = new Initializer()
            {
                Source = other.Source
            };
            CtorHelper(new DelegateValueChooser<IStengerConfiguration>(ic));
        }

        public StengerConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IStengerConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<IStengerConfiguration> initialValueChooser)
        {
            // Pairs StengerSources values with strings from StengerSourcesTuples; it is only used
            // by the item list built at the end of this method.
            var sourceMapper = new Mapper<StengerSources, string>(StengerSources.StengerSourcesTuples);

            propertyFactory = new PropertyFactory<StengerConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SourcePropertyName, out sourceProperty, initialValueChooser.Choose(p => p.Source));

            // A null from the chooser falls back to PureTone, the same default as the
            // parameterless constructor, before the item list is built around this instance.
            if (sourceProperty.Value == null)
                sourceProperty.Value = StengerSources.PureTone;

            Header = Resources.StengerPropertiesPhrase;

            ConfigurationItems = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<StengerConfiguration, StengerSources>(this, p => p.Source, Resources.StengerSourcePhrase, Resources.StengerSourceToolTip, sourceMapper)
            };
        }

        #region Serialization

        /// <summary>
        /// Writes in this order: the moniker as the serializer name, then version 1.0, then the
        /// Source property held by the factory.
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

        #region IDisposable

        /// <summary>
        /// Disposes the factory, then the single item, then empties the list so ConfigurationItems
        /// holds nothing afterwards.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        #endregion

        #region Utility functions

        private static string GetPropertyName(Expression<Func<StengerConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion
    }
}
