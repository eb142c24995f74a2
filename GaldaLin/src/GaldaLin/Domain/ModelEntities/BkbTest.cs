/*
 * Defines the BKB test entity, an Audiometry subclass whose own state lives in Property fields
 * managed through propertyFactory. Each of the three constructors hands CtorHelper a value
 * chooser: default values from the private Initializer, another BkbTest to copy, or a
 * deserializing source. Every override for equality, change tracking, emptiness, serialization or
 * snapshots combines the base class's answer with propertyFactory's. Dispose releases the base,
 * the factory, every measured item and both groups.
 */
using System;
using System.Collections.Generic;

using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class BkbTest : Audiometry, IBkbTest, ICustomSerializable
    {
        public const String Moniker = "BkbTest";

        private const String VersionValue = "1.0";

        private PropertyFactory<BkbTest> propertyFactory;

        private Property<IEnumerable<BkbMeasured>> measuredProperty;

        private Property<AgeGroup> ageGroupProperty;

        private Property<BkbGroup> group1Property;

        private Property<BkbGroup> group2Property;

        public BkbTest()
        {
            // The starting values are an empty measured list and two groups named Group1 and
            // Group2, while AgeGroup is left at its type's default.
            var initializer = new Initializer
            {
                Measured = new List<BkbMeasured>(), Group1 = new BkbGroup {GroupName = "Group1"},
                Group2 = new BkbGroup {GroupName = "Group2"}
            };

            CtorHelper(new DelegateValueChooser<IBkbTest>(initializer));
        }

        public BkbTest(BkbTest other) : base(other)
        {
            CtorHelper(new DelegateValueChooser<BkbTest>(other.VerifyMandatoryArgument("other")));
        }

        public BkbTest(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IBkbTest>(objectSource));
        }

        public override Boolean IsEmpty => propertyFactory.IsEmpty();

        public override TestType TestType => TestType.Bkb;

        public String ShortDateString => CreationDate.ToShortDateString();

        public override Boolean IsSameKind(IKind other)
        {
            return other is BkbTest;
        }

        public override String TestDescription => Resources.BkbPhrase;

        /// <summary>
        /// Cloning goes through the copy constructor, which passes this instance as the value
        /// source.
        /// </summary>
        public override ITest Clone()
        {
            return new BkbTest(this);
        }

        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            // The order is base state, then property values, then this type's name and version.
            base.Serialize(serializer);
            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as BkbTest;

            return other != null &&
                   base.Equals(obj) &&
                   propertyFactory.Equals(other.propertyFactory);
        }

        public override String ToString()
        {
            // Includes EntityId, unlike AudiometrySessionInfo.ToString, which gives only the type
            // name.
            return $"{typeof(BkbTest).Name}: Id = {EntityId}";
        }

        public override String CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
        }

        public override Int32 GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// The test counts as changed if either the base or any of this class's properties reports
        /// a change, and ResetIsChanged clears both sides.
        /// </summary>
        public override Boolean IsChanged()
        {
            return base.IsChanged() || propertyFactory.IsChanged();
        }

        public override Boolean IsChanged(String propertyName)
        {
            return base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
        }

        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            propertyFactory.ResetIsChanged();
        }

        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();

            // This loop needs Measured to be non-null, while either group may be null and is then
            // skipped.
            foreach (var bkbMeasured in Measured)
            {
                bkbMeasured.Dispose();
            }

            Group1?.Dispose();
            Group2?.Dispose();
        }

        /// <summary>
        /// A plain IBkbTest holder whose only use is to carry the default constructor's starting
        /// values to the delegate chooser.
        /// </summary>
        private class Initializer : IBkbTest
        {
            public IEnumerable<BkbMeasured> Measured { get; set; }
            public AgeGroup AgeGroup { get; set; }
            public BkbGroup Group1 { get; set; }
            public BkbGroup Group2 { get; set; }
        }
    }
}
