/*
 * Holds the audiometry classification for a screening test-details table in a single
 * factory-backed property that raises change notifications and is serialized under this moniker
 * and version. The constructors differ only in where the initial classification comes from: a new
 * empty one, a copy built from another configuration, or a versioned object source. All three
 * finish in CtorHelper, which also guarantees a non-null classification. No configuration items
 * are offered, so the item list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class ScreeningTestDetailsTableConfiguration : NotifyPropertyChanged, IComponentConfiguration, IScreeningTestDetailsTableConfiguration
    {
        private Property<AudiometryClassification> audiometryClassificationProperty;

        private PropertyFactory<ScreeningTestDetailsTableConfiguration> propertyFactory;

        public const string Moniker = "ScreeningTestDetailsTableConfiguration";

        public const string VersionValue = "1.0";

        public static readonly string AudiometryClassificationPropertyName = GetPropertyName(p => p.AudiometryClassification);

        public ScreeningTestDetailsTableConfiguration()
        {
            // The default starts from a new, empty classification.
            var initializer = new Initializer { AudiometryClassification = new AudiometryClassification() };
            CtorHelper(new DelegateValueChooser<IScreeningTestDetailsTableConfiguration>(initializer));
        }

        public ScreeningTestDetailsTableConfiguration(ScreeningTestDetailsTableConfiguration other)
        {
            // A new classification is built from other's, so the two configurations do not share
            // one instance.
            var initializer = new Initializer { AudiometryClassification = new AudiometryClassification(other.AudiometryClassification) };
            CtorHelper(new DelegateValueChooser<IScreeningTestDetailsTableConfiguration>(initializer));
        }

        public ScreeningTestDetailsTableConfiguration(IObjectSource objectSource)
        {
            // A missing source or an unexpected version stops construction here; after the
            // property is set up, the chooser is notified of completion with the finished object.
            var valueChooser = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));
            CtorHelper(valueChooser);
            valueChooser.OnCompletion(this);
        }

        private void CtorHelper(IValueChooser<IScreeningTestDetailsTableConfiguration> initialValueChooser)
        {
            // The factory must exist before the property is registered; it forwards changes to
            // OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<ScreeningTestDetailsTableConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(AudiometryClassificationPropertyName, out audiometryClassificationProperty, initialValueChooser.ChooseSerializable(c => c.AudiometryClassification));
            // If the chooser yields no classification, for example from a source without one, an
            // empty classification is used instead.
            if (audiometryClassificationProperty.Value == null)
            {
                audiometryClassificationProperty.Value = new AudiometryClassification();
            }

            Header = Resources.ScreeningTestDetailsPropertiesPhrase;
            ConfigurationItems = new List<IConfigurationItem>();
        }

        public AudiometryClassification AudiometryClassification { get => audiometryClassificationProperty.Value; set => audiometryClassificationProperty.Value = value; }

        public string Header { get; private set; }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        private static string GetPropertyName(Expression<Func<ScreeningTestDetailsTableConfiguration, object>> propertyExpression) => TypeUtil.GetPropertyName(propertyExpression);

        public void Serialize(ISerializer serializer)
        {
            // Moniker, then version, then the property values; the version written here is what
            // CreateValueChooser later checks.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        public static DeserializerValueChooser<ScreeningTestDetailsTableConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // The comparison is an exact string match: "1.0" gives a deserializing chooser, and
            // any other value, such as "1.1", throws FrameworkException with the newer-data phrase
            // and the moniker.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<ScreeningTestDetailsTableConfiguration>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public bool IsChanged() => propertyFactory.IsChanged();

        public void ResetIsChanged() => propertyFactory.ResetIsChanged();

        /// <summary>
        /// Releases the factory first, then the classification when present, then each
        /// configuration item, leaving the list empty.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            AudiometryClassification?.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        private class Initializer : IScreeningTestDetailsTableConfiguration
        {
            public AudiometryClassification AudiometryClassification { get; set; }
        }
    }
}
