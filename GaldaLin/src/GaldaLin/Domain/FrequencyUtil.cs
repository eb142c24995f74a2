/*
 * Defines a fixed catalogue of Hertz values from 125 to 20000, grouped into low, high and full
 * ranges, each split into two subsets, and exposes them as ascending sequences. The static
 * constructor merges the subsets into the low and high lists and indexes every full-range value by
 * its double value. Convert uses that index to return the shared instance for a known frequency
 * and a new Hertz otherwise. GetFrequencyCategory classifies a set against the low list, and
 * Format renders a value with a K suffix from 1000 up.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValbeLia.GaldaLin.Domain
{
    public static class FrequencyUtil
    {
        /// <summary>
        /// Fixed culture so Convert reads a dot as the decimal point whatever the machine's culture
        /// is; Format does not use it.
        /// </summary>
        private static readonly CultureInfo ci = new CultureInfo("en-US");

        public static readonly Hertz F125 = new Hertz(125);
        public static readonly Hertz F250 = new Hertz(250);
        public static readonly Hertz F500 = new Hertz(500);
        public static readonly Hertz F750 = new Hertz(750);
        public static readonly Hertz F1000 = new Hertz(1000);
        public static readonly Hertz F1500 = new Hertz(1500);
        public static readonly Hertz F2000 = new Hertz(2000);
        public static readonly Hertz F3000 = new Hertz(3000);
        public static readonly Hertz F4000 = new Hertz(4000);
        public static readonly Hertz F6000 = new Hertz(6000);
        public static readonly Hertz F8000 = new Hertz(8000);
        public static readonly Hertz F9000 = new Hertz(9000);
        public static readonly Hertz F10000 = new Hertz(10000);
        public static readonly Hertz F11200 = new Hertz(11200);
        public static readonly Hertz F12000 = new Hertz(12000);
        public static readonly Hertz F12500 = new Hertz(12500);
        public static readonly Hertz F14000 = new Hertz(14000);
        public static readonly Hertz F16000 = new Hertz(16000);
        public static readonly Hertz F18000 = new Hertz(18000);
        public static readonly Hertz F20000 = new Hertz(20000);

        private static readonly List<Hertz> sortedHighFrequencies;
        private static readonly List<Hertz> sortedLowFrequencies;
        /// <summary>
        /// These initializers read the Hertz fields above, so they must stay below them in the
        /// file: static initializers run in textual order, and one placed earlier would capture
        /// null.
        /// </summary>
        private static readonly List<Hertz> sortedPrimaryHighFrequencies = new List<Hertz> { F8000, F10000, F12500, F16000, F20000 };
        private static readonly List<Hertz> sortedSecondaryHighFrequencies = new List<Hertz> { F9000, F11200, F14000, F18000 };
        private static readonly List<Hertz> sortedPrimaryLowFrequencies = new List<Hertz> { F125, F250, F500, F1000, F2000, F4000, F8000 };
        private static readonly List<Hertz> sortedSecondaryLowFrequencies = new List<Hertz> { F750, F1500, F3000, F6000 };

        /// <summary>
        /// Runs after every static field initializer, including the full lists declared below it,
        /// so sortedFullFrequencies is already filled here.
        /// </summary>
        static FrequencyUtil()
        {
            // Merges each pair and sorts with the default comparer of Hertz; the low result runs
            // 125, 250, 500, 750, 1000, 1500 and on up to 8000.
            sortedHighFrequencies = sortedPrimaryHighFrequencies.Concat(sortedSecondaryHighFrequencies).OrderBy(x => x).ToList();
            sortedLowFrequencies = sortedPrimaryLowFrequencies.Concat(sortedSecondaryLowFrequencies).OrderBy(x => x).ToList();

            allFrequencies = new Dictionary<double, Hertz>();

            // Keys are the numeric values; Add throws on a repeated value, so the full list must
            // not hold two equal frequencies.
            foreach(var frequency in sortedFullFrequencies)
            {
                allFrequencies.Add((double)frequency, frequency);
            }
        }

        private static readonly List<Hertz> sortedPrimaryFullFrequencies = new List<Hertz> { F125, F250, F500, F1000, F2000, F4000, F8000, F10000, F12500, F16000, F20000 };
        private static readonly List<Hertz> sortedSecondaryFullFrequencies = new List<Hertz> { F750, F1500, F3000, F6000, F9000, F11200, F14000, F18000 };
        /// <summary>
        /// Written out in ascending order by hand rather than sorted by code; it is the union of
        /// the two full subsets and is the only source for the lookup dictionary.
        /// </summary>
        private static readonly List<Hertz> sortedFullFrequencies = new List<Hertz>
        {
            F125,
            F250,
            F500,
            F750,
            F1000,
            F1500,
            F2000,
            F3000,
            F4000,
            F6000,
            F8000,
            F9000,
            F10000,
            F11200,
            F12500,
            F14000,
            F16000,
            F18000,
            F20000,
        };

        private static readonly Dictionary<double, Hertz> allFrequencies;

        public static IEnumerable<Hertz> SortedLowFrequencies => sortedLowFrequencies;
        public static IEnumerable<Hertz> SortedPrimaryLowFrequencies => sortedPrimaryLowFrequencies;
        public static IEnumerable<Hertz> SortedSecondaryLowFrequencies => sortedSecondaryLowFrequencies;

        public static IEnumerable<Hertz> SortedHighFrequencies => sortedHighFrequencies;
        public static IEnumerable<Hertz> SortedPrimaryHighFrequencies => sortedPrimaryHighFrequencies;
        public static IEnumerable<Hertz> SortedSecondaryHighFrequencies => sortedSecondaryHighFrequencies;
        
        public static IEnumerable<Hertz> SortedFullFrequencies => sortedFullFrequencies;
        public static IEnumerable<Hertz> SortedPrimaryFullFrequencies => sortedPrimaryFullFrequencies;
        public static IEnumerable<Hertz> SortedSecondaryFullFrequencies => sortedSecondaryFullFrequencies;

        /// <summary>
        /// A null set counts as Low, and so does an empty one, since it is a subset of any set. Any
        /// member outside the low list makes it High: {500, 8000} is Low because 8000 ends the low
        /// list, while {500, 9000} is High.
        /// </summary>
        public static Model.FrequencyCategory GetFrequencyCategory(HashSet<Hertz> frequencies)
        {
            if (frequencies == null)
            {
                return Model.FrequencyCategory.Low;
            }

            // Rebuilt on every call; membership follows Hertz equality.
            var lowFrequenciesHash = new HashSet<Hertz>(sortedLowFrequencies);

            if (!frequencies.IsSubsetOf(lowFrequenciesHash))
            {
                return Model.FrequencyCategory.High;
            }

            return Model.FrequencyCategory.Low;
        }

        public static string Format(this Hertz hertz)
        {
            if (hertz is null)
            {
                return string.Empty;
            }

            var doubleVal = (double)hertz;
            // The negated test sends NaN to the plain branch. For example, 750 stays 750 and 12500
            // becomes 12.5 followed by K.
            if (!(doubleVal >= 1000))
            {
                return doubleVal.ToString();
            }
            else
            {
                return (doubleVal / 1000).ToString() + "K";
            }
        }

        public static Hertz Convert(string valueAsString)
        {
            // The Float style allows a sign, decimals, an exponent and surrounding spaces but no
            // group separators, so "1.5e3" parses to 1500, while "1,000" and a null string both
            // yield null.
            if (!double.TryParse(valueAsString, System.Globalization.NumberStyles.Float, ci, out double d))
            {
                return null;
            }

            // Only an exact double match counts: 1500 returns the shared F1500 instance, while
            // 1500.5 gets a new Hertz.
            if (!allFrequencies.ContainsKey(d))
            {
                return new Hertz(d);
            }

            return allFrequencies[d];
        }
    }
}
