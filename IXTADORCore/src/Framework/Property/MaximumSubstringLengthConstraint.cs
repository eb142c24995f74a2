using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// A constraint that ensures no substring exceeds the specified maximum length.
    /// </summary>
    public class MaximumSubstringLengthConstraint : IConstraint<String>
    {
        private readonly int maximumLineLength;

        /// <summary>
        /// Create a constraint object with the specified maximum substring length.
        /// </summary>
        public MaximumSubstringLengthConstraint(int maximumLineLength)
        {
            this.maximumLineLength = maximumLineLength;
        }
        /// <inheritdoc/>
        public IEnumerable<Violation> Verify(string value)
        {
            // A null string produces no violations.
            if (value == null)
            {
                return null;
            }

            // Only "\r\n" splits lines, so a lone "\n" does not. With a maximum of 3,
            // "abc\r\ndefg" fails on the 4-character "defg". An empty string is one empty line and
            // passes.
            var lines = value.Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();

            // At most one violation is returned, however many lines are too long.
            return lines.Any(s => s.Length > maximumLineLength) ? ListUtil.CreateList(new Violation(string.Format(Resources.MaximumLineLengthViolation, maximumLineLength))) : null;
        }
    }
}
