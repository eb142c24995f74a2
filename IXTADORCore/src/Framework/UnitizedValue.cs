/*
 * Pairs an immutable struct value with a Unit and gives the pair value equality. Two instances are
 * equal only when their runtime types match and both the value and the unit are equal. The hash is
 * built from the same two fields. ToString shows only the value and leaves out the unit.
 */
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    public class UnitizedValue<TValue> where TValue : struct
    {
        private readonly TValue value;

        private readonly Unit unit;

        public UnitizedValue(TValue value, Unit unit)
        {
            this.value = value;
            this.unit = unit;
        }

        public TValue Value { get { return this.value; } }

        public Unit Unit { get { return this.unit; } }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(this.value, this.unit);
        }

        public override bool Equals(object obj)
        {
            // The exact type check means a subclass instance never equals a base instance with the
            // same fields.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            UnitizedValue<TValue> r = (UnitizedValue<TValue>)obj;
            return Equals(this.value, r.value) && Equals(this.unit, r.unit);
        }

        public override string ToString()
        {
            return string.Format("{0}", this.value);
        }
    }
}
