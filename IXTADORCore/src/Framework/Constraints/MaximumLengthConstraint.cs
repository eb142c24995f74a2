/*
 * Fails a string longer than a fixed length and lets null through.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class MaximumLengthConstraint : IConstraint<string>
    {
        private readonly int maximumLength;

        public MaximumLengthConstraint(int maximumLength)
        {
            this.maximumLength = maximumLength;
        }

        public IEnumerable<Violation> Verify(string value)
        {
            // With a limit of 3, "abcd" fails and "abc" passes, and null never produces a
            // violation.
            return value == null
                ? null
                : (value.Length <= maximumLength
                    ? null
                    : ListUtil.CreateList(new Violation(string.Format(Resources.MaximumLengthViolation, maximumLength))));
        }
    }
}
