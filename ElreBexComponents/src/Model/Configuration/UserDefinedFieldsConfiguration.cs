/*
 * Holds one set of user defined field options and exposes it as a single ordered-options
 * configuration item. The default and copy constructors wrap a fresh or copied options object in
 * an initializer. The object-source constructor first checks the stored version, then builds the
 * property, then calls OnCompletion on the chooser with the finished instance. CtorHelper reads
 * the options with ChooseSerializable rather than Choose. Serialize writes the same version that
 * reading demands, and change tracking and disposal go through the property factory.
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
    public class UserDefinedFieldsConfiguration : Configuration, IComponentConfiguration, IUserDefinedFieldsConfiguration
    {
        public const String Moniker = "UserDefinedFieldsConfiguration";
        /// <summary>
        /// Passed with NewerDataPhrase in the exception thrown when the stored version does not
        /// match.
        /// </summary>
        private const String UserDefinedFieldsOptionsMsg = "User Defined Fields Options";
        /// <summary>
        /// Compared for exact equality on read, so any stored version other than "1.0" is rejected,
        /// whether older or newer.
        /// </summary>
        public const String VersionValue = "1.0";

        private static readonly String UserDefinedFieldsOptionsPropertyName = GetPropertyName(x => x.UserDefinedFieldsOptions);

        private PropertyFactory<UserDefinedFieldsConfiguration> propertyFactory;
        private Property<UserDefinedFieldsOptions> userDefinedFieldsOptionsProperty;

        public UserDefinedFieldsConfiguration()
        {
            // Each new configuration gets its own empty options object.
            Initializer initializer = new Initializer { UserDefinedFieldsOptions = new UserDefinedFieldsOptions() };

            CtorHelper(new DelegateValueChooser<IUserDefinedFieldsConfiguration>(initializer));
        }

        public UserDefinedFieldsConfiguration(UserDefinedFieldsConfiguration other)
        {
            // Builds a new options object from other's, so the two configurations do not hold the
            // same options reference; a null other throws here.
            Initializer initializer = new Initializer { UserDefinedFieldsOptions = new UserDefinedFieldsOptions(other.UserDefinedFieldsOptions) };

            CtorHelper(new DelegateValueChooser<IUserDefinedFieldsConfiguration>(initializer));
        }

        public UserDefinedFieldsConfiguration(IObjectSource objectSource)
        {
            // The version is read and checked before any property exists; a mismatch throws and
            // CtorHelper never runs.
            DeserializerValueChooser<UserDefinedFieldsConfiguration> valueChooser = CreateValueChooser(objectSource);

            CtorHelper(valueChooser);
            // Called only after CtorHelper, so the chooser receives an instance whose property,
            // header and item list are already set.
            valueChooser.OnCompletion(this);
        }

        private void CtorHelper(IValueChooser<IUserDefinedFieldsConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<UserDefinedFieldsConfiguration>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(UserDefinedFieldsOptionsPropertyName,
                                           out userDefinedFieldsOptionsProperty,
                                           initialValueChooser.ChooseSerializable(x => x.UserDefinedFieldsOptions));
            // Null falls back to an empty options object, so the item built below never receives
            // null.
            if (userDefinedFieldsOptionsProperty.Value == null)
                userDefinedFieldsOptionsProperty.Value = new UserDefinedFieldsOptions();

            Header = Resources.UserDefinedFieldsPropertiesPhrase;

            // The item receives the current options object itself through the property getter,
            // which works only because the property was created and null-filled just above.
            ConfigurationItems = new List<IConfigurationItem>
            {
                new OrderedOptionsConfigurationItem<UserDefinedFieldsConfiguration, UserDefinedFieldsOptions>(this,
                                                                                                              UserDefinedFieldsOptions,
                                                                                                              Resources.UserDefinedFieldsOptionsPhrase,
                                                                                                              Resources.UserDefinedFieldsOptionsToolTip)
            };
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public String Header { get; private set; }

        public UserDefinedFieldsOptions UserDefinedFieldsOptions
        {
            get { return userDefinedFieldsOptionsProperty.Value; }
            set { userDefinedFieldsOptionsProperty.Value = value; }
        }

        #region ISerializable Members

        /// <summary>
        /// Writes VersionValue, the exact value CreateValueChooser requires when reading back.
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

        /// <summary>
        /// Disposes the factory, then the single item, then empties the list.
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

        private static String GetPropertyName(Expression<Func<UserDefinedFieldsConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<UserDefinedFieldsConfiguration>(propertyExpression);
        }

        /// <summary>
        /// Example: a source whose version reads "1.0" yields a chooser; one reading "2.0" or "0.9"
        /// makes this throw a FrameworkException instead.
        /// </summary>
        private static DeserializerValueChooser<UserDefinedFieldsConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
                return new DeserializerValueChooser<UserDefinedFieldsConfiguration>(objectSource);

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, UserDefinedFieldsOptionsMsg);
        }

        #region Nested type: Initializer

        /// <summary>
        /// Carries the starting options for the default and copy constructors.
        /// </summary>
        private class Initializer : IUserDefinedFieldsConfiguration
        {
            public UserDefinedFieldsOptions UserDefinedFieldsOptions { get; set; }
        }

        #endregion

    }
}
