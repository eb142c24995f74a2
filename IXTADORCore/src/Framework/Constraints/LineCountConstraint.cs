/*
 * Fails a string whose CRLF-separated line count exceeds a limit, while null always passes.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class LineCountConstraint : IConstraint<string>
    {
        private readonly int maximumLines;

        public LineCountConstraint(int maximumLines)
        {
            this.maximumLines = maximumLines;
        }

        /// <summary>
        /// The count is the number of parts from Regex.Split, so "a\r\nb" is two lines and a
        /// trailing CRLF adds an empty third.
        /// </summary>
        public IEnumerable<Violation> Verify(string value)
        {
            if (value == null)
                return null;

            // an empty string (string.Empty) is still one line.
            return Regex.Split(value, "\r\n").Length <= maximumLines
                ? null
                : ListUtil.CreateList(new Violation(string.Format(Resources.MaximumLineCountViolation, maximumLines)));
        }
    }
}
