/*
 * Holds a report template's header text, body text and margin settings, plus two use-defaults
 * flags, as five change-tracked properties created through one property factory. The factory also
 * serializes those properties and reports whether they changed. Each constructor builds a value
 * chooser and passes it to one shared setup routine, which creates the properties from it. The
 * default constructor draws on the reporting factory's defaults, the copy constructor on another
 * instance, and the third constructor on a deserialized object source. Toggling either
 * use-defaults flag copies it into per-field default switches of the matching text settings.
 * Dispose releases the factory and detaches those two handlers.
 */
using System;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    public class TemplateConfiguration : NotifyPropertyChanged, ITemplateConfiguration, IDisposable, ICustomSerializable, ISerializable, IChanged, IValueProvider
    {
        #region Constructor

        /// <summary>
        /// Plain holder of initial values. The default and copy constructors fill one and wrap it
        /// in a DelegateValueChooser, so they share the setup path used for deserialization. Its
        /// Dispose does nothing.
        /// </summary>
        private class Initializer : ITemplateConfiguration, IDisposable
        {
            public bool UseHeaderTextDefaults { get; set; }
            public TextSettings HeaderTextSettings { get; set; }
            public bool UseTextDefaults { get; set; }
            public TextSettings TextSettings { get; set; }
            public ITemplateConfigurationDefaults TemplateConfigurationDefaults{ get; set; }
            public MarginSettings MarginSettings { get; set; }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Serialize writes this as the serializer name, then writes VersionValue as the version,
        /// before the properties.
        /// </summary>
        public const string Moniker = "TemplateConfiguration";
        public const string VersionValue = "1.0";

        public TemplateConfiguration()
        {
            // Each text settings object is built from the factory default, which is passed as both
            // constructor arguments, and both use-defaults flags start on.
            var initializer = new Initializer
                              {
                                  UseHeaderTextDefaults = true,
                                  HeaderTextSettings = new TextSettings(ReportingFactory.Instance.TemplateConfigurationDefaults.HeaderTextSettings, ReportingFactory.Instance.TemplateConfigurationDefaults.HeaderTextSettings),
                                  UseTextDefaults = true,
                                  TextSettings = new TextSettings(ReportingFactory.Instance.TemplateConfigurationDefaults.TextSettings, ReportingFactory.Instance.TemplateConfigurationDefaults.TextSettings),
                                  TemplateConfigurationDefaults = ReportingFactory.Instance.TemplateConfigurationDefaults,
                                  MarginSettings = new MarginSettings()
                              };

            CtorHelper(new DelegateValueChooser<ITemplateConfiguration>(initializer));
        }

        public TemplateConfiguration(TemplateConfiguration other)
        {
            // Copies the flags and clones the text and margin settings so the copy and the source
            // never share a settings object. Each cloned text settings takes the matching header or
            // body text defaults as its second argument.
            var initializer = new Initializer
                              {
                                  UseHeaderTextDefaults = other.UseHeaderTextDefaults,
                                  HeaderTextSettings = new TextSettings(other.HeaderTextSettings, ReportingFactory.Instance.TemplateConfigurationDefaults.HeaderTextSettings),
                                  UseTextDefaults = other.UseTextDefaults,
                                  TextSettings = new TextSettings(other.TextSettings, ReportingFactory.Instance.TemplateConfigurationDefaults.TextSettings),
                                  TemplateConfigurationDefaults = ReportingFactory.Instance.TemplateConfigurationDefaults,
                                  MarginSettings = new MarginSettings(other.MarginSettings)
                              };

            CtorHelper(new DelegateValueChooser<ITemplateConfiguration>(initializer));
        }

        public TemplateConfiguration(IObjectSource objectSource)
        {
            // The object source goes through VerifyMandatoryArgument and is then wrapped in a
            // DeserializerValueChooser, so every property value comes from serialized data rather
            // than an Initializer.
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")));
        }

        /// <summary>
        /// Must run once per instance before any public property is used, because each accessor
        /// reads a property field created here. The factory receives OnPropertyChangedEvent so that
        /// property changes are raised from this object.
        /// </summary>
        private void CtorHelper(IValueChooser<ITemplateConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<TemplateConfiguration>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(UseHeaderTextDefaultsPropertyName, out useHeaderTextDefaultsProperty, initialValueChooser.Choose(x => x.UseHeaderTextDefaults));
            propertyFactory.CreateProperty(UseTextDefaultsPropertyName, out useTextDefaultsProperty, initialValueChooser.Choose(x => x.UseTextDefaults));
            propertyFactory.CreateProperty(MarginSettingsPropertyName, out marginSettingsProperty, initialValueChooser.ChooseSerializable(x => x.MarginSettings, TypeUtil.GetType(() => MarginSettings)));

            // Both text settings share one dictionary. Its single key holds the header defaults
            // while HeaderTextSettings is chosen, is reassigned to the body defaults for
            // TextSettings, and is removed at the end. Reordering these steps would give the
            // header the body defaults.
            var extraArgsForInitializingSerializedObject = new System.Collections.Generic.Dictionary<string, object>() { 
                { "TextSettings", ReportingFactory.Instance.TemplateConfigurationDefaults.HeaderTextSettings }
            };

            propertyFactory.CreateProperty(HeaderTextSettingsPropertyName, out headerTextSettingsProperty, initialValueChooser.ChooseSerializable(x => x.HeaderTextSettings, TypeUtil.GetType(() => HeaderTextSettings), extraArgsForInitializingSerializedObject));

            extraArgsForInitializingSerializedObject["TextSettings"] = ReportingFactory.Instance.TemplateConfigurationDefaults.TextSettings;

            propertyFactory.CreateProperty(TextSettingsPropertyName, out textSettingsProperty, initialValueChooser.ChooseSerializable(x => x.TextSettings, TypeUtil.GetType(() => TextSettings), extraArgsForInitializingSerializedObject));

            extraArgsForInitializingSerializedObject.Remove("TextSettings");

            //Updates for checkboxes.
            useHeaderTextDefaultsProperty.PropertyChanged += OnUseHeaderTextDefaultsPropertyChanged;
            // Both handlers are attached last, once the two flag properties exist. Dispose
            // detaches the same two handlers.
            useTextDefaultsProperty.PropertyChanged += OnUseTextDefaultsPropertyChanged;
        }

        #endregion

        /// <summary>
        /// Reads the reporting factory singleton on every access. CtorHelper never stores the
        /// Initializer's copy of this value.
        /// </summary>
        public ITemplateConfigurationDefaults TemplateConfigurationDefaults => ReportingFactory.Instance.TemplateConfigurationDefaults;

        #region UseHeaderTextDefaultsPropertyName's property Members

        /// <summary>
        /// The name comes from the property expression, and CtorHelper registers the property with
        /// the factory under this name, so renaming the property changes the key.
        /// </summary>
        public static readonly string UseHeaderTextDefaultsPropertyName = TypeUtil.GetPropertyName((TemplateConfiguration x) => x.UseHeaderTextDefaults);
        public bool UseHeaderTextDefaults
        {
            get { return useHeaderTextDefaultsProperty.Value;}
            set { useHeaderTextDefaultsProperty.Value = value; }
        }
        private Property<bool> useHeaderTextDefaultsProperty;

        #endregion

        #region HeaderTextSettingsPropertyName's property Members

        public static readonly string HeaderTextSettingsPropertyName = TypeUtil.GetPropertyName((TemplateConfiguration x) => x.HeaderTextSettings);
        /// <summary>
        /// Returns the stored object itself, so Update changes this same instance when
        /// UseHeaderTextDefaults changes.
        /// </summary>
        public TextSettings HeaderTextSettings
        {
            get { return headerTextSettingsProperty.Value; }
            set { headerTextSettingsProperty.Value = value; }
        }
        private Property<TextSettings> headerTextSettingsProperty;

        #endregion

        #region UseTextDefaultsPropertyName's property Members

        public static readonly string UseTextDefaultsPropertyName = TypeUtil.GetPropertyName((TemplateConfiguration x) => x.UseTextDefaults);
        public bool UseTextDefaults
        {
            get { return useTextDefaultsProperty.Value; }
            set { useTextDefaultsProperty.Value = value; }
        }
        private Property<bool> useTextDefaultsProperty;

        #endregion

        #region TextSettingsPropertyName's property Members

        public static readonly string TextSettingsPropertyName = TypeUtil.GetPropertyName((TemplateConfiguration x) => x.TextSettings);
        public TextSettings TextSettings
        {
            get { return textSettingsProperty.Value; }
            set { textSettingsProperty.Value = value; }
        }
        private Property<TextSettings> textSettingsProperty;

        #endregion

        #region MarginSettingsPropertyName's property Members

        public static readonly string MarginSettingsPropertyName = TypeUtil.GetPropertyName((TemplateConfiguration x) => x.MarginSettings);
        public MarginSettings MarginSettings
        {
            get { return marginSettingsProperty.Value; }
            set { marginSettingsProperty.Value = value; }
        }
        private Property<MarginSettings> marginSettingsProperty;

        #endregion

        /// <summary>
        /// Writes the moniker and version first, then lets the factory write the registered
        /// properties.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            serializer.WriteVersion(VersionValue);
            propertyFactory.Serialize(serializer);
        }

        #region IChanged Members
        /// <summary>
        /// Changed state comes entirely from the property factory; this class keeps no baseline of
        /// its own.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Runs whenever the header flag property raises PropertyChanged. It reads the flag from
        /// the property and applies it to whatever HeaderTextSettings object is current at that
        /// moment.
        /// </summary>
        private void OnUseHeaderTextDefaultsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Update(HeaderTextSettings, useHeaderTextDefaultsProperty.Value);
        }

        private void OnUseTextDefaultsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Update(TextSettings, useTextDefaultsProperty.Value);
        }

        /// <summary>
        /// Copies one flag into the UseDefault switches of six fields. For example, setting
        /// UseTextDefaults to false leaves FontFamily, FontSize, HorizontalAlignment, Bold, Italic
        /// and Underlined each with UseDefault false.
        /// </summary>
        private void Update(TextSettings settingsToUpdate, bool useDefault)
        {
            settingsToUpdate.FontFamilyProperty.UseDefault = useDefault;
            settingsToUpdate.FontSizeProperty.UseDefault = useDefault;
            settingsToUpdate.HorizontalAlignmentProperty.UseDefault = useDefault;
            settingsToUpdate.BoldProperty.UseDefault = useDefault;
            settingsToUpdate.ItalicProperty.UseDefault = useDefault;
            settingsToUpdate.UnderlinedProperty.UseDefault = useDefault;
        }

        private static IValueChooser<ITemplateConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            return new DeserializerValueChooser<ITemplateConfiguration>(objectSource);
        }

        #endregion

        public TType GetValue<TType>(string name)
        {
            return default(TType);
        }

        /// <summary>
        /// Created in CtorHelper. Serialize, IsChanged, ResetIsChanged and Dispose all delegate to
        /// it.
        /// </summary>
        private PropertyFactory<TemplateConfiguration> propertyFactory;

        /// <summary>
        /// Disposes the factory, then removes both handlers. Removing them matters because each
        /// subscribed delegate keeps a reference to this instance inside the property objects.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            useHeaderTextDefaultsProperty.PropertyChanged -= OnUseHeaderTextDefaultsPropertyChanged;
            useTextDefaultsProperty.PropertyChanged -= OnUseTextDefaultsPropertyChanged;
        }
    }
}
