/*
 * Accepts only values that appear in a list built from the constructor arguments. When no list was
 * ever built, every value passes.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class MustEqualOneOf<TValue> : IConstraint<TValue>
    {
        /// <summary>
        /// This stays null only when every argument given to a constructor was null, and Verify
        /// then accepts everything.
        /// </summary>
        private readonly List<TValue> validValues;

        /// <summary>
        /// Calling with no arguments passes an empty array, not null, so the list is empty and
        /// every value fails.
        /// </summary>
        public MustEqualOneOf(params TValue[] validValues)
        {
            if (validValues != null)
                this.validValues = new List<TValue>(validValues);
        }

        /// <summary>
        /// Either argument may be null: a null sequence plus extra values still builds a list from
        /// the extras alone.
        /// </summary>
        public MustEqualOneOf(IEnumerable<TValue> validValues, params TValue[] moreValidValues)
        {
            if (validValues != null)
                this.validValues = new List<TValue>(validValues);
            if (moreValidValues == null)
                return;
            if (this.validValues == null)
                this.validValues = new List<TValue>(moreValidValues);
            else this.validValues.AddRange(moreValidValues);
        }

        public IEnumerable<Violation> Verify(TValue value)
        {
            // Contains uses default equality, and the message lists the allowed values joined by
            // commas.
            return validValues != null && !validValues.Contains(value)
                ? ListUtil.CreateList(new Violation(string.Format(Resources.ValueNotFoundMessage, value,
                    ListUtil.ToDelimitedString(validValues, ","))))
                : null;
        }
    }
}
