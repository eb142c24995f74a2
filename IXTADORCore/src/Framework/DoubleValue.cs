using ValbeLia.IxtadorCore.Framework.Property;
using System;
using System.Linq.Expressions;
namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// This class defines a double which is tied to a specific unit.  It can then be converted
    /// to different units based upon a conversion defined by the unit
    /// </summary>
    /// <seealso cref="Unit"/>
    public class DoubleValue : UnitizedValue<double>, IComparable<DoubleValue>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleValue" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="unit">The unit.</param>
        public DoubleValue(double value, Unit unit) : base(value, unit) { }

        #endregion Constructor

        #region IComparable Implementation

        /// <summary>
        /// Compares the current object with another object of the same type
        /// </summary>
        /// <param name="other">An object to compare with this object</param>
        /// <returns>Value greater than 0 if this instance is greater than the otherParam, 0 if structures are
        /// equal, or value less than zero if this instance is less than otherParam</returns>
        public int CompareTo(DoubleValue other) { return other == null ? 1 : Value.CompareTo(other.Value); }

        #endregion IComparable Implementation

        #region Utility

        /// <summary>
        /// Cast a DoubleValue to a double
        /// </summary>
        /// <param name="toConvert">The object that should be converted to a double</param>
        /// <returns></returns>
        public static implicit operator double(DoubleValue toConvert)
        {
            // A null DoubleValue converts to NaN rather than throwing. NaN carries through
            // arithmetic and compares false with every number, including itself.
            return toConvert?.Value ?? double.NaN;
        }

        #endregion Utility
    }
}
