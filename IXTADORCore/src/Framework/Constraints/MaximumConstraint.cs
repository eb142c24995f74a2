/*
 * Fails a comparable value that sorts above a fixed upper bound; values equal to the bound pass.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class MaximumConstraint<TValue> : IConstraint<TValue> where TValue : IComparable<TValue>
    {
        private readonly TValue maximumValue;

        public MaximumConstraint(TValue maximumValue)
        {
            this.maximumValue = ArgumentUtil.VerifyMandatoryArgument(maximumValue, "maximumValue");
        }

        public IEnumerable<Violation> Verify(TValue value)
        {
            // A negative CompareTo result means the bound sorts before the value, so bound 10
            // fails 11 and passes 10; the message shows only the bound.
            return maximumValue.CompareTo(value) < 0
                ? ListUtil.CreateList(new Violation(string.Format(Resources.MaximumConstraintPhrase, maximumValue)))
                : null;
        }
    }
}
