/*
 * Holds the audiometry classification used by a screening hearing-range table, kept in a property
 * factory that tracks changes and serializes it under a moniker and version. Each constructor
 * builds a value chooser and passes it to CtorHelper, which creates the property and falls back to
 * an empty classification. The object-source path checks the stored version before anything else.
 * The configuration offers no editable items, so its item list stays empty.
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
    public class ScreeningHearingRangeTableConfiguration : NotifyPropertyChanged, IComponentConfiguration, IScreeningHearingRangeTableConfiguration
    {
        private Property<AudiometryClassification> audiometryClassificationProperty;

        private PropertyFactory<ScreeningHearingRangeTableConfiguration> propertyFactory;

        public const string Moniker = "ScreeningHearingRangeTableConfiguration";

        public const string VersionValue = "1.0";

        public static readonly string AudiometryClassificationPropertyName = GetPropertyName(p => p.AudiometryClassification);

        public ScreeningHearingRangeTableConfiguration()
        {
            // The default starts from a new, empty classification.
            var initializer = new Initializer {AudiometryClassification = new AudiometryClassification()};
            CtorHelper(new DelegateValueChooser<IScreeningHearingRangeTableConfiguration>(initializer));
        }

        public ScreeningHearingRangeTableConfiguration(ScreeningHearingRangeTableConfiguration other)
        {
            // The copy gets a classification built from other's rather than sharing other's
            // instance.
            CtorHelper(new DelegateValueChooser<IScreeningHearingRangeTableConfiguration>(new Initializer { AudiometryClassification = new AudiometryClassification(other.AudiometryClassification) }));
        }

        public ScreeningHearingRangeTableConfiguration(IObjectSource objectSource)
        {
            // The source is checked for presence and version before any property is read; once
            // CtorHelper finishes, the chooser is told construction is complete.
            var valueChooser = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));
            CtorHelper(valueChooser);
            valueChooser.OnCompletion(this);
        }

        private void CtorHelper(IValueChooser<IScreeningHearingRangeTableConfiguration> initialValueChooser)
        {
            // The factory is created first; changes to the property are routed to
            // OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<ScreeningHearingRangeTableConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(AudiometryClassificationPropertyName, out audiometryClassificationProperty, initialValueChooser.ChooseSerializable(c => c.AudiometryClassification));
            // When the source holds no classification, an empty one is put in its place, so a
            // freshly built object never exposes null.
            if (audiometryClassificationProperty.Value == null)
            {
                audiometryClassificationProperty.Value = new AudiometryClassification();
            }

            Header = Resources.ScreeningClassificationPropertiesPhrase;
            ConfigurationItems = new List<IConfigurationItem>();
        }

        public AudiometryClassification AudiometryClassification { get => audiometryClassificationProperty.Value; set => audiometryClassificationProperty.Value = value; }

        public string Header { get; private set; }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        private static string GetPropertyName(Expression<Func<ScreeningHearingRangeTableConfiguration, object>> propertyExpression) => TypeUtil.GetPropertyName(propertyExpression);

        /// <summary>
        /// The version written here is the value that CreateValueChooser compares against when
        /// reading the data back.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        private static DeserializerValueChooser<ScreeningHearingRangeTableConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // Only an exact match is accepted. A stored "1.0" yields a chooser, while any other
            // string, such as "2.0", raises FrameworkException with the newer-data phrase and the
            // moniker.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<ScreeningHearingRangeTableConfiguration>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public bool IsChanged() => propertyFactory.IsChanged();

        public void ResetIsChanged() => propertyFactory.ResetIsChanged();

        /// <summary>
        /// The factory is disposed first, then the classification if one is set, then any
        /// configuration items.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            AudiometryClassification?.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        private class Initializer : IScreeningHearingRangeTableConfiguration
        {
            public AudiometryClassification AudiometryClassification { get; set; }
        }
    }
}
