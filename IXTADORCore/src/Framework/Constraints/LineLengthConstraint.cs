/*
 * Fails a string in which any CRLF-separated line is longer than an allowed length, while null
 * passes.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class LineLengthConstraint : IConstraint<string>
    {
        private readonly int maximumLineLength;

        public LineLengthConstraint(int maximumLineLength)
        {
            this.maximumLineLength = maximumLineLength;
        }

        public IEnumerable<Violation> Verify(string value)
        {
            if (value == null)
                return null;

            // The loop stops at the first line over the limit and returns one violation: with a
            // limit of 5, "abc\r\nabcdef" fails on its second line.
            foreach (var text in Regex.Split(value, "\r\n"))
            {
                if (text.Length <= maximumLineLength) continue;
                return ListUtil.CreateList(new Violation(string.Format(Resources.MaximumLineLengthViolation, maximumLineLength)));
            }
            return null;
        }
    }
}
