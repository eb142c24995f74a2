using System.Collections.Generic;
using System.Linq;

using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// Class that defines an enumeration of Y-Axis scales for reflex decay.
    /// </summary>
    public sealed class YAxisScaleReflex : Enumeration<YAxisScaleReflex>
    {
        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale0;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale1;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale2;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale3;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale4;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale5;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale6;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale7;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale8;

        /// <summary>
        /// Y-Axis scale.
        /// </summary>
        public static readonly YAxisScaleReflex Scale9;

        /// <summary>
        /// List of reflex decay scales sorted in ascending order of minimum value.
        /// </summary>
        private static List<YAxisScaleReflex> ascendingMinimumValueList;

        /// <summary>
        /// List of reflex decay scales sorted in ascending order of maximum value.
        /// </summary>
        private static List<YAxisScaleReflex> ascendingMaximumValueList;

        /// <summary>
        /// Initializes the <see cref="YAxisScaleReflex"/> class.
        /// </summary>
        static YAxisScaleReflex()
        {
            Scale0 = new YAxisScaleReflex("Scale0", -0.16, 0.04);
            Scale1 = new YAxisScaleReflex("Scale1", -0.32, 0.08);
            Scale2 = new YAxisScaleReflex("Scale2", -0.48, 0.12);
            Scale3 = new YAxisScaleReflex("Scale3", -0.64, 0.16);
            Scale4 = new YAxisScaleReflex("Scale4", -0.8, 0.2);
            Scale5 = new YAxisScaleReflex("Scale5", -0.04, 0.16);
            Scale6 = new YAxisScaleReflex("Scale6", -0.08, 0.32);
            Scale7 = new YAxisScaleReflex("Scale7", -0.12, 0.48);
            Scale8 = new YAxisScaleReflex("Scale8", -0.16, 0.64);
            Scale9 = new YAxisScaleReflex("Scale9", -0.20, 0.8);

            // This order is not strictly ascending by minimum, since Scale9 at -0.20 comes before
            // Scale1 at -0.32. It also leaves out Scale0, whose minimum of -0.16 equals the
            // minimum of Scale8.
            ascendingMinimumValueList = new List<YAxisScaleReflex>
            {
                Scale5, Scale6, Scale7, Scale8, Scale9, Scale1, Scale2, Scale3, Scale4
            };

            // Scale5 is left out because its maximum of 0.16 duplicates the maximum of Scale3.
            // Scale6 to Scale9 follow Scale4 because their maxima run from 0.32 up to 0.8.
            ascendingMaximumValueList = new List<YAxisScaleReflex>
            {
                Scale0, Scale1, Scale2, Scale3, Scale4, Scale6, Scale7, Scale8, Scale9
            };

            // GetScaleIndex falls back to this scale's maximum, 0.04, when no scale is close to
            // the requested value.
            DefaultValue = Scale0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="YAxisScaleReflex"/> class.
        /// </summary>
        /// <param name="moniker">Y axis name.</param>
        /// <param name="minimumValue">Minimum value.</param>
        /// <param name="maximumValue">Maximum value.</param>
        private YAxisScaleReflex(string moniker, double minimumValue, double maximumValue) : base(moniker)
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
        /// Gets the ascending list order of minimum value.
        /// </summary>
        /// <value>
        /// The ascending minimum value list.
        /// </value>
        public static List<YAxisScaleReflex> AscendingMinimumValueList
        {
            get { return ascendingMinimumValueList; }
        }

        /// <summary>
        /// Gets the ascending list order of maximum value.
        /// </summary>
        /// <value>
        /// The ascending maximum value list.
        /// </value>
        public static List<YAxisScaleReflex> AscendingMaximumValueList
        {
            get { return ascendingMaximumValueList; }
        }

        /// <summary>
        /// Gets the index of the scale associated with the maximum value stored in the maxScaled variable.
        /// </summary>
        /// <param name="max">Max scaled value.</param>
        /// <returns>The index for the <see cref="YAxisScaleReflex"/> class.</returns>
        public static int GetScaleIndex(double max)
        {
            double maxScaled = YAxisScaleReflex.DefaultValue.MaximumValue;

            // All reflex maxima are at most 0.8, so the 0.5 tolerance is wider than most gaps
            // between them. The closest scale within it is therefore taken. For example, a max of 0.3
            // matches Scale6 at 0.32, not Scale0 at 0.04.
            foreach (YAxisScaleReflex scale in YAxisScaleReflex.Values.Where(scale => System.Math.Abs(scale.MaximumValue - max) < 0.5).OrderBy(scale => System.Math.Abs(scale.MaximumValue - max)))
            {
                maxScaled = scale.MaximumValue;
                break;
            }

            // The index is looked up by maximum within 0.01 in declaration order, so it lands on
            // the first scale with that maximum. It is -1 only if no scale has a maximum within
            // 0.01 of the chosen value.
            return Enumeration<YAxisScaleReflex>.Values.ToList().FindIndex(x => System.Math.Abs(x.MaximumValue - maxScaled) < 0.01);
        }
    }
}
