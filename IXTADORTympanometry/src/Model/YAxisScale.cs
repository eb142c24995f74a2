/*
 * Defines a fixed set of Y-axis ranges, each a minimum and a maximum, plus static helpers that
 * pick one to fit measured data. GetDefault maps a probe tone and a baseline setting to a starting
 * scale. FindAxisScale keeps that scale if it covers the data and otherwise takes the first
 * covering scale, after sorting, from all values. The TympStar lookups choose only among Scale0 to
 * Scale8, and the two-argument form joins separate minimum and maximum matches into a new unnamed
 * scale. The index and scaled-value helpers walk Values in the order it yields them and fall back
 * to DefaultValue, which the static constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// Class that defines an enumeration of Y-Axis scales for Tympanometry.
    /// </summary>
    public sealed class YAxisScale : Enumeration<YAxisScale>
    {
        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale0;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale1;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale2;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale3;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale4;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale5;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale6;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale7;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale8;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale14;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale15;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale9;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale10;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale11;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScale Scale12;

        /// <summary>
        /// Initializes the <see cref="YAxisScale"/> class.
        /// </summary>
        static YAxisScale()
        {
            // These eleven minima run from -0.5 down to -5.0. Scale8 (10) and Scale14 (8) sit
            // between others by maximum, so declaration order is not maximum order.
            Scale0 = new YAxisScale("Scale0", -0.5, 1.5);
            Scale1 = new YAxisScale("Scale1", -0.5, 3.0);
            Scale2 = new YAxisScale("Scale2", -0.5, 5.0);
            Scale3 = new YAxisScale("Scale3", -1.0, 7.0);
            Scale4 = new YAxisScale("Scale4", -1.0, 9.0);
            Scale5 = new YAxisScale("Scale5", -2.5, 15);
            Scale6 = new YAxisScale("Scale6", -5.0, 25);
            Scale7 = new YAxisScale("Scale7", -5.0, 35);
            Scale8 = new YAxisScale("Scale8", -1.0, 10);
            Scale14 = new YAxisScale("Scale14", -0.5, 8.0);
            Scale15 = new YAxisScale("Scale15", -0.5, 2.5);

            // These four share maxima with Scale0, Scale1, Scale2 and Scale8 but use a minimum of
            // -0.05, so CompareTo treats each of those pairs as equal.
            Scale9 = new YAxisScale("Scale9", -0.05, 1.5);
            Scale10 = new YAxisScale("Scale10", -0.05, 3.0);
            Scale11 = new YAxisScale("Scale11", -0.05, 5.0);
            Scale12 = new YAxisScale("Scale12", -0.05, 10.0);


            // GetMaxScaled and GetMinScaled fall back to this scale's 1.5 and -0.5 when nothing
            // matches.
            DefaultValue = Scale0;
        }

        /// <summary>
        /// Private, so instances come only from the static constructor and the two-argument
        /// FindTympStarAxisScale. The limits are stored as given.
        /// </summary>
        private YAxisScale(string moniker, double minimumValue, double maximumValue) : base(moniker)
        {
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
        }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        /// <value>
        /// The minimum value.
        /// </value>
        public double MinimumValue
        {
            get; private set;
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// <value>
        /// The maximum value.
        /// </value>
        public double MaximumValue
        {
            get; private set;
        }

        /// <summary>
        /// Gets the index of the scale.
        /// </summary>
        /// <param name="max">The maximum scale value.</param>
        /// <returns>The index for the <see cref="YAxisScale"/> class.</returns>
        public static int GetScaleIndex(double max)
        {
            int index = 0;

            // The result is a position in the sequence Values yields, so it only lines up with a
            // list built in that same order.
            foreach (YAxisScale scale in YAxisScale.Values.ToList())
            {
                if (scale.MaximumValue >= max)
                {
                    break;
                }

                // If no scale reaches max, the loop ends with index equal to the number of scales,
                // one past the last valid position.
                ++index;
            }

            return index;
        }

        public static double GetMaxScaled(double max)
        {
            double maxScaled = YAxisScale.DefaultValue.MaximumValue;

            // This takes the first scale in Values whose maximum lies within 0.5 of max. For
            // example, 6.8 matches only Scale3 and gives 7.0, while 20 matches nothing and gives
            // the default 1.5.
            foreach (YAxisScale scale in YAxisScale.Values.Where(scale => Math.Abs(scale.MaximumValue - max) < 0.5))
            {
                maxScaled = scale.MaximumValue;
                break;
            }

            return maxScaled;
        }

        public static double GetMinScaled(double min)
        {
            double minScaled = YAxisScale.DefaultValue.MinimumValue;

            // This takes the first scale in Values with a minimum strictly below min. For min 0
            // every scale qualifies, so the first one yielded wins. For min -10 none does, and
            // -0.5 is returned.
            foreach (YAxisScale scale in YAxisScale.Values.Where(scale => scale.MinimumValue < min))
            {
                minScaled = scale.MinimumValue;
                break;
            }

            return minScaled;
        }

        public static YAxisScale FindTympStarAxisScale(double max)
        {
            List<YAxisScale> allowedScales = new List<YAxisScale>() { Scale0, Scale1, Scale2, Scale3, Scale4, Scale5, Scale6, Scale7, Scale8};
            // All nine maxima are distinct, so the sort is unambiguous: 1.5, 3, 5, 7, 9, 10, 15,
            // 25, 35. For a max of 9.5 this picks Scale8 (10). Above 35 it falls back to Scale0.
            allowedScales.Sort(CompareByMaxValue);

            YAxisScale firstScaleFound = allowedScales.FirstOrDefault(x => x.MaximumValue >= max);
            if (firstScaleFound != null)
            {
                return firstScaleFound;
            }

            return Scale0;
        }
        public static YAxisScale FindTympStarAxisScale(double min, double max)
        {
            List<YAxisScale> allowedScales = new List<YAxisScale>() { Scale0, Scale1, Scale2, Scale3, Scale4, Scale5, Scale6, Scale7, Scale8 };
            // This sorts with the type's default comparer rather than CompareByMaxValue, so the
            // order both searches below see depends on that comparer.
            allowedScales.Sort();

            double roundMax = Double.NaN;
            double roundMin = Double.NaN;
            // The maximum and minimum matches are found separately and may come from different
            // scales.
            YAxisScale firstScaleMax = allowedScales.FirstOrDefault(x => x.MaximumValue >= max);
            YAxisScale firstScaleMin = allowedScales.FirstOrDefault(x => x.MinimumValue <= min);
            if (firstScaleMax != null)
            {
                roundMax = firstScaleMax.MaximumValue;
            }
            if (firstScaleMin != null)
            {
                roundMin = firstScaleMin.MinimumValue;
            }

            // If either search finds nothing, the result is null rather than a fallback scale.
            if (!Double.IsNaN(roundMax) && !Double.IsNaN(roundMin))
                return new YAxisScale("", roundMin, roundMax);

            return null;
        }

        public static YAxisScale FindAxisScale(double min, double max, ProbeTone probeTone, OnOff baseline)
        {
            // The default is kept whenever it already covers the whole data range [min, max].
            YAxisScale retVal = GetDefault(probeTone, baseline);
            if (retVal.MinimumValue <= min && retVal.MaximumValue >= max)
            {
                return retVal;
            }

            // Otherwise every scale in Values, including Scale9 to Scale15, is a candidate if it
            // covers both ends. For example, a 226 Hz probe with baseline off gives Scale15 (-0.5,
            // 2.5), and data from -0.3 to 4 rules it out.
            List<YAxisScale> allowedScales = Enumeration<YAxisScale>.Values.Where(x => x.MaximumValue >= max && x.MinimumValue <= min).ToList();
            if (allowedScales.Any())
            {
                allowedScales.Sort();
                return allowedScales.First();
            }

            return retVal;
        }

        public static YAxisScale GetDefault(ProbeTone probeTone, OnOff baseline)
        {
            // Each known tone has two defaults: the second when baseline is On, the first for any
            // other value.
            if (probeTone.Equals(ProbeTone.Hz678))
            {
                if (!baseline.Equals(OnOff.On))
                    return YAxisScale.Scale14;
                else
                    return YAxisScale.Scale2;
            }

            else if (probeTone.Equals(ProbeTone.Hz1000))
            {
                if (!baseline.Equals(OnOff.On))
                    return YAxisScale.Scale8;
                else
                    return YAxisScale.Scale3;
            }
                
            else if (probeTone.Equals(ProbeTone.Hz226))
            { 
                if (!baseline.Equals(OnOff.On))
                    return YAxisScale.Scale15;
                else
                    return YAxisScale.Scale0;
            }
            
            // Any probe tone other than 678, 1000 or 226 Hz gets Scale0.
            return YAxisScale.Scale0;
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>Integer indicating how objects compare as needed for sorting interface.</returns>
        public int CompareTo(YAxisScale other)
        {
            // A null other counts as smaller, so it sorts first.
            if (other == null)
            {
                return 1;
            }

            // Only maxima are compared, so scales with equal maxima but different minima compare
            // as equal.
            return MaximumValue.CompareTo(other.MaximumValue);
        }

        private static int CompareByMaxValue(YAxisScale a, YAxisScale b)
        {
            // This is the same ordering as CompareTo but without its null handling.
            return a.MaximumValue.CompareTo(b.MaximumValue);
        }
    }
}
