/*
 * Represents a measurement unit as a short string, with predefined instances whose text comes from
 * resources. Every constructed unit is checked against the eight-character constraint. Equality
 * and hashing both use the stored string, so two separately built units with the same text compare
 * equal and hash alike.
 */
using System;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;
using os = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore.Framework
{
    [Serializable]
    public class Unit
    {
        public static readonly Unit Percent = new Unit(os.PercentSymbol);
        public static readonly Unit Decibel = new Unit(os.Db);
        public static readonly Unit Ml = new Unit(os.ML);
        public static readonly Unit DaPa = new Unit(os.DaPa);
        public static readonly Unit Mmho = new Unit(os.Mmho);
        public static readonly Unit MlMmho = new Unit(os.MlMmho);
        public static readonly Unit Snr = new Unit(os.SNR);
        public static readonly Unit CubicCentimeter = new Unit(os.CubicCentimeter);

        /// <summary>
        /// Unit strings longer than 8 characters are rejected in the constructor.
        /// </summary>
        public static readonly IConstraint<string> Constraint = new MaximumLengthConstraint(8);

        private readonly string value;

        public Unit(string value)
        {
            // Verify returns the value it checked, and that value is what gets stored.
            this.value = ConstraintUtil.Verify(Constraint, value);
        }

        public string Value
        {
            get
            {
                return this.value;
            }
        }

        public static Unit Create(string value)
        {
            // Null input gives a null Unit instead of going through the constraint check.
            return value != null ? new Unit(value) : null;
        }

        public override int GetHashCode()
        {
            // Hashing uses the same string that Equals compares, so units that are equal also hash
            // alike.
            return ObjectUtil.CalculateHashCode(this.value);
        }

        public override bool Equals(object obj)
        {
            // The exact runtime type must match, so a subclass instance never equals a plain Unit.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            // Uses reference equality here, since == is not overloaded for Unit.
            if (this == obj)
            {
                return true;
            }

            Unit r = (Unit) obj;
            // The static object.Equals compares the two strings by value.
            return Equals(this.value, r.value);
        }

        public override string ToString()
        {
            return this.value;
        }
    }
}
