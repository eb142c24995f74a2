/*
 * Holds one report component's settings (header, text styling, labels, layout flags and the
 * component type's requirement flags) as change-tracked properties. Every constructor funnels into
 * CtorHelper with a value chooser that supplies the initial values: an Initializer filled from
 * defaults or from another instance, or a deserializer reading an object source. CtorHelper
 * resolves the owning TemplateConfiguration from the initializer dictionary and registers each
 * value with a PropertyFactory, which raises change events and later drives IsChanged,
 * ResetIsChanged, Serialize and Dispose. Toggling either "use defaults" flag pushes the new value
 * into the matching TextSettings object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    public class TemplateComponentConfiguration : NotifyPropertyChanged, IReportComponentConfiguration, ICustomSerializable
    {
        /// <summary>
        /// Serialize writes Moniker as the serializer name and VersionValue as the version marker,
        /// ahead of the property values.
        /// </summary>
        public const string Moniker = "TemplateComponentConfiguration";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Each name is taken from a lambda over the real property rather than a literal, so it
        /// follows a rename; CtorHelper registers every property with the factory under these
        /// names.
        /// </summary>
        public static readonly string DisplayHeaderPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.DisplayHeader);
        public static readonly string HeaderPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.Header);
        public static readonly string UseHeaderTextDefaultsPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.UseHeaderTextDefaults);
        public static readonly string HeaderTextSettingsPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.HeaderTextSettings);
        public static readonly string UseTextDefaultsPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.UseTextDefaults);
        public static readonly string TextSettingsPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.TextSettings);
        public static readonly string ShowLabelsPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.ShowLabels);
        public static readonly string UseDynamicLayoutPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.UseDynamicLayout);
        public static readonly string UseOverflowLayoutPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.UseOverflowLayout);
        public static readonly string RequiresTextConfigurationPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.RequiresTextConfiguration);
        public static readonly string RequiresLabelsPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.RequiresLabels);
        public static readonly string RequiresHeaderPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.RequiresHeader);
        public static readonly string RequiresDynamicLayoutPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.RequiresDynamicLayout);
        public static readonly string RequiresOverflowLayoutPropertyName = TypeUtil.GetPropertyName<TemplateComponentConfiguration>(x => x.RequiresOverflowLayout);

        /// <summary>
        /// Owns every Property&lt;T&gt; below; it is created in CtorHelper with
        /// OnPropertyChangedEvent as its notifier, so all value changes are reported through this
        /// object.
        /// </summary>
        private PropertyFactory<TemplateComponentConfiguration>  propertyFactory;
        private Property<bool>                                   displayHeaderProperty;
        private Property<string>                                 headerProperty;
        private Property<bool>                                   useHeaderTextDefaultsProperty;
        private Property<TextSettings>                           headerTextSettingsProperty;
        private Property<bool>                                   useTextDefaultsProperty;
        private Property<TextSettings>                           textSettingsProperty;

        private Property<bool>                                   showLabelsProperty;

        private Property<bool>                                   useDynamicLayoutProperty;
        private Property<bool>                                   useOverflowLayoutProperty;

        private Property<bool>                                   requiresTextConfigurationProperty;
        private Property<bool>                                   requiresLabelsProperty;
        private Property<bool>                                   requiresHeaderProperty;
        private Property<bool>                                   requiresDynamicLayoutProperty;
        private Property<bool>                                   requiresOverflowLayoutProperty;

        /// <summary>
        /// Resolved once in CtorHelper and never reassigned; it supplies the template-level text
        /// settings handed to the text-settings properties during deserialization.
        /// </summary>
        private TemplateConfiguration                            templateConfiguration;

        /// <summary>
        /// Plain data holder implementing the same interface as the configuration, so
        /// DelegateValueChooser can answer the same Choose lambdas that a deserializer answers.
        /// </summary>
        private class Initializer : ITemplateComponentConfiguration
        {
            public bool DisplayHeader { get; set; }
            public string Header { get; set; }
            public bool UseHeaderTextDefaults { get; set; }
            public TextSettings HeaderTextSettings { get; set; }
            public bool UseTextDefaults { get; set; }
            public TextSettings TextSettings { get; set; }
            public bool ShowLabels { get; set; }
            public bool UseDynamicLayout { get; set; }
            public bool UseOverflowLayout { get; set; }
            public bool RequiresTextConfiguration { get; set; }
            public bool RequiresLabels { get; set; }
            public bool RequiresHeader { get; set; }
            public bool RequiresDynamicLayout { get; set; }
            public bool RequiresOverflowLayout { get; set; }
        }

        /// <summary>
        /// Builds a fresh configuration: header hidden, labels shown, both "use defaults" flags on,
        /// text settings built from the template's own settings, and layout and requirement flags
        /// copied from the component type.
        /// </summary>
        public TemplateComponentConfiguration(ITemplateConfiguration templateConfiguration, IReportComponentType componentType)
        {
            // The template configuration goes into the dictionary as an interface, but CtorHelper
            // casts it to the concrete TemplateConfiguration, so any other implementation throws
            // InvalidCastException there.
            Initializer initializer = new Initializer
            {
                DisplayHeader = false,
                Header = componentType.DefaultHeader,
                UseHeaderTextDefaults = true,
                HeaderTextSettings = new TextSettings(templateConfiguration.HeaderTextSettings, templateConfiguration.HeaderTextSettings),
                UseTextDefaults = true,
                TextSettings = new TextSettings(templateConfiguration.TextSettings, templateConfiguration.TextSettings),

                ShowLabels = true,

                UseDynamicLayout = componentType.UseDynamicLayout,
                UseOverflowLayout = componentType.UseOverflowLayout,

                RequiresTextConfiguration = componentType.RequiresTextConfiguration,
                RequiresLabels = componentType.RequiresLabels,
                RequiresHeader = componentType.RequiresHeader,
                RequiresDynamicLayout = componentType.RequiresDynamicLayout,
                RequiresOverflowLayout = componentType.RequiresOverflowLayout,
            };

            this.CtorHelper(new DelegateValueChooser<ITemplateComponentConfiguration>(initializer), new Dictionary<string, object> { { "TemplateConfiguration", templateConfiguration } });
        }

        /// <summary>
        /// Copy constructor; the result shares the same TemplateConfiguration reference as the
        /// source, but its text settings are separate objects.
        /// </summary>
        public TemplateComponentConfiguration(TemplateComponentConfiguration other)
        {
            // A null header becomes an empty string, and a missing TextSettings falls back to a
            // fixed style: Arial, centred, plain, size 15 for the header and 12 for body text.
            Initializer initializer = new Initializer
            {
                DisplayHeader = other.DisplayHeader,
                Header = other.Header ?? string.Empty,
                UseHeaderTextDefaults = other.UseHeaderTextDefaults,
                HeaderTextSettings = other.HeaderTextSettings != null ? new TextSettings(other.HeaderTextSettings) : new TextSettings(new TextSettings.Initializer{FontFamily="Arial",FontSize=15,HorizontalAlignment=System.Windows.HorizontalAlignment.Center,Bold=false,Italic=false,Underlined=false}),
                UseTextDefaults = other.UseTextDefaults,
                TextSettings = other.TextSettings != null ? new TextSettings(other.TextSettings) : new TextSettings(new TextSettings.Initializer { FontFamily = "Arial", FontSize = 12, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, Bold = false, Italic = false, Underlined = false }),

                ShowLabels = other.ShowLabels,

                UseDynamicLayout = other.UseDynamicLayout,
                UseOverflowLayout = other.UseOverflowLayout,

                RequiresTextConfiguration = other.RequiresTextConfiguration,
                RequiresLabels = other.RequiresLabels,
                RequiresHeader = other.RequiresHeader,
                RequiresDynamicLayout = other.RequiresDynamicLayout,
                RequiresOverflowLayout = other.RequiresOverflowLayout,
            };

            // A new dictionary is built here, so the temporary "TextSettings" entry that
            // CtorHelper adds cannot clash with a key the caller already holds.
            this.CtorHelper(new DelegateValueChooser<ITemplateComponentConfiguration>(initializer), new Dictionary<string, object> { { "TemplateConfiguration", other.TemplateConfiguration } });
        }

        /// <summary>
        /// Deserializing constructor without a dictionary; CtorHelper then has no template
        /// configuration and creates neither text-settings property, so their accessors find a null
        /// property.
        /// </summary>
        public TemplateComponentConfiguration(IObjectSource objectSource)
        {
            this.CtorHelper(TemplateComponentConfiguration.CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")), null);
        }

        /// <summary>
        /// The caller's dictionary may carry "TemplateConfiguration" or "Template". CtorHelper adds
        /// and then removes a "TextSettings" key, so the dictionary must not already contain that
        /// key, because Dictionary.Add throws on a duplicate.
        /// </summary>
        public TemplateComponentConfiguration(IObjectSource objectSource, Dictionary<string, object> initializer)
        {
            this.CtorHelper(TemplateComponentConfiguration.CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")), initializer);
        }

        /// <summary>
        /// Order matters: the template configuration is resolved first because the text-settings
        /// branch reads it, and the change handlers are attached only after every property exists.
        /// </summary>
        private void CtorHelper(IValueChooser<ITemplateComponentConfiguration> initialValueChooser, Dictionary<string, object> initializer)
        {
            // A "TemplateConfiguration" entry wins. A missing key or a null dictionary gives null,
            // which leads to the "Template" lookup below.
            this.templateConfiguration = initializer == null ? null : !initializer.ContainsKey("TemplateConfiguration") ? null : (TemplateConfiguration)initializer["TemplateConfiguration"];
            if (this.templateConfiguration == null)
            {
                // Fallback: take the configuration from a Template entry. If neither key is
                // present, the field stays null.
                Template template = initializer == null ? null : !initializer.ContainsKey("Template") ? null : (Template)initializer["Template"];
                this.templateConfiguration = template?.Configuration;
            }

            // The factory must exist before any CreateProperty call, and each call assigns its out
            // field, so the accessors only work once this method has run.
            propertyFactory = new PropertyFactory<TemplateComponentConfiguration>(OnPropertyChangedEvent);

            // Choose pulls each starting value from the chooser, either from the Initializer or
            // from the serialized data, keyed by the same lambda.
            propertyFactory.CreateProperty(DisplayHeaderPropertyName, out this.displayHeaderProperty, initialValueChooser.Choose(x => x.DisplayHeader));
            propertyFactory.CreateProperty(HeaderPropertyName, out this.headerProperty, initialValueChooser.Choose(x => x.Header));
            propertyFactory.CreateProperty(UseHeaderTextDefaultsPropertyName, out this.useHeaderTextDefaultsProperty, initialValueChooser.Choose(x => x.UseHeaderTextDefaults));

            propertyFactory.CreateProperty(ShowLabelsPropertyName, out this.showLabelsProperty, initialValueChooser.Choose(x => x.ShowLabels));

            propertyFactory.CreateProperty(UseDynamicLayoutPropertyName, out this.useDynamicLayoutProperty, initialValueChooser.Choose(x => x.UseDynamicLayout));
            propertyFactory.CreateProperty(UseOverflowLayoutPropertyName, out this.useOverflowLayoutProperty, initialValueChooser.Choose(x => x.UseOverflowLayout));

            propertyFactory.CreateProperty(UseTextDefaultsPropertyName, out this.useTextDefaultsProperty, initialValueChooser.Choose(x => x.UseTextDefaults));

            propertyFactory.CreateProperty(RequiresTextConfigurationPropertyName, out this.requiresTextConfigurationProperty, initialValueChooser.Choose(x => x.RequiresTextConfiguration));
            propertyFactory.CreateProperty(RequiresLabelsPropertyName, out this.requiresLabelsProperty, initialValueChooser.Choose(x => x.RequiresLabels));
            propertyFactory.CreateProperty(RequiresHeaderPropertyName, out this.requiresHeaderProperty, initialValueChooser.Choose(x => x.RequiresHeader));
            propertyFactory.CreateProperty(RequiresDynamicLayoutPropertyName, out this.requiresDynamicLayoutProperty, initialValueChooser.Choose(x => x.RequiresDynamicLayout));
            propertyFactory.CreateProperty(RequiresOverflowLayoutPropertyName, out this.requiresOverflowLayoutProperty, initialValueChooser.Choose(x => x.RequiresOverflowLayout));

            // Text settings are nested serializable objects and are created only when a dictionary
            // is supplied. ChooseSerializable receives the dictionary, so the "TextSettings" entry
            // reaches the TextSettings being built, carrying the template-level settings for it.
            if (initializer != null)
            {
                // This branch reads templateConfiguration, so when a dictionary is passed one of
                // its two keys must resolve to a configuration, or a NullReferenceException
                // results. Header settings get the template's header settings.
                initializer.Add("TextSettings", this.templateConfiguration.HeaderTextSettings);
                propertyFactory.CreateProperty(HeaderTextSettingsPropertyName, out this.headerTextSettingsProperty, initialValueChooser.ChooseSerializable(x => x.HeaderTextSettings, TypeUtil.GetType(() => HeaderTextSettings), initializer));

                // The same key is overwritten with the body text settings before the second
                // property is created, so each property sees the matching template settings.
                initializer["TextSettings"] = this.templateConfiguration.TextSettings;
                propertyFactory.CreateProperty(TextSettingsPropertyName, out this.textSettingsProperty, initialValueChooser.ChooseSerializable(x => x.TextSettings, TypeUtil.GetType(() => TextSettings), initializer));

                // Removing the key afterwards leaves the caller's dictionary as it was handed in.
                initializer.Remove("TextSettings");
            }

            // Attached after all properties are created, so the initial values set during
            // construction do not call these handlers; only later changes to the flags do.
            this.useHeaderTextDefaultsProperty.PropertyChanged += this.OnUseHeaderTextDefaultsPropertyChanged;
            this.useTextDefaultsProperty.PropertyChanged += this.OnUseTextDefaultsPropertyChanged;
        }

        /// <summary>
        /// Read-only and possibly null when neither dictionary key was supplied.
        /// </summary>
        public TemplateConfiguration TemplateConfiguration => this.templateConfiguration;
        public bool DisplayHeader { get => this.displayHeaderProperty.Value; set => this.displayHeaderProperty.Value = value; }
        public string Header { get => this.headerProperty.Value; set => this.headerProperty.Value = value; }
        public bool UseHeaderTextDefaults { get => this.useHeaderTextDefaultsProperty.Value; set => this.useHeaderTextDefaultsProperty.Value = value; }
        public bool UseTextDefaults { get => this.useTextDefaultsProperty.Value; set => this.useTextDefaultsProperty.Value = value; }
        public TextSettings HeaderTextSettings { get => this.headerTextSettingsProperty.Value; set => this.headerTextSettingsProperty.Value = value; }
        public TextSettings TextSettings { get => this.textSettingsProperty.Value; set => this.textSettingsProperty.Value = value; }

        public bool ShowLabels { get => this.showLabelsProperty.Value; set => this.showLabelsProperty.Value = value; }

        public bool UseDynamicLayout { get => this.useDynamicLayoutProperty.Value; set => this.useDynamicLayoutProperty.Value = value; }
        public bool UseOverflowLayout { get => this.useOverflowLayoutProperty.Value; set => this.useOverflowLayoutProperty.Value = value; }

        public bool RequiresTextConfiguration { get => this.requiresTextConfigurationProperty.Value; set => this.requiresTextConfigurationProperty.Value = value; }
        public bool RequiresLabels { get => this.requiresLabelsProperty.Value; set => this.requiresLabelsProperty.Value = value; }
        public bool RequiresHeader { get => this.requiresHeaderProperty.Value; set => this.requiresHeaderProperty.Value = value; }
        public bool RequiresDynamicLayout { get => this.requiresDynamicLayoutProperty.Value; set => this.requiresDynamicLayoutProperty.Value = value; }
        public bool RequiresOverflowLayout { get => this.requiresOverflowLayoutProperty.Value; set => this.requiresOverflowLayoutProperty.Value = value; }

        /// <summary>
        /// Writes the name first, then the version, then every property the factory holds. The
        /// text-settings properties are included only if they were created.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = TemplateComponentConfiguration.Moniker;

            SerializableUtil.WriteVersion(serializer, TemplateComponentConfiguration.VersionValue);

            // The factory writes each property under the name it was registered with, which is
            // what the deserializing constructors read back through DeserializerValueChooser.
            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Both delegate to the factory, so "changed" covers every registered property and nothing
        /// else on this object.
        /// </summary>
        public bool IsChanged() => this.propertyFactory.IsChanged();
        public void ResetIsChanged() => this.propertyFactory.ResetIsChanged();

        /// <summary>
        /// Fires after the flag's value changes and passes the new flag value to the current
        /// settings object; if HeaderTextSettings or TextSettings was never created, the call hits
        /// a null.
        /// </summary>
        private void OnUseHeaderTextDefaultsPropertyChanged(object sender, PropertyChangedEventArgs e) => this.HeaderTextSettings.UseDefaults(this.useHeaderTextDefaultsProperty.Value);
        private void OnUseTextDefaultsPropertyChanged(object sender, PropertyChangedEventArgs e) => this.TextSettings.UseDefaults(this.useTextDefaultsProperty.Value);

        /// <summary>
        /// Disposes the factory, detaches the two handlers and disposes the owned TextSettings
        /// objects; the null-conditional calls cover text-settings properties that were never
        /// created.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory?.Dispose();

            this.useHeaderTextDefaultsProperty.PropertyChanged -= this.OnUseHeaderTextDefaultsPropertyChanged;
            this.useTextDefaultsProperty.PropertyChanged -= this.OnUseTextDefaultsPropertyChanged;

            // These TextSettings instances belong to this configuration: the first two
            // constructors create them, and the copy constructor duplicates them rather than
            // sharing them.
            this.headerTextSettingsProperty?.Value?.Dispose();
            this.textSettingsProperty?.Value?.Dispose();
        }

        /// <summary>
        /// Wraps the object source so each Choose call in CtorHelper reads the matching serialized
        /// value.
        /// </summary>
        private static DeserializerValueChooser<ITemplateComponentConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            return new DeserializerValueChooser<ITemplateComponentConfiguration>(objectSource);
        }
    }
}
