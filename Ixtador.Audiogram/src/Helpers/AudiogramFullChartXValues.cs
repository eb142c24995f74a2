using System.Collections.Generic;

namespace Ixtador.Audiogram.Helpers
{
    /// <summary>
    /// The full-frequency audiogram shows 125 Hz to 20 kHz on one logarithmic axis (94 to 160000):
    /// up to 8 kHz a frequency stands at its own value, and above it each step of the high-frequency
    /// scale (8, 10, 12.5, 16 and 20 kHz) gets an octave of its own, the frequencies between them
    /// placed in proportion (in octaves) within their step.
    /// </summary>
    public static class AudiogramFullChartXValues
    {
        /// <summary>
        /// The axis position of each frequency of the full-frequency chart.
        /// </summary>
        public static readonly IReadOnlyDictionary<int, int> LogicalToDisplayGridLines = new Dictionary<int, int>
        {
            { 125, 125 },
            { 250, 250 },
            { 500, 500 },
            { 750, 750 },
            { 1000, 1000 },
            { 1500, 1500 },
            { 2000, 2000 },
            { 3000, 3000 },
            { 4000, 4000 },
            { 6000, 6000 },
            { 8000, 8000 },
            { 9000, 11534 },
            { 10000, 16000 },
            { 11200, 22751 },
            { 12500, 32000 },
            { 14000, 43989 },
            { 16000, 64000 },
            { 18000, 92273 },
            { 20000, 128000 },
        };
    }
}
