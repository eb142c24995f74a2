/*
 * Abstract tympanometry test that adds two observed settings, the multi-frequency probe tone and
 * the subtest type, to the base Tympanometry. Each constructor (empty, copy and deserializing)
 * sends a different value chooser into CtorHelper. CtorHelper builds a PropertyFactory wired to
 * OnPropertyChangedEvent and seeds both properties from that chooser. The factory then holds the
 * values and takes part in serialization, equality, hashing, ToString and disposal. IsSameKind
 * treats two tests as the same kind when their ear and probe tone match.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;

using ValbeLia.IxtadorTympanometry.Domain.Model;

using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public abstract class TympanometryMultiHzProperties : Tympanometry, ITympanometryMultiHz
    {
        /// <summary>
        /// Written as the serializer name by Serialize.
        /// </summary>
        public const string Moniker = "TympanometryMultiHzProperties";

        public static readonly string MultiHzProbeTonePropertyName = GetPropertyName(x => x.MultiHzProbeTone);
        public static readonly string MultiHzSubTestTypePropertyName = GetPropertyName(x => x.MultiHzSubTestType);

        /// <summary>
        /// Written by Serialize after the name.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Created in CtorHelper by every constructor; it owns both properties and is disposed in
        /// Dispose.
        /// </summary>
        private PropertyFactory<TympanometryMultiHzProperties> propertyFactory;

        private Property<MultiHzSubTestType> multiHzSubTestTypeProperty;
        private Property<MultiHzProbeTone> multiHzProbeToneProperty;

        protected TympanometryMultiHzProperties()
        {
            // The chooser is built over null, so the initial values do not come from another
            // instance.
            CtorHelper(new DelegateValueChooser<TympanometryMultiHzProperties>(null));
        }

        protected TympanometryMultiHzProperties(TympanometryMultiHzProperties other)
            : base(other)
        {
            // The base constructor has already run with other before this body checks it and reads
            // its two settings.
            CtorHelper(new DelegateValueChooser<TympanometryMultiHzProperties>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        protected TympanometryMultiHzProperties(IObjectSource objectSource)
            : base(objectSource)
        {
            // Initial values are read back from the object source, which the base constructor has
            // already used.
            CtorHelper(new DeserializerValueChooser<TympanometryMultiHzProperties>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<TympanometryMultiHzProperties> initialValueChooser)
        {
            // The factory must exist before either property is created, and each property is
            // handed back through its out field.
            propertyFactory = new PropertyFactory<TympanometryMultiHzProperties>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(MultiHzProbeTonePropertyName, out multiHzProbeToneProperty,
                                       initialValueChooser.Choose(x => x.MultiHzProbeTone));
            propertyFactory.CreateProperty(MultiHzSubTestTypePropertyName, out multiHzSubTestTypeProperty,
                                       initialValueChooser.Choose(x => x.MultiHzSubTestType));
        }

        public MultiHzSubTestType MultiHzSubTestType
        {
            get { return multiHzSubTestTypeProperty.Value; }
            set { multiHzSubTestTypeProperty.Value = value; }
        }

        public MultiHzProbeTone MultiHzProbeTone
        {
            get { return multiHzProbeToneProperty.Value; }
            set { multiHzProbeToneProperty.Value = value; }
        }

        /// <summary>
        /// Fixes the lambda's source type to this class so the static name fields can be written
        /// briefly.
        /// </summary>
        private static string GetPropertyName(Expression<Func<TympanometryMultiHzProperties, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region Overrides

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer makes the call return without writing anything.
            if (serializer == null)
                return;

        // Order is base state, then these properties, then the name, then the version.
        base.Serialize(serializer);
        propertyFactory.Serialize(serializer);
        serializer.Name = Moniker;

        SerializableUtil.WriteVersion(serializer,
                                              VersionValue);
        }

        public override bool Equals(object obj)
        {
            // Returns early for the same instance. Otherwise the other object must be this type or
            // a subclass, and both the base state and the factory must match.
            if (ReferenceEquals(this, obj))
                return true;

            var other = obj as TympanometryMultiHzProperties;

            return other != null && base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
        }

        public override int GetHashCode()
        {
            // Combines the same two parts that Equals compares, so equal objects hash alike.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        public override bool IsSameKind(IKind other)
        {
            // The as cast yields null for null or any other type, which makes the result false.
            var otherTympMultiHz = other as TympanometryMultiHzProperties;

            // The probe tone null check comes first so the Equals call on it cannot throw; tests
            // with the same ear and probe tone count as the same kind.
            return otherTympMultiHz != null &&
                   otherTympMultiHz.MultiHzProbeTone != null &&
                   Ear.Equals(otherTympMultiHz.Ear) &&
                   otherTympMultiHz.MultiHzProbeTone.Equals(MultiHzProbeTone);
        }

        public override void Dispose()
        {
            // Base cleanup runs before the factory that holds this class's properties is disposed.
            base.Dispose();

            propertyFactory.Dispose();
        }

        #endregion
    }
}
