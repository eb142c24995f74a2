/*
 * Holds a configurable property's moniker, position and configured flag as factory-backed
 * properties that raise change notification, plus a label, tool tip and value provider kept in
 * plain auto-properties. Every constructor ends in the chooser constructor, which reads each
 * initial value through an IValueChooser: from nothing, from another instance, or from an object
 * source. Serialize lets the factory write the values and then stamps the record name and version.
 * Equality and hashing depend on the moniker alone, and Clone rebuilds a list from the public
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    /// Stores a configurable property's moniker, position and configured flag. Label, ToolTip and
    /// ValueProvider are not serialized.
    /// </summary>
    public class ConfigurationProperty : NotifyPropertyChanged, IConfigurationProperty, ISerializable
    {
        private const string VersionValue = "1.0";
        public const string Moniker = "ConfigurationProperty";

        /// <summary>
        /// Static fields initialize in textual order before any instance constructor runs, so these
        /// names exist by the time CreateProperty uses them.
        /// </summary>
        public static readonly string PropertyMonikerPropertyName =
            GetPropertyName(x => x.PropertyMoniker);

        public static readonly string PositionPropertyName = GetPropertyName(x => x.Position);
        public static readonly string IsConfiguredPropertyName = GetPropertyName(x => x.IsConfigured);

        private PropertyFactory<ConfigurationProperty> propertyFactory;
        /// <summary>
        /// These readonly fields can be filled through an out argument only inside a constructor,
        /// so CreateProperty has to be called from the constructor body and not from a helper
        /// method.
        /// </summary>
        private readonly Property<string> propertyMonikerProperty;
        private readonly Property<int> positionProperty;
        private readonly Property<bool> isConfiguredProperty;

        #region Construction

        /// <summary>
        ///   Initializes a new instance of the <see cref = "ConfigurationProperty" /> class.
        /// </summary>
        public ConfigurationProperty() : this(new DelegateValueChooser<IConfigurationProperty>(null))
        {
        }

        /// <summary>
        /// The argument passes through ArgumentUtil.VerifyMandatoryArgument, and the result becomes
        /// the source the chooser reads each initial value from.
        /// </summary>
        public ConfigurationProperty(IConfigurationProperty other) : this(new DelegateValueChooser<IConfigurationProperty>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))))
        {
        }

        /// <summary>
        /// The deserializer chooser reads each value under the same property names that the factory
        /// writes in Serialize.
        /// </summary>
        public ConfigurationProperty(IObjectSource objectSource) : this(new DeserializerValueChooser<IConfigurationProperty>(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))))
        {
        }

        /// <summary>
        /// Each property gets OnPropertyChangedEvent, so its setter raises change notification.
        /// </summary>
        public ConfigurationProperty(IValueChooser<IConfigurationProperty> initialValueChooser)
        {
            // The factory must exist before any property is created, because it owns them and
            // later serializes and disposes them.
            propertyFactory = new PropertyFactory<ConfigurationProperty>();

            propertyFactory.CreateProperty(
              PropertyMonikerPropertyName,
              out propertyMonikerProperty,
              initialValueChooser.Choose(x => x.PropertyMoniker),
              OnPropertyChangedEvent);

            propertyFactory.CreateProperty(
              PositionPropertyName,
              out positionProperty,
              initialValueChooser.Choose(x => x.Position),
              OnPropertyChangedEvent);

            propertyFactory.CreateProperty(
              IsConfiguredPropertyName,
              out isConfiguredProperty,
              initialValueChooser.Choose(x => x.IsConfigured),
              OnPropertyChangedEvent);
        }

        private class InitializerHelper : IConfigurationProperty
        {
            public string PropertyMoniker { get; set; }
            public int Position { get; set; }
            public bool IsConfigured { get; set; }
        }
        #endregion

        #region Properties

        public string PropertyMoniker
        {
            get { return propertyMonikerProperty.Value; }
            set { propertyMonikerProperty.Value = value; }
        }

        public int Position
        {
            get { return positionProperty.Value; }
            set { positionProperty.Value = value; }
        }

        public bool IsConfigured
        {
            get { return isConfiguredProperty.Value; }
            set { isConfiguredProperty.Value = value; }
        }

        #endregion

        #region Implementation of IConfigurationItem

        /// <summary>
        /// Label and ToolTip are plain auto-properties outside the factory, so setting them raises
        /// no change notification and Serialize does not write them.
        /// </summary>
        public string Label { get; set; }

        public object Value
        {
            // Throws if ValueProvider has not been assigned.
            get { return ValueProvider.ProvideValue(); }
        }

        public string ToolTip { get; set; }
        /// <summary>
        /// Assign this before reading Value.
        /// </summary>
        public IPropertyValueProvider ValueProvider { get; set; }

        #endregion

        /// <summary>
        ///   Serializes this instance to the specified serializer.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and raises no error.
            if (serializer == null)
            {
                return;
            }

            // serialize the properties
            propertyFactory.Serialize(serializer);

            // The record name and version are set after the factory has written the property
            // values.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Equality uses only PropertyMoniker, compared ordinally. Position and IsConfigured are
        /// ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var value = obj as ConfigurationProperty;

            // CompareOrdinal is case-sensitive, so "Speed" and "speed" are different properties,
            // while two instances with null monikers compare as equal, which matches the hash of 0
            // for both.
            return (value != null) && (string.CompareOrdinal(PropertyMoniker, value.PropertyMoniker) == 0);
        }

        public override int GetHashCode()
        {
            // Uses only PropertyMoniker, matching Equals. A null PropertyMoniker hashes to 0.
            return PropertyMoniker == null ? 0 : PropertyMoniker.GetHashCode();
        }

        /// <summary>
        /// Fixes the lambda's input type to ConfigurationProperty, so the static initializers above
        /// can pass short expressions.
        /// </summary>
        private static string GetPropertyName(Expression<System.Func<ConfigurationProperty, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region IDisposable

        public void Dispose()
        {
            // The factory is assigned in every constructor path, so it is not null here.
            propertyFactory.Dispose();
        }

        #endregion

        /// <summary>
        /// Produces new instances from the public values. ValueProvider is not copied, so Value on
        /// a clone throws until it is set.
        /// </summary>
        public static List<ConfigurationProperty> Clone(List<ConfigurationProperty> properties)
        {
            // Each clone is built by the parameterless constructor, and the object-initializer
            // setters then overwrite its values. The clone has the same moniker, so it Equals its
            // source. A null list throws from Select.
            return properties.Select(configurationProperty => new ConfigurationProperty
                {
                    IsConfigured = configurationProperty.IsConfigured,
                    Label = configurationProperty.Label,
                    Position = configurationProperty.Position,
                    PropertyMoniker = configurationProperty.PropertyMoniker,
                    ToolTip = configurationProperty.ToolTip
                }).ToList();
        }
    }
}
