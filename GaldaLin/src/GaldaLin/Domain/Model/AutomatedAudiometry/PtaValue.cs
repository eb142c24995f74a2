/*
 * Wraps a single double in a Property owned by a PropertyFactory, which gives it change tracking
 * and versioned serialization. The default, copy and deserializing constructors each build a value
 * chooser and pass it to CtorHelper, which creates the one property; IsChanged, ResetIsChanged and
 * Serialize all delegate to that factory.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class PtaValue : IPtaValue, ICustomSerializable
    {
        public PtaValue()
        {
            CtorHelper(new DelegateValueChooser<IPtaValue>(null));
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">Mandatory.</param>
        public PtaValue(PtaValue other)
        {
            CtorHelper(new DelegateValueChooser<IPtaValue>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Deserialize the object.
        /// </summary>
        public PtaValue(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Common constructor.
        /// </summary>
        /// <param name="initialValueChooser">Mandatory.</param>
        private void CtorHelper(IValueChooser<IPtaValue> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<PtaValue>();
            propertyFactory.CreateProperty(ValuePropertyName, out valueProperty, initialValueChooser.Choose(x => x.Value));
        }

        /// <summary>
        /// Only a stored version equal to VersionValue, 1.0, returns a deserializing chooser; any
        /// other version, older or newer, throws FrameworkException with the newer-data phrase and
        /// Moniker.
        /// </summary>
        private static IValueChooser<IPtaValue> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
                return new DeserializerValueChooser<PtaValue>(objectSource);

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public double Value { get { return valueProperty.Value; } set { valueProperty.Value = value; } }

        #region IChanged members
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }
        #endregion

        #region ISerializable members
        /// <summary>
        /// A null serializer is ignored; otherwise the factory writes the value before the element
        /// name is set to Moniker and the version is written.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
                return;

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public const string Moniker = "PtaValue";
        public const string VersionValue = "1.0";
        #endregion

        /// <summary>
        /// The key for the value in the factory is derived from a lambda over Value rather than a
        /// literal, and it is set before any constructor runs CtorHelper.
        /// </summary>
        public static readonly string ValuePropertyName = TypeUtil.GetPropertyName<PtaValue>(x => x.Value);

        #region Members
        Property<double> valueProperty;
        PropertyFactory<PtaValue> propertyFactory;
        #endregion
    }
}
