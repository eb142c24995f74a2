/*
 * Holds a single text string as a configuration that offers no editable items. The constructors
 * pick the starting text in one of three ways: empty, copied from another instance, or read from
 * an object source. CtorHelper turns it into a factory-backed property and replaces null with an
 * empty string. Text reads and writes, serialization, change tracking and disposal all go through
 * that property factory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.ElreBex.Properties;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class TextConfiguration : Configuration, ITextConfiguration, ICustomSerializable
    {
        public const String Moniker = "TextConfiguration";
        private const String VersionValue = "1.0";

        /// <summary>
        /// Computed once from the selector lambda and passed to CreateProperty as the property's
        /// name.
        /// </summary>
        private static readonly String TextPropertyName = GetPropertyName(x => x.Text);

        private PropertyFactory<TextConfiguration> propertyFactory;
        private Property<String> textProperty;

        public TextConfiguration()
        {
            // Starts empty rather than null, matching the fallback in CtorHelper.
            Initializer initializer = new Initializer { Text = "" };

            CtorHelper(new DelegateValueChooser<ITextConfiguration>(initializer));
        }

        public TextConfiguration(TextConfiguration other)
        {
            // Copies only Text; a null other throws here.
            Initializer initializer = new Initializer { Text = other.Text };

            CtorHelper(new DelegateValueChooser<ITextConfiguration>(initializer));
        }

        public TextConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<ITextConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<ITextConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<TextConfiguration>(OnPropertyChangedEvent);

            // textProperty is assigned here; before this line the Text accessor would throw on the
            // null field.
            propertyFactory.CreateProperty(TextPropertyName, out textProperty, initialValueChooser.Choose(x => x.Text));
            // A null from the chooser becomes an empty string, so Text is non-null right after
            // construction.
            if (textProperty.Value == null)
                textProperty.Value = "";

            Header = Resources.TextPropertiesPhrase;

            // An empty list: no item is offered to edit the text.
            ConfigurationItems = new List<IConfigurationItem>();
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public String Header { get; private set; }

        public String Text
        {
            get { return textProperty.Value; }
            set { textProperty.Value = value; }
        }

        #region ISerializable Members

        /// <summary>
        /// Moniker, then version, then the factory's properties, in the same layout as the other
        /// configurations.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChanged Members

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            propertyFactory.Dispose();

            // Skips item disposal if the list was never assigned; with the empty list from
            // CtorHelper the loop does nothing and Clear leaves it empty.
            if (ConfigurationItems != null)
            {
                ConfigurationItems.ForEach(delegate(IConfigurationItem item)
                                           {
                                               item.Dispose();
                                           });
                ConfigurationItems.Clear();
            }
        }

        #endregion

        private static String GetPropertyName(Expression<Func<TextConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<TextConfiguration>(propertyExpression);
        }

        #region Nested type: Initializer

        /// <summary>
        /// Carries the starting Text to DelegateValueChooser for the default and copy constructors.
        /// </summary>
        private class Initializer : ITextConfiguration
        {
            public String Text { get; set; }
        }

        #endregion
    }
}
