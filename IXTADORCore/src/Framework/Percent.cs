/*
 * Wraps a double as a value tagged with the percent unit and converts it to and from text. Parsing
 * gives null for empty or unparsable input instead of throwing. Each formatting method gives an
 * empty string for a null Percent. Format appends the resource percent symbol, while Convert and
 * FormatUnadorned return the bare number built from the same template.
 */
using System;
using os = ValbeLia.IxtadorCore.Properties.Resources;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    public class Percent : DoubleValue, IComparable<Percent>
    {
        public static readonly Percent DefaultValue = new Percent(0.0);

        private const string FormatTemplate ="0";

        public Percent(double value)
            : base(value, Framework.Unit.Percent)
        {
        }

        // Conversion Routines

        public static Percent Convert(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                double d;
                if (ParseUtil.TryParseDouble(value, out d))
                {
                    return new Percent(d);
                }
            }

            // Both empty text and text that TryParseDouble rejects end here, so callers must check
            // the result for null before using it.
            return null;
        }

        public static string Convert(Percent value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return DoubleUtil.Format(value, FormatTemplate);
        }

        public static string Format(Percent value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return StringUtil.Join(DoubleUtil.Format(value, FormatTemplate), os.PercentSymbol);
        }

        public static string FormatUnadorned(Percent value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return DoubleUtil.Format(value, FormatTemplate);
        }

        // IComparable
        public int CompareTo(Percent other)
        {
            return base.CompareTo(other);
        }
    }
}
