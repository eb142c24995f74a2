/*
 * Checks and trims multi-line text so that, once each CRLF-separated line is wrapped at 100
 * characters, the total count of display lines stays within a limit. Verify counts the wrapped
 * lines and returns a single violation when there are too many. MakeGood builds a shortened copy
 * of the text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class FormattedLineCountConstraint : IConstraint<string>
    {
        /// <summary>
        /// This is the wrap width: a 250-character line counts as (250 + 99) / 100 = 3 display
        /// lines, and a 100-character line counts as 1.
        /// </summary>
        private const int MaximumCharactersPerLine = 100;
        private const string CrLf = "\r\n";

        private readonly int maximumLines;

        public FormattedLineCountConstraint(int maximumLines)
        {
            this.maximumLines = maximumLines;
        }

        public IEnumerable<Violation> Verify(string value)
        {
            // Null or empty input returns null, which means no violation.
            if (string.IsNullOrEmpty(value)) return null;
            var lines = Regex.Split(value, CrLf);
            var lineCount = 0;
            // A blank part needs its own case because the ceiling division would give zero for it.
            foreach (var line in lines)
            {
                // if it's blank, it is still a line, 
                if (line.Length == 0)
                    lineCount++;
                else
                    lineCount += (line.Length + MaximumCharactersPerLine - 1) / MaximumCharactersPerLine;
            }

            // Null means the text passes; otherwise the result is a one-item list.
            return lineCount <= maximumLines
                ? null
                : ListUtil.CreateList(
                    new Violation(string.Format(Resources.MaximumLineCountViolation, maximumLines)));
        }

        public string MakeGood(string value)
        {
            // Null or empty input gives null, not an empty string.
            if (string.IsNullOrEmpty(value)) return null;
            var good = new System.Text.StringBuilder();
            var line = 0;
            foreach (var inputLine in Regex.Split(value, CrLf))
            {
                if (good.Length > 0)
                    good.Append(CrLf); // this is not first line, so put in a line break
                good.Append(StringUtil.Trim(inputLine, MaximumCharactersPerLine));
                // The counter counts input lines, so with maximumLines 2 and three input lines
                // only the first two are kept; a limit of zero or less still keeps one line.
                if (++line >= maximumLines)
                    break;
            }

            return good.ToString();
        }
    }
}
