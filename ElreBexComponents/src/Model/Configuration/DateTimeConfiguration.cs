/*
 * Holds the date/time display format for a component as one framework property whose changes raise
 * property-changed notifications and whose value is serialized and change-tracked. The three
 * constructors pass a value chooser to CtorHelper: an Initializer with the default format, one
 * copied from another instance, or a deserializer over an object source. CtorHelper creates the
 * property and falls back to the default format when none was supplied. It then builds the single
 * configuration item that edits the format through a mapper over
 * DateTimeFormat.DateTimeFormatTuples.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.ElreBex.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class DateTimeConfiguration : NotifyPropertyChanged, IComponentConfiguration, IDateTimeConfiguration, ICustomSerializable, IChanged
    {
        #region Constants and Fields

        public const string Moniker = "DateTimeConfiguration";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Set in the static constructor; it is the name under which the factory registers the
        /// property.
        /// </summary>
        public static readonly string DateTimeOptionsPropertyName;

        private PropertyFactory<DateTimeConfiguration> propertyFactory;
        private Property<DateTimeFormat> dateTimeOptionsProperty;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Runs before any instance exists, so CtorHelper can rely on the property name being set.
        /// </summary>
        static DateTimeConfiguration()
        {
            DateTimeOptionsPropertyName = GetPropertyName(x => x.DateTimeOptions);
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Starts from Enumeration&lt;DateTimeFormat&gt;.DefaultValue, which DateTimeFormat's
        /// static constructor sets to Date.
        /// </summary>
        public DateTimeConfiguration()
        {
            var initializer = new Initializer
                              {
                                  DateTimeOptions = Enumeration<DateTimeFormat>.DefaultValue
                              };
            CtorHelper(new DelegateValueChooser<IDateTimeConfiguration>(initializer));
        }

        /// <summary>
        /// DateTimeFormat has a private constructor and only three static instances, so the copy
        /// refers to the same shared instance.
        /// </summary>
        public DateTimeConfiguration(DateTimeConfiguration other)
        {
            var initializer = new Initializer
                              {
                                  DateTimeOptions = other.DateTimeOptions
                              };
            CtorHelper(new DelegateValueChooser<IDateTimeConfiguration>(initializer));
        }

        /// <summary>
        /// Reads the format from a serialized source; a null result is replaced with the default in
        /// CtorHelper.
        /// </summary>
        public DateTimeConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IDateTimeConfiguration>(objectSource));
        }

        /// <summary>
        /// The factory is created first, with OnPropertyChangedEvent, so value changes raise
        /// property-changed events. The configuration item is built last, once the value is
        /// guaranteed non-null.
        /// </summary>
        private void CtorHelper(IValueChooser<IDateTimeConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<DateTimeConfiguration>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(DateTimeOptionsPropertyName, out dateTimeOptionsProperty,
                                           initialValueChooser.
                                               Choose(x => x.DateTimeOptions));

            if (dateTimeOptionsProperty.Value == null)
            {
                dateTimeOptionsProperty.Value = Enumeration<DateTimeFormat>.DefaultValue;
            }

            Header = Resources.DateTimePropertiesPhrase;

            // Maps each format to its moniker string ("Date", "Time" or "DateTime") for the
            // enumeration editor.
            var dateTimeFormatMapper = new Mapper<DateTimeFormat, string>(DateTimeFormat.DateTimeFormatTuples);

            ConfigurationItems = new List<IConfigurationItem>
                                 {
                                     new EnumerationConfigurationItem<DateTimeConfiguration, DateTimeFormat>(
                                         this, x => x.DateTimeOptions,
                                         Resources.DateTimeFormatPhrase,
                                         Resources.DateTimeFormatToolTip, dateTimeFormatMapper)
                                 };
        }

        #endregion

        #region IComponentConfiguration Members

        public List<IConfigurationItem> ConfigurationItems
        {
            get;
            private set;
        }

        public string Header
        {
            get;
            private set;
        }

        #endregion

        #region IDateTimeConfiguration Members

        public DateTimeFormat DateTimeOptions
        {
            get { return dateTimeOptionsProperty.Value; }
            set { dateTimeOptionsProperty.Value = value; }
        }

        #endregion

        #region ICustomSerializable Members

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChanged Members

        /// <summary>
        /// Delegates to the factory, which holds the single property.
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

        #region IComponentConfiguration Members

        /// <summary>
        /// Disposes the factory first, then each configuration item, then empties the list.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();

            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        #endregion

        private static string GetPropertyName(Expression<Func<DateTimeConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region Nested type: Initializer

        /// <summary>
        /// Value holder read by DelegateValueChooser in the default and copy constructors.
        /// </summary>
        private class Initializer : IDateTimeConfiguration
        {
            public DateTimeFormat DateTimeOptions
            {
                get;
                set;
            }
        }

        #endregion
    }
}
