/*
 * Holds the audiogram display settings (frequency format, ear layout and three option objects) as
 * change-notifying properties built by a PropertyFactory, and exposes them to a configuration UI
 * as a list of configuration items. Each constructor passes a value chooser to CtorHelper: fixed
 * defaults, values taken from another instance, or values read from an IObjectSource. CtorHelper
 * must finish before any property accessor is used, because the accessors read the Property fields
 * it fills. Serialization, change tracking and disposal go through the factory, and the three
 * option objects are also checked and reset on their own.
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
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration
{
    /// <summary>
    /// Settings component for the audiogram view; its properties are readable by the UI items it
    /// builds for itself and are written out under the Moniker name.
    /// </summary>
    public class AudiogramConfiguration : NotifyPropertyChanged, IComponentConfiguration, IAudiogramConfiguration
    {
        /// <summary>
        /// Name given to the serializer when this object is written.
        /// </summary>
        public const string Moniker = "AudiogramConfiguration";
        /// <summary>
        /// Version written next to the serialized properties.
        /// </summary>
        private const string VersionValue = "1.0";

        #region Properties

        /// <summary>
        /// Creates and owns every Property field below, and routes their changes to
        /// OnPropertyChangedEvent.
        /// </summary>
        private PropertyFactory<AudiogramConfiguration> propertyFactory;

        private Property<AudiogramFormat> audiogramFormatProperty;
        /// <summary>
        /// Names are taken from the property lambdas, so they follow renames; CtorHelper uses them
        /// as the keys for the created properties.
        /// </summary>
        public static readonly string AudiogramFormatPropertyName = GetPropertyName(x => x.AudiogramFormat);

        private Property<Ear> audiogramLayoutProperty;
        public static readonly string AudiogramLayoutPropertyName = GetPropertyName(x => x.AudiogramLayout);

        private Property<AudiogramOptions> audiogramOptionsProperty;
        public static readonly string AudiogramOptionsPropertyName = GetPropertyName(x => x.AudiogramOptions);

        private Property<AudiogramOverlayOptions> audiogramOverlayOptionsProperty;
        public static readonly string AudiogramOverlayOptionsPropertyName = GetPropertyName(x => x.AudiogramOverlayOptions);

        private Property<AudiogramHistoricalOptions> audiogramHistoricalOptionsProperty;
        public static readonly string AudiogramHistoricalOptionsPropertyName = GetPropertyName(x => x.AudiogramHistoricalOptions);

        #endregion Properties

        #region Constructors

        public AudiogramConfiguration()
        {
            // These defaults match the ones CheckMissingOptions puts in place of null values.
            var initializer = new Initializer
            {
                AudiogramFormat = AudiogramFormat.StandardFrequency,
                AudiogramLayout = Ear.Both,
                AudiogramOptions = new AudiogramOptions(),
                AudiogramOverlayOptions = new AudiogramOverlayOptions(),
                AudiogramHistoricalOptions = new AudiogramHistoricalOptions()
            };

            CtorHelper(new DelegateValueChooser<IAudiogramConfiguration>(initializer));
        }

        /// <summary>
        /// Format and layout are reused as they are, while each option object is rebuilt through
        /// its constructor that takes the other's object, so this instance holds new option
        /// references. A null other throws when its properties are read.
        /// </summary>
        public AudiogramConfiguration(AudiogramConfiguration other)
        {
            var initializer = new Initializer
            {
                AudiogramFormat = other.AudiogramFormat,
                AudiogramLayout = other.AudiogramLayout,
                AudiogramOptions = new AudiogramOptions(other.AudiogramOptions),
                AudiogramOverlayOptions = new AudiogramOverlayOptions(other.AudiogramOverlayOptions),
                AudiogramHistoricalOptions = new AudiogramHistoricalOptions(other.AudiogramHistoricalOptions)
            };

            CtorHelper(new DelegateValueChooser<IAudiogramConfiguration>(initializer));
        }

        /// <summary>
        /// Values come from the deserializer; any that come back null are replaced by defaults
        /// inside CtorHelper.
        /// </summary>
        public AudiogramConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IAudiogramConfiguration>(objectSource));
        }

        /// <summary>
        /// Order matters: the properties must exist before CheckMissingOptions reads them, and the
        /// defaults must be in place before the items list reads the option getters, so no item
        /// receives a null options object.
        /// </summary>
        private void CtorHelper(IValueChooser<IAudiogramConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AudiogramConfiguration>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(AudiogramFormatPropertyName, out audiogramFormatProperty, initialValueChooser.Choose(x => x.AudiogramFormat));
            propertyFactory.CreateProperty(AudiogramLayoutPropertyName, out audiogramLayoutProperty, initialValueChooser.Choose(x => x.AudiogramLayout));
            // The three option objects go through ChooseSerializable, while format and layout use
            // Choose.
            propertyFactory.CreateProperty(AudiogramOptionsPropertyName, out audiogramOptionsProperty, initialValueChooser.ChooseSerializable(x => x.AudiogramOptions));
            propertyFactory.CreateProperty(AudiogramOverlayOptionsPropertyName, out audiogramOverlayOptionsProperty, initialValueChooser.ChooseSerializable(x => x.AudiogramOverlayOptions));
            propertyFactory.CreateProperty(AudiogramHistoricalOptionsPropertyName, out audiogramHistoricalOptionsProperty, initialValueChooser.ChooseSerializable(x => x.AudiogramHistoricalOptions));

            CheckMissingOptions();

            // Gives the format item its display text for each AudiogramFormat value.
            var audiogramFormatMapper = new Mapper<AudiogramFormat, string>(AudiogramFormat.AudiogramFormatTuples);

            Header = Resources.AudiogramPropertiesPhrase;

            // One item per property: the two enumeration items are given lambdas to the
            // properties, while the three option items are given the option objects current at
            // this point.
            var items = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<AudiogramConfiguration, AudiogramFormat>(this, x => x.AudiogramFormat, Resources.FrequencyRangePhrase, Resources.FormatToolTip, audiogramFormatMapper),
                new EnumerationConfigurationItem<AudiogramConfiguration, Ear>(this, x => x.AudiogramLayout, Resources.EarPhrase, Resources.LayoutToolTip, new Mapper<Ear, string>(Ear.AllEarTuples)),
                new OptionsConfigurationItem<AudiogramConfiguration, AudiogramOptions>(this, AudiogramOptions, Resources.AudiogramOptionsPhrase, Resources.AudiogramOptionsToolTip),
                new OptionsConfigurationItem<AudiogramConfiguration, AudiogramOverlayOptions>(this, AudiogramOverlayOptions, Resources.AudiogramOverlaysPhrase, Resources.AudiogramOverlaysToolTip),
                new OptionsConfigurationItem<AudiogramConfiguration, AudiogramHistoricalOptions>(this, AudiogramHistoricalOptions, Resources.HistoricalOverlayPhrase, Resources.HistoricalOverlayTooltip),
            };

            // Set last, so the list is only published once every item is built.
            ConfigurationItems = items;
        }

        /// <summary>
        /// Plain auto-property outside the factory, so it raises no change notification and is not
        /// serialized or checked by IsChanged here.
        /// </summary>
        public bool ShowOverlays { get; set; }

        #endregion Constructors

        #region IConfigurationComponent Members

        /// <summary>
        /// Filled once by CtorHelper; emptied by Dispose.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        #endregion IConfigurationComponent Members

        #region IAudiogramConfiguration Members

        public AudiogramFormat AudiogramFormat
        {
            get { return audiogramFormatProperty.Value; }
            set { audiogramFormatProperty.Value = value; }
        }

        public Ear AudiogramLayout
        {
            get { return audiogramLayoutProperty.Value; }
            set { audiogramLayoutProperty.Value = value; }
        }

        public AudiogramOptions AudiogramOptions
        {
            get { return audiogramOptionsProperty.Value; }
            set { audiogramOptionsProperty.Value = value; }
        }

        public AudiogramOverlayOptions AudiogramOverlayOptions
        {
            get { return audiogramOverlayOptionsProperty.Value; }
            set { audiogramOverlayOptionsProperty.Value = value; }
        }

        public AudiogramHistoricalOptions AudiogramHistoricalOptions
        {
            get { return audiogramHistoricalOptionsProperty.Value; }
            set { audiogramHistoricalOptionsProperty.Value = value; }
        }

        #endregion IAudiogramConfiguration Members

        #region ISerializable

        /// <summary>
        /// Writes the name, then version 1.0, then lets the factory write the properties it
        /// created; the IObjectSource constructor reads this form back.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            //  Sub-objects
            propertyFactory.Serialize(serializer);
        }

        #endregion ISerializable

        #region IChanged Members

        public bool IsChanged()
        {
            // True if the factory reports a change or any of the three option objects does; the
            // option objects are asked directly as well as through the factory.
            return propertyFactory.IsChanged() ||
                audiogramOptionsProperty.Value.IsChanged() ||
                audiogramOverlayOptionsProperty.Value.IsChanged() ||
                audiogramHistoricalOptionsProperty.Value.IsChanged();
        }

        /// <summary>
        /// Mirrors IsChanged: clears the factory and each of the three option objects, so all five
        /// sources are reset together.
        /// </summary>
        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
            AudiogramOptions.ResetIsChanged();
            AudiogramOverlayOptions.ResetIsChanged();
            AudiogramHistoricalOptions.ResetIsChanged();
        }

        #endregion IChanged Members

        /// <summary>
        /// Public, so it can also be called after construction; only null values are replaced, and
        /// existing ones are left unchanged.
        /// </summary>
        public void CheckMissingOptions()
        {
            // Each default matches the one the parameterless constructor uses.
            if (audiogramFormatProperty.Value == null)                     { audiogramFormatProperty.Value = AudiogramFormat.StandardFrequency;}
            if (audiogramLayoutProperty.Value == null)                     { audiogramLayoutProperty.Value = Ear.Both; }
            if (audiogramOptionsProperty.Value == null)                    { audiogramOptionsProperty.Value = new AudiogramOptions(); }
            if (audiogramOverlayOptionsProperty.Value == null)             { audiogramOverlayOptionsProperty.Value = new AudiogramOverlayOptions(); }
            if (audiogramHistoricalOptionsProperty.Value == null)          { audiogramHistoricalOptionsProperty.Value = new AudiogramHistoricalOptions(); }
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
            // Every item is cast straight to IDisposable, so an item type that does not implement
            // it throws InvalidCastException here; the list is then cleared.
            ConfigurationItems?.ForEach(item => ((IDisposable)item).Dispose());
            ConfigurationItems?.Clear();
        }
        #region Class-Specific Methods

        #region Static Utility Methods

        /// <summary>
        /// Used only by the static name fields above.
        /// </summary>
        private static string GetPropertyName(Expression<Func<AudiogramConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion Static Utility Methods

        #region Nested Types

        /// <summary>
        /// Plain holder of initial values; DelegateValueChooser reads it through the same
        /// IAudiogramConfiguration lambdas that CtorHelper passes to the deserializer chooser.
        /// </summary>
        private class Initializer : IAudiogramConfiguration
        {
            #region Implementation of IAudiogramConfiguration

            public AudiogramFormat AudiogramFormat { get; set; }
            public Ear AudiogramLayout { get; set; }
            public AudiogramOptions AudiogramOptions { get; set; }
            public AudiogramOverlayOptions AudiogramOverlayOptions { get; set; }
            public AudiogramHistoricalOptions AudiogramHistoricalOptions { get; set; }

            #endregion Implementation of IAudiogramConfiguration
        }

        #endregion Nested Types

        #endregion Class-Specific Methods
    }
}
