/*
 * Wraps a decibel level as a double value tied to Unit.Decibel and checks it against the range -20
 * to 120 on every construction, with conversion to and from text and with comparison taken from
 * DoubleValue.
 */
#region Using Directives


using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;

using Resources = ValbeLia.IxtadorCore.Properties.Resources;

#endregion

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class Decibel : DoubleValue, System.IComparable<Decibel>
    {
        private const double MinValue = -20;
        /// <summary>
        /// MaxValue is a const, so using it here before its declaration is fine; Constraint itself
        /// must stay above MinimumValue, because building MinimumValue already verifies against it.
        /// </summary>
        private static readonly IConstraint<double> Constraint =
            new Constraint<double>(new MaximumConstraint<double>(MaxValue), new MinimumConstraint<double>(MinValue));

        private const double MaxValue = 120;
        private const string FormatTemplate = "0";
        public static readonly Decibel MinimumValue = new Decibel(MinValue);
        public static readonly Decibel MaximumValue = new Decibel(MaxValue);
        public static readonly Decibel DefaultValue = MinimumValue;

        public Decibel(double value)
            : base(ConstraintUtil.Verify(Constraint, value), Unit.Decibel)
        {
        }

        public static Decibel Convert(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // If parsing fails, the input is rejected here. A value outside -20
            // to 120 is rejected by the constraint check there.
            double doubleValue;
            if (!ParseUtil.TryParseDouble(value, out doubleValue))
            {
                throw new System.FormatException("The value is not a valid number.");
            }
            return new Decibel(doubleValue);
        }

        /// <summary>
        /// Gives the number without the unit suffix, or an empty string for null, which is the
        /// plain numeric form that Convert(string) parses.
        /// </summary>
        public static string Convert(Decibel value) => FormatUnadorned(value);

        public string Format() => StringUtil.Join(this.Value.Format(FormatTemplate), Resources.Db);

        /// <summary>
        /// Null-safe counterpart of the instance Format: null yields an empty string, otherwise the
        /// number formatted with template "0" is joined with Resources.Db.
        /// </summary>
        public static string Format(Decibel decibel) =>
            decibel == null ? string.Empty : StringUtil.Join(((double)decibel).Format(FormatTemplate), Resources.Db);

        public static string FormatUnadorned(Decibel decibel) => decibel == null
                                                                     ? string.Empty
                                                                     : ((double)decibel).Format(FormatTemplate);

        public int CompareTo(Decibel other) => base.CompareTo(other);
    }
}
