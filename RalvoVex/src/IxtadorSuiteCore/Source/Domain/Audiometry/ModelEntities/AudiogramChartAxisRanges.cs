/*
 * Fixed axis ranges for audiogram and speech charts, and a choice of X and Y range by audiogram
 * format. Each call returns one of the shared static DoubleRange instances, not a new one.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using Ixtador.Audiogram.Helpers;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities
{
    public class AudiogramChartAxisRanges
    {
        public static readonly DoubleRange AudiogramYAxisStandardRange = new DoubleRange(-20, 130);
        public static readonly DoubleRange AudiogramYAxisHighRange = new DoubleRange(-30, 130);
        public static readonly DoubleRange AudiogramXAxisStandardRange = new DoubleRange(94, 11264);
        public static readonly DoubleRange AudiogramXAxisHighRange = new DoubleRange(7500, 21000);
        public static readonly DoubleRange AudiogramXAxisFullRange = new DoubleRange(94, 160000);

        /// <summary>
        /// The speech audiogram: presentation level in dB HL across, score in percent up.
        /// </summary>
        public static readonly DoubleRange SpeechXAxisRange = new DoubleRange(-10, 120);
        public static readonly DoubleRange SpeechYAxisRange = new DoubleRange(0, 100);

        /// <summary>
        /// StandardFrequency and LowFrequency give 94..11264, HighFrequency gives 7500..21000, and
        /// any other format falls through to the full 94..160000.
        /// </summary>
        public static DoubleRange XAxisRange(AudiogramFormat format)
        {
            if (ObjectUtil.EqualsOneOf(format, AudiogramFormat.StandardFrequency, AudiogramFormat.LowFrequency))
            {
                // The same mutable object goes to every caller, so setting Minimum or Maximum on
                // the result changes it for all later callers.
                return AudiogramXAxisStandardRange;
            }
            if (format.Equals(AudiogramFormat.HighFrequency))
            {
                return AudiogramXAxisHighRange;
            }
            return AudiogramXAxisFullRange;
        }

        /// <summary>
        /// Only StandardFrequency and LowFrequency get -20..130; every other format, HighFrequency
        /// included, gets -30..130.
        /// </summary>
        public static DoubleRange YAxisRange(AudiogramFormat audiogramFormat)
        {
            if (ObjectUtil.EqualsOneOf(audiogramFormat, AudiogramFormat.StandardFrequency, AudiogramFormat.LowFrequency))
            {
                return AudiogramYAxisStandardRange;
            }
            return AudiogramYAxisHighRange;
        }
    }
}
