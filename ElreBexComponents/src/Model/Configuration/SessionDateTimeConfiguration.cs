/*
 * Holds one date-time format setting for a session and exposes it as one editable configuration
 * item. Each of the three constructors builds a value chooser: from a default, from another
 * instance, or from an object source. Each then hands that chooser to CtorHelper, which creates
 * the backing property, puts in the enumeration default for a null value, and builds the header
 * and item list. Reads and writes of DateTimeOptions go through that factory-created property, and
 * so do serialization, change tracking and disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.ElreBex.Properties;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class SessionDateTimeConfiguration : NotifyPropertyChanged, IComponentConfiguration, ISessionDateTimeConfiguration
    {
        /// <summary>
        /// Written as the serializer name in Serialize, before the version.
        /// </summary>
        public const string Moniker = "SessionDateTimeConfiguration";
        /// <summary>
        /// Written on every Serialize call; the object-source constructor here does not compare it
        /// on read.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Resolved once from the selector lambda, so the name passed to CreateProperty follows the
        /// DateTimeOptions property instead of a literal string.
        /// </summary>
        public static readonly string DateTimeOptionsPropertyName = GetPropertyName(x => x.DateTimeOptions);

        private PropertyFactory<SessionDateTimeConfiguration> propertyFactory;
        private Property<DateTimeFormat> dateTimeOptionsProperty;

        public SessionDateTimeConfiguration()
        {
            // The initializer only carries the starting value; the chooser reads DateTimeOptions
            // from it inside CtorHelper.
            Initializer initializer = new Initializer { DateTimeOptions = Enumeration<DateTimeFormat>.DefaultValue };

            CtorHelper(new DelegateValueChooser<ISessionDateTimeConfiguration>(initializer));
        }

        public SessionDateTimeConfiguration(SessionDateTimeConfiguration other)
        {
            // Copies only the current format; a null other throws here, before any state is
            // created.
            Initializer initializer = new Initializer { DateTimeOptions = other.DateTimeOptions };

            CtorHelper(new DelegateValueChooser<ISessionDateTimeConfiguration>(initializer));
        }

        public SessionDateTimeConfiguration(IObjectSource objectSource)
        {
            // Starting values come from the object source instead of an initializer, and no
            // version check is made first.
            CtorHelper(new DeserializerValueChooser<ISessionDateTimeConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<ISessionDateTimeConfiguration> initialValueChooser)
        {
            // The factory and property must exist before any DateTimeOptions access, because the
            // accessor reads through dateTimeOptionsProperty, which is null until CreateProperty
            // assigns it.
            propertyFactory = new PropertyFactory<SessionDateTimeConfiguration>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(DateTimeOptionsPropertyName,
                                           out dateTimeOptionsProperty,
                                           initialValueChooser.Choose(x => x.DateTimeOptions));
            // Whatever the chooser yields, a null is replaced by the enumeration default, so
            // DateTimeOptions is non-null once construction ends.
            if (dateTimeOptionsProperty.Value == null)
                dateTimeOptionsProperty.Value = Enumeration<DateTimeFormat>.DefaultValue;

            Header = Resources.SessionDateTimePropertiesPhrase;

            // Built from DateTimeFormat.DateTimeFormatTuples and handed to the item below as its
            // format-to-string mapping.
            Mapper<DateTimeFormat, String> dateTimeFormatMapper = new Mapper<DateTimeFormat, String>(DateTimeFormat.DateTimeFormatTuples);

            // The item gets this instance and a selector for DateTimeOptions, not a copied value.
            ConfigurationItems = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<SessionDateTimeConfiguration, DateTimeFormat>(this,
                                                                                               x => x.DateTimeOptions,
                                                                                               Resources.DateTimeFormatPhrase,
                                                                                               Resources.DateTimeFormatToolTip,
                                                                                               dateTimeFormatMapper)
            };

        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public String Header { get; private set; }
        
        public DateTimeFormat DateTimeOptions
        {
            get { return dateTimeOptionsProperty.Value; }
            set { dateTimeOptionsProperty.Value = value; }
        }

        #region ISerializable Members

        /// <summary>
        /// Writes the moniker, then the version, then the factory's properties; readers of this
        /// data depend on that order.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChanged Members

        /// <summary>
        /// Change state lives in the factory; ResetIsChanged clears it through the same factory.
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

        #region IDisposable Members

        /// <summary>
        /// Disposes the factory, then each item, then empties the list, so a second call finds no
        /// items to dispose again.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();

            ConfigurationItems.ForEach(delegate(IConfigurationItem item)
                                       {
                                           item.Dispose();
                                       });
            ConfigurationItems.Clear();
        }

        #endregion

        /// <summary>
        /// Turns a selector lambda into a property name through TypeUtil; used only for the static
        /// name field.
        /// </summary>
        private static String GetPropertyName(Expression<Func<SessionDateTimeConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<SessionDateTimeConfiguration>(propertyExpression);
        }

        #region Nested type: Initializer

        /// <summary>
        /// Implements the configuration interface so the default and copy constructors can give
        /// plain values to DelegateValueChooser.
        /// </summary>
        private class Initializer : ISessionDateTimeConfiguration
        {
            public DateTimeFormat DateTimeOptions { get; set; }
        }

        #endregion
    }
}
