/*
 * Turns an amplitude into display text: NaN becomes the NR moniker, double.MinValue becomes an
 * empty string, and any other value is shown without its sign, truncated (not rounded) to three
 * decimals.
 */
using System;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorTympanometry.Domain.Model;
namespace ValbeLia.IxtadorSuiteCore.Util
{
    public static class AmplitudeUtil
    {
        public static string GetAmplitudeString(double amplitude)
        {
            const string format = "{0:.000}";
            const string formatLeadingZero = "{0:#.000}";

            if (Double.IsNaN(amplitude))
            {
                return ReflexTestResults.NR.Moniker;
            }
            if (amplitude.Equals(double.MinValue))
            {   // Amplitude.tag of Not Tested. Do Not delete.
                return String.Empty;
            }

            double test = Math.Abs(amplitude);
            if (test < 1)
            {
                // For example, 0.4567 truncates to 0.456 and prints as ".456", with no leading
                // zero.
                return string.Format(format, (Math.Truncate(test * 1000) / 1000));
            }
            return string.Format(formatLeadingZero, (Math.Truncate(test * 1000) / 1000));
        }
    }
}
