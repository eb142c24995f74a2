/*
 * Fails a non-null string shorter than a fixed length.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class MinimumLengthConstraint : IConstraint<string>
    {
        private readonly int minimumLength;

        public MinimumLengthConstraint(int minimumLength)
        {
            this.minimumLength = minimumLength;
        }

        public IEnumerable<Violation> Verify(string value)
        {
            // Null passes even with a positive minimum; with a minimum of 2, both "" and "a" fail.
            return value == null
                ? null
                : value.Length >= minimumLength
                    ? null
                    : ListUtil.CreateList(new Violation(string.Format(Resources.MinimumLengthViolation, minimumLength)));
        }
    }
}
