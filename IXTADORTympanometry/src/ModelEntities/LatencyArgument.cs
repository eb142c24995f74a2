/*
 * A key/value pair of strings stored as two framework properties in a PropertyFactory. Every
 * constructor funnels into CtorHelper with a different value source: none, explicit strings, or a
 * deserialization source. Equality, hashing, ToString and serialization all delegate to the
 * factory, so two instances compare through its stored property values.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class LatencyArgument : ILatencyArgument, ISerializable
    {
        #region Fields

        private Property<string> keyProperty;
        private Property<string> valueProperty;
        private PropertyFactory<LatencyArgument> propertyFactory;

        #region Constants
        /// <summary>
        /// This text is written as the serializer name after the properties.
        /// </summary>
        public const string Moniker = @"LatencyArgument";
        /// <summary>
        /// This version string is written last in Serialize.
        /// </summary>
        private const string VersionValue = @"1.0";
        #endregion

        #endregion

        #region Ctors/Dtors

        #region Default ctor

        public LatencyArgument()
        {
            // No source object is given, so the initial values depend on how DelegateValueChooser
            // handles a null source.
            CtorHelper(new DelegateValueChooser<ILatencyArgument>(null));
        }
        #endregion

        #region Test Ctor
        public LatencyArgument(string key, string value)
        {
            // The strings are wrapped in Initializer so they go through the same chooser path as
            // the other constructors.
            Initializer initializer = new Initializer()
            {
                Key = key,
                Value = value
            };
            CtorHelper(new DelegateValueChooser<ILatencyArgument>(initializer));
        }
        #endregion

        #region ISerializable ctor

        public LatencyArgument(IObjectSource objectSource)
        {
            // The deserialization source goes through VerifyMandatoryArgument before any property
            // is created.
            CtorHelper(new DeserializerValueChooser<ILatencyArgument>(ArgumentUtil.VerifyMandatoryArgument(objectSource, @"objectSource")));
        }
        #endregion
        #endregion

        #region Private methods

        private void CtorHelper(IValueChooser<ILatencyArgument> valueChooser)
        {
            propertyFactory = new PropertyFactory<LatencyArgument>();
            // Key is registered before Value, using the names from the static fields, which are
            // initialized before any constructor runs.
            propertyFactory.CreateProperty<string>(KeyPropertyName, out keyProperty, valueChooser.Choose(x => x.Key));
            propertyFactory.CreateProperty<string>(ValuePropertyName, out valueProperty, valueChooser.Choose(x => x.Value));
        }
        #endregion

        #region ILatencyArgument

        public string Key
        {
            get { return keyProperty.Value; }
            set { keyProperty.Value = value; }
        }

        public string Value
        {
            get { return valueProperty.Value; }
            set { valueProperty.Value = value; }
        }
        #endregion

        #region Implementation of ISerializable

        /// <summary>
        /// Serializes this instance using the supplied <paramref name="serializer"/>.
        /// </summary>
        /// <remarks>
        /// This method will be called when serializing instances of the <see cref="LatencyArgument"/> type.
        /// </remarks>
        /// <param name="serializer">Serializer to use when serializing this instance. May be <c>null</c> in which case
        /// this method will simply return.</param>
        /// <seealso cref="ISerializable"/>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }
            // The properties are serialized before the moniker and version are set on the
            // serializer.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }
        #endregion

        #region Overrides of Object

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Only LatencyArgument instances can be equal. Another ILatencyArgument, such as an
            // Initializer, never compares equal.
            LatencyArgument otherInstance = obj as LatencyArgument;
            return otherInstance != null &&
                    propertyFactory.Equals(otherInstance.propertyFactory);
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        public override int GetHashCode()
        {
            // The hash comes from the factory, matching the factory-based Equals.
            return propertyFactory.GetHashCode();
        }
        #endregion

        #region Private fields
        /// <summary>
        /// The name is derived from a lambda expression, so it follows a rename of Key.
        /// </summary>
        private static readonly string KeyPropertyName = TypeUtil.GetPropertyName<LatencyArgument>(x => x.Key);

        private static readonly string ValuePropertyName = TypeUtil.GetPropertyName<LatencyArgument>(x => x.Value);
        #endregion

        #region Private classes
        /// <summary>
        /// A plain auto-property carrier that lets explicit strings act as the ILatencyArgument
        /// source for the value chooser.
        /// </summary>
        private class Initializer : ILatencyArgument
        {
            #region Implementation of ILatencyArgument
            public string Key { get; set; }
            public string Value { get; set; }
            #endregion
        }
        #endregion
    }
}
