/*
 * Holds a signal-to-noise ratio as a double tagged with the Snr unit and converts it to and from
 * text. Convert and FormatUnadorned both write the bare one-decimal number, while Format appends
 * the unit text after it.
 */
using System;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Signal-to-noise ratio formatted with one decimal, for example 6.25 as "6.3".
    /// </summary>
    public class SignalToNoiseRatio : DoubleValue, IComparable<SignalToNoiseRatio>
    {
        public static readonly SignalToNoiseRatio DefaultValue = new SignalToNoiseRatio(0.0);

        private const string FormatTemplate = "0.0";

        public SignalToNoiseRatio(double value)
            : base(value, Framework.Unit.Snr)
        {
        }

        /// <summary>
        /// Null, empty or whitespace-only text returns null before any parsing is tried.
        /// </summary>
        public static SignalToNoiseRatio Convert(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Current-culture parse, which throws on bad text, unlike Percent.Convert, which
                // returns null.
                return new SignalToNoiseRatio(double.Parse(value));
            }

            return null;
        }

        public static string Convert(SignalToNoiseRatio value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return DoubleUtil.Format(value, FormatTemplate);
        }

        public static string Format(SignalToNoiseRatio value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Unit.ToString returns the unit's stored resource text, so the result is the
            // one-decimal number joined with that text.
            return StringUtil.Join(DoubleUtil.Format(value, FormatTemplate), Framework.Unit.Snr.ToString());
        }

        public static string FormatUnadorned(SignalToNoiseRatio value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return DoubleUtil.Format(value, FormatTemplate);
        }

        // IComparable
        public int CompareTo(SignalToNoiseRatio other)
        {
            // Ordering comes entirely from the DoubleValue base comparison.
            return base.CompareTo(other);
        }
    }
}
