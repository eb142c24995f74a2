/*
 * Fails a comparable value that sorts below a fixed lower bound; values equal to the bound pass.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class MinimumConstraint<TValue> : IConstraint<TValue> where TValue : IComparable<TValue>
    {
        private readonly TValue minimumValue;

        public MinimumConstraint(TValue minimumValue)
        {
            this.minimumValue = ArgumentUtil.VerifyMandatoryArgument(minimumValue, "minimumValue");
        }

        public IEnumerable<Violation> Verify(TValue value)
        {
            // The value passes when the bound compares less than or equal to it, so minimum 5
            // passes 5 and 6 and fails 4; the message gets both value and bound.
            return minimumValue.CompareTo(value) <= 0
                ? null
                : ListUtil.CreateList(new Violation(string.Format(Resources.MinimumConstraintPhrase, value, minimumValue)));
        }
    }
}
