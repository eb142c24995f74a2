/*
 * Adds one value, the device test guid, to a tympanometry record and routes it through a property
 * factory, so it takes part in change events, serialization, equality, hashing and text output
 * alongside the base class's values. Each of the three constructors builds the factory in
 * CtorHelper and differs only in where the initial guid comes from: no source, another instance,
 * or an object source being read. Serialize writes the base values, then the factory's, then a
 * version tagged with Moniker. Equals, GetHashCode and ToString each combine the base result with
 * the factory's.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;

using ValbeLia.IxtadorTympanometry.Domain.Model;

using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// Wide-band test settings layered on Tympanometry: the guid under which the device knows the
    /// test. The wide-band parts (WbtAveragePeak, WBAbsData, WBCustomFreqAvg, WBClientAge ...) are
    /// held by WideBandTympanometry as single properties named like their monikers, so they are
    /// written inline (ICustomSerializableEx) and read back through the object factory by that
    /// name.
    /// </summary>
    public abstract class TympanometryWideBandProperties : Tympanometry, ITympanometryWideBand, ICustomSerializableEx
    {
        public const string Moniker = "TympanometryWideBandProperties";

        /// <summary>
        /// Taken from the property expression, so it follows a rename of DeviceTestGuid; CtorHelper
        /// registers the guid property under this name.
        /// </summary>
        public static readonly string DeviceTestGuidPropertyName = GetPropertyName(x => x.DeviceTestGuid);

        private const string VersionValue = "1.0";

        private PropertyFactory<TympanometryWideBandProperties> propertyFactory;

        private Property<Guid> deviceTestGuidProperty;

        protected TympanometryWideBandProperties()
        {
            // There is no instance to copy from, so the chooser is given null as its source for
            // the initial guid.
            CtorHelper(new DelegateValueChooser<TympanometryWideBandProperties>(null));
        }

        protected TympanometryWideBandProperties(TympanometryWideBandProperties other)
            : base(other)
        {
            // Copies the guid from other. A null other is rejected by the argument check before
            // the chooser is built.
            CtorHelper(new DelegateValueChooser<TympanometryWideBandProperties>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        protected TympanometryWideBandProperties(IObjectSource objectSource)
            : base(objectSource)
        {
            // Reads the initial guid from the object source being deserialized; a null source is
            // rejected first.
            CtorHelper(new DeserializerValueChooser<TympanometryWideBandProperties>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<TympanometryWideBandProperties> initialValueChooser)
        {
            // Creates the factory with the change-event callback, then the guid property from it.
            // Every constructor must do this before DeviceTestGuid is used, since its getter and
            // setter read deviceTestGuidProperty.
            propertyFactory = new PropertyFactory<TympanometryWideBandProperties>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(DeviceTestGuidPropertyName, out deviceTestGuidProperty,
                                       initialValueChooser.Choose(x => x.DeviceTestGuid));
        }

        public Guid DeviceTestGuid
        {
            get { return deviceTestGuidProperty.Value; }
            set { deviceTestGuidProperty.Value = value; }
        }

        private static string GetPropertyName(Expression<Func<TympanometryWideBandProperties, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region Overrides

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing, not even the base values.
            if (serializer == null)
                return;

            base.Serialize(serializer);
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;

            // Tagged with the moniker, so the version that each subclass writes afterwards stays
            // its own.
            SerializableUtil.WriteVersion(serializer, VersionValue, Moniker);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            var other = obj as TympanometryWideBandProperties;

            // Checks the type first, then the base values, then the factory's values, and stops at
            // the first mismatch.
            return other != null && base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
        }

        public override int GetHashCode()
        {
            // Hashes the same two parts that Equals compares.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Same ear and probe tone (Tympanometry) and the same device test.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            // Kinds that are not wide-band fail the type test before the guid is read, and the
            // base check runs last.
            return other is TympanometryWideBandProperties otherWideBand &&
                   DeviceTestGuid.Equals(otherWideBand.DeviceTestGuid) &&
                   base.IsSameKind(other);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The factory is released after the base class is disposed.
            propertyFactory.Dispose();
        }

        #endregion
    }
}
