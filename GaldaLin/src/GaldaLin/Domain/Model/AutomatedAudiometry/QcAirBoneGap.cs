/*
 * Keeps one double value in a factory-managed Property, so the value can be tracked for changes
 * and written with a version stamp. Each constructor, whether default, copying or deserializing,
 * hands a value chooser to CtorHelper, which creates the single property; every change query and
 * the serializer route through the same factory.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class QcAirBoneGap : IQcAirBoneGap
    {
        public QcAirBoneGap()
        {
            CtorHelper(new DelegateValueChooser<QcAirBoneGap>(null));
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">Mandatory.</param>
        public QcAirBoneGap(QcAirBoneGap other)
        {
            CtorHelper(new DelegateValueChooser<QcAirBoneGap>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Deserialize the object.
        /// </summary>
        public QcAirBoneGap(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Common constructor.
        /// </summary>
        /// <param name="initialValueChooser">Mandatory.</param>
        private void CtorHelper(IValueChooser<QcAirBoneGap> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<QcAirBoneGap>();
            propertyFactory.CreateProperty(ValuePropertyName, out valueProperty, initialValueChooser.Choose(x => x.Value));
        }

        /// <summary>
        /// A stored version of exactly 1.0 gives a deserializing chooser; a stored 2.0 or 0.9
        /// throws FrameworkException carrying the newer-data phrase and Moniker, so no instance is
        /// built.
        /// </summary>
        private static IValueChooser<QcAirBoneGap> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
                return new DeserializerValueChooser<QcAirBoneGap>(objectSource);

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
        /// Returns quietly on a null serializer; otherwise the property value is written first,
        /// then the name is set to Moniker and the version is written.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
                return;

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public const string Moniker = "QcAirBoneGap";
        public const string VersionValue = "1.0";
        #endregion

        /// <summary>
        /// Computed from a lambda over Value instead of a string literal, and ready before any
        /// instance constructor uses it in CtorHelper.
        /// </summary>
        public static readonly string ValuePropertyName = TypeUtil.GetPropertyName<QcAirBoneGap>(x => x.Value);

        #region Members
        Property<double> valueProperty;
        PropertyFactory<QcAirBoneGap> propertyFactory;
        #endregion
    }
}
