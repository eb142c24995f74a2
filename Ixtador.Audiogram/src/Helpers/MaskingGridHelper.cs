using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;

namespace Ixtador.Audiogram.Helpers
{
    /// <summary>
    /// Lays the masking grid's columns under the audiogram's logarithmic frequency axis: each column
    /// is centred on its frequency, and neighbouring columns meet halfway (in octaves) between their
    /// frequencies, the first and last reaching the ends of the range.
    /// </summary>
    public static class MaskingGridHelper
    {
        /// <summary>
        /// Columns can be laid out once there are frequencies, a width and a positive, non-empty range.
        /// </summary>
        public static bool CanUpdateColumns(IEnumerable<double> displayFrequencies, double actualWidth, DoubleRange range)
        {
            return displayFrequencies != null && displayFrequencies.Any() && actualWidth > 0
                   && range != null && range.Minimum > 0 && range.Maximum > range.Minimum;
        }

        /// <summary>
        /// The width in pixels of each column, in the order of the frequencies (which must ascend);
        /// together they fill the actual width.
        /// </summary>
        public static IEnumerable<double> GetColumnWidths(IEnumerable<double> displayFrequencies, double actualWidth, DoubleRange range)
        {
            var octaves = displayFrequencies.Select(f => Math.Log(f / range.Minimum, 2)).ToList();
            var rangeOctaves = Math.Log(range.Maximum / range.Minimum, 2);

            var columnStart = 0.0;
            for (var i = 0; i < octaves.Count; i++)
            {
                var columnEnd = i + 1 < octaves.Count ? (octaves[i] + octaves[i + 1]) / 2 : rangeOctaves;
                yield return (columnEnd - columnStart) / rangeOctaves * actualWidth;
                columnStart = columnEnd;
            }
        }
    }
}
