/*
 * Holds font family, size, horizontal alignment, bold, italic and underline as change-tracked
 * properties that can fall back to defaults. Every constructor funnels into CtorHelper, which
 * takes starting values either from an Initializer object or from a serialized object source, and
 * can hand each property another TextSettings to draw values from. The public value properties
 * read and write the matching DefaultedProperty, while Serialize, IsChanged, ResetIsChanged and
 * UseDefaults walk all six properties together. GetValue lets one TextSettings act as the value
 * provider for another.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    /// Shape shared by Initializer and the value choosers; TextSettings itself does not implement
    /// it, but reads its starting values through it.
    /// </summary>
    public interface ITextSettings : IDisposable
    {
        string FontFamily { get; set; }
        double FontSize { get; set; }
        System.Windows.HorizontalAlignment HorizontalAlignment { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        bool Underlined { get; set; }
    }

    public class TextSettings : NotifyPropertyChanged, ICustomSerializable, IValueProvider
    {
        /// <summary>
        /// Serialized object name, and also the dictionary key CtorHelper checks for a TextSettings
        /// to use as provider.
        /// </summary>
        public const string Moniker = "TextSettings";
        public const string VersionValue = "1.0";
        /// <summary>
        /// Names are taken from property expressions rather than typed as literals, so they match
        /// the declared property names; they serve as serialization names, chooser keys and
        /// GetValue keys.
        /// </summary>
        public static readonly string FontFamilyPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.FontFamily);
        public static readonly string FontSizePropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.FontSize);
        public static readonly string HorizontalAlignmentPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.HorizontalAlignment);
        public static readonly string BoldPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.Bold);
        public static readonly string ItalicPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.Italic);
        public static readonly string UnderlinedPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.Underlined);
        /// <summary>
        /// Created in CtorHelper before any property; it takes part in IsChanged and ResetIsChanged
        /// and is the only thing Dispose releases.
        /// </summary>
        private SuiteCorePropertyFactory<TextSettings> propertyFactory;
        private DefaultedProperty<string> fontFamilyProperty;
        private DefaultedProperty<double> fontSizeProperty;
        private DefaultedProperty<System.Windows.HorizontalAlignment> horizontalAlignmentProperty;
        private DefaultedProperty<bool> boldProperty;
        private DefaultedProperty<bool> italicProperty;
        private DefaultedProperty<bool> underlinedProperty;
        /// <summary>
        /// Key under which the value-provider constructor stores its provider in the dictionary
        /// CtorHelper reads.
        /// </summary>
        private const string ValueProvider = "ValueProvider";

        /// <summary>
        /// Starting values come straight from the Initializer; no provider is attached to the
        /// properties.
        /// </summary>
        public TextSettings(Initializer initializer)
        {
            CtorHelper(new DelegateValueChooser<ITextSettings>(initializer), null);
        }

        public TextSettings(TextSettings other)
        {
            var initializer = new Initializer
            {
                FontFamily = other.FontFamily,
                FontSize = other.FontSize,
                HorizontalAlignment = other.HorizontalAlignment,
                Bold = other.Bold,
                Italic = other.Italic,
                Underlined = other.Underlined
            };
            CtorHelper(new DelegateValueChooser<ITextSettings>(initializer), null);

            // After CtorHelper builds fresh properties from other's current values, each is
            // replaced through the private setters by other's own property object; IsChanged,
            // ResetIsChanged, UseDefaults and Serialize on this instance then act on those
            // objects.
            FontFamilyProperty = other.FontFamilyProperty;
            FontSizeProperty = other.FontSizeProperty;
            HorizontalAlignmentProperty = other.HorizontalAlignmentProperty;
            BoldProperty = other.BoldProperty;
            ItalicProperty = other.ItalicProperty;
            UnderlinedProperty = other.UnderlinedProperty;
        }

        public TextSettings(TextSettings other, IValueProvider valueProvider)
        {
            var initializer = new Initializer
            {
                FontFamily = other.FontFamily,
                FontSize = other.FontSize,
                HorizontalAlignment = other.HorizontalAlignment,
                Bold = other.Bold,
                Italic = other.Italic,
                Underlined = other.Underlined
            };
            // CtorHelper casts the stored provider to TextSettings, so anything other than a
            // TextSettings or null throws InvalidCastException. Unlike the copy constructor, this
            // instance keeps its own property objects.
            CtorHelper(new DelegateValueChooser<ITextSettings>(initializer), 
                new System.Collections.Generic.Dictionary<string, object> {{ValueProvider, valueProvider }});
        }

        public TextSettings(IObjectSource objectSource)
        {
            // Starting values are read from the object source through a DeserializerValueChooser
            // after ArgumentUtil checks the source.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")), null);
        }

        public TextSettings(IObjectSource objectSource, System.Collections.Generic.Dictionary<string, object> initializer)
        {
            // The dictionary may carry a TextSettings under Moniker or ValueProvider; either one
            // becomes the provider for every property.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")), initializer);
        }

        private void CtorHelper(IValueChooser<ITextSettings> initialValueChooser, System.Collections.Generic.Dictionary<string, object> initializer)
        {
            // Both lookups are null when no dictionary is passed or the key is absent; a value
            // present under either key must be a TextSettings or null, or the cast throws.
            TextSettings text = initializer == null
                ? null
                : initializer.ContainsKey(Moniker)
                    ? (TextSettings)initializer[Moniker]
                    : null;

            TextSettings valueProvider = initializer == null
                ? null
                : initializer.ContainsKey(ValueProvider)
                    ? (TextSettings)initializer[ValueProvider]
                    : null;

            // The factory is built first because every CreateProperty call below goes through it;
            // it is constructed with OnPropertyChangedEvent.
            propertyFactory = new SuiteCorePropertyFactory<TextSettings>(OnPropertyChangedEvent);
            // For each property the provider is valueProvider ?? text, so a ValueProvider entry
            // wins over a Moniker entry; the use-default flag is chosen with the selector x =>
            // true under the name DefaultPropertyHelper derives, and the value by its own selector
            // under the property name. For example, new TextSettings(other, p) builds a dictionary
            // holding only ValueProvider, so text is null and p goes to all six properties.
            propertyFactory.CreateProperty(FontFamilyPropertyName, out fontFamilyProperty, valueProvider ?? text,
                FontFamilyPropertyName,
                initialValueChooser.Choose(x => true)
                    (DefaultPropertyHelper.GetUseDefaultValuePropertyName(FontFamilyPropertyName)),
                initialValueChooser.Choose(x => x.FontFamily)
                    (FontFamilyPropertyName));

            propertyFactory.CreateProperty(FontSizePropertyName, out fontSizeProperty, valueProvider ?? text,
                FontSizePropertyName,
                initialValueChooser.Choose(x => true)
                    (DefaultPropertyHelper.GetUseDefaultValuePropertyName(FontSizePropertyName)),
                initialValueChooser.Choose(x => x.FontSize)
                    (FontSizePropertyName));

            propertyFactory.CreateProperty(HorizontalAlignmentPropertyName, out horizontalAlignmentProperty, valueProvider ?? text,
                HorizontalAlignmentPropertyName,
                initialValueChooser.Choose(x => true)
                    (DefaultPropertyHelper.GetUseDefaultValuePropertyName(HorizontalAlignmentPropertyName)),
                initialValueChooser.Choose(x => x.HorizontalAlignment)
                    (HorizontalAlignmentPropertyName));

            propertyFactory.CreateProperty(BoldPropertyName, out boldProperty, valueProvider ?? text,
                BoldPropertyName,
                initialValueChooser.Choose(x => true)
                    (DefaultPropertyHelper.GetUseDefaultValuePropertyName(BoldPropertyName)),
                initialValueChooser.Choose(x => x.Bold)
                    (BoldPropertyName));

            propertyFactory.CreateProperty(ItalicPropertyName, out italicProperty, valueProvider ?? text,
                ItalicPropertyName,
                initialValueChooser.Choose(x => true)
                    (DefaultPropertyHelper.GetUseDefaultValuePropertyName(ItalicPropertyName)),
                initialValueChooser.Choose(x => x.Italic)
                    (ItalicPropertyName));

            propertyFactory.CreateProperty(UnderlinedPropertyName, out underlinedProperty, valueProvider ?? text,
                UnderlinedPropertyName,
                initialValueChooser.Choose(x => true)
                    (DefaultPropertyHelper.GetUseDefaultValuePropertyName(UnderlinedPropertyName)),
                initialValueChooser.Choose(x => x.Underlined)
                    (UnderlinedPropertyName));
        }

        /// <summary>
        /// Exposes the underlying defaulted property; its private setter is used only by the copy
        /// constructor. The same pattern holds for the other five pairs below.
        /// </summary>
        public DefaultedProperty<string> FontFamilyProperty
        {
            get { return fontFamilyProperty; }
            private set { fontFamilyProperty = value; }
        }

        /// <summary>
        /// Reads and writes go through the defaulted property, so the returned value depends on its
        /// default handling rather than a plain field.
        /// </summary>
        public string FontFamily
        {
            get { return fontFamilyProperty.Value; }
            set { fontFamilyProperty.Value = value; }
        }

        public DefaultedProperty<double> FontSizeProperty
        {
            get { return fontSizeProperty; }
            private set { fontSizeProperty = value; }
        }

        public double FontSize
        {
            get { return fontSizeProperty.Value; }
            set { fontSizeProperty.Value = value; }
        }

        public DefaultedProperty<System.Windows.HorizontalAlignment> HorizontalAlignmentProperty
        {
            get { return horizontalAlignmentProperty; }
            private set { horizontalAlignmentProperty = value; }
        }

        public System.Windows.HorizontalAlignment HorizontalAlignment
        {
            get { return horizontalAlignmentProperty.Value; }
            set { horizontalAlignmentProperty.Value = value; }
        }

        public DefaultedProperty<bool> BoldProperty
        {
            get { return boldProperty; }
            private set { boldProperty = value; }
        }

        public bool Bold
        {
            get { return boldProperty.Value; }
            set { boldProperty.Value = value; }
        }

        public DefaultedProperty<bool> ItalicProperty
        {
            get { return italicProperty; }
             private set { italicProperty = value; }
       }

        public bool Italic
        {
            get { return italicProperty.Value; }
            set { italicProperty.Value = value; }
        }

        public DefaultedProperty<bool> UnderlinedProperty
        {
            get { return underlinedProperty; }
            private set { underlinedProperty = value; }
        }

        public bool Underlined
        {
            get { return underlinedProperty.Value; }
            set { underlinedProperty.Value = value; }
        }

        /// <summary>
        /// Name and version are written first, then the six properties in the same order CtorHelper
        /// creates them.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            fontFamilyProperty.Serialize(serializer);
            fontSizeProperty.Serialize(serializer);
            horizontalAlignmentProperty.Serialize(serializer);
            boldProperty.Serialize(serializer);
            italicProperty.Serialize(serializer);
            underlinedProperty.Serialize(serializer);       
        }

        public bool IsChanged()
        {
            // Short-circuits: the first true from the factory or a property, in the order listed,
            // ends the check.
            return propertyFactory.IsChanged()
                   || FontFamilyProperty.IsChanged()
                   || FontSizeProperty.IsChanged()
                   || HorizontalAlignmentProperty.IsChanged()
                   || BoldProperty.IsChanged()
                   || ItalicProperty.IsChanged()
                    || UnderlinedProperty.IsChanged(); 
        }

        public void ResetIsChanged()
        {
            // Clears the factory and each property, matching the set that IsChanged checks.
            propertyFactory.ResetIsChanged();
            FontFamilyProperty.ResetIsChanged();
            FontSizeProperty.ResetIsChanged();
            HorizontalAlignmentProperty.ResetIsChanged();
            BoldProperty.ResetIsChanged();
            ItalicProperty.ResetIsChanged();
            UnderlinedProperty.ResetIsChanged();
        }

        public void UseDefaults(bool useDefaults)
        {
            // One switch sets UseDefault on all six properties; there is no per-property variant
            // here.
            FontFamilyProperty.UseDefault = useDefaults;
            FontSizeProperty.UseDefault = useDefaults;
            HorizontalAlignmentProperty.UseDefault = useDefaults;
            BoldProperty.UseDefault = useDefaults;
            ItalicProperty.UseDefault = useDefaults;
            UnderlinedProperty.UseDefault = useDefaults;
        }

        private static DeserializerValueChooser<ITextSettings> CreateValueChooser(IObjectSource objectSource)
        {
            return new DeserializerValueChooser<ITextSettings>(objectSource);
        }

        /// <summary>
        /// Implements IValueProvider by matching the name against the static property names. The
        /// cast goes through object, so TType must match the property type exactly:
        /// GetValue&lt;double&gt;(FontSizePropertyName) returns the size, while GetValue&lt;int&gt;
        /// on the same name throws InvalidCastException on unboxing. An unknown name returns
        /// default(TType), such as null for string or false for bool.
        /// </summary>
        public TType GetValue<TType>(string name)
        {
            if (name == FontFamilyPropertyName)
            {
                return (TType)(object)FontFamily;
            }
            if (name == FontSizePropertyName)
            {
                return (TType)(object)FontSize;
            }
            if (name == HorizontalAlignmentPropertyName)
            {
                return (TType)(object)HorizontalAlignment;
            }
            if (name == BoldPropertyName)
            {
                return (TType)(object)Bold;
            }
            if (name == ItalicPropertyName)
            {
                return (TType)(object)Italic;
            }
            if (name == UnderlinedPropertyName)
            {
                return (TType)(object)Underlined;
            }
            return default(TType);
        }

        public void Dispose()
        {
            // Only the factory is disposed; the properties are not disposed here.
            propertyFactory.Dispose();
        }

        /// <summary>
        /// Plain value holder passed to the Initializer constructor and built by the copy
        /// constructors; unset members keep type defaults, such as a null FontFamily and a FontSize
        /// of 0.
        /// </summary>
        public class Initializer : ITextSettings
        {
            [SuppressMessage("ReSharper", "ExpressionIsAlwaysNull")]
            public string FontFamily { get; set; }

            public double FontSize { get; set; }

            public System.Windows.HorizontalAlignment HorizontalAlignment { get; set; }

            public bool Bold { get; set; }

            public bool Italic { get; set; }

            public bool Underlined { get; set; }

            /// <summary>
            /// Nothing to release; present because ITextSettings is IDisposable.
            /// </summary>
            public void Dispose()
            {

            }
        }
    }
}
