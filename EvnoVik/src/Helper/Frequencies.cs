/*
 * Holds fixed frequency grids in Hz and answers membership questions against them. Each lookup
 * scans the chosen array linearly, so a value counts only if it matches an entry exactly.
 */
using System.Linq;

namespace EvnoVik.Helper
{
    public class Frequencies
    {
        public readonly int MaxFreqForFM = 18000;
        public readonly int[] NormalRange = { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };
        public readonly int[] HighRange = { 8000, 9000, 10000, 11200, 12500, 14000, 16000, 18000, 20000 };
        /// <summary>
        /// NormalRange followed by the rest of HighRange, with 8000 kept once; its index order is
        /// the node numbering used by GetFrequencyNodeDefaultGridMeasurement.
        /// </summary>
        public readonly int[] FullRange = { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000, 9000, 10000, 11200, 12500, 14000, 16000, 18000, 20000 };
        public readonly int[] TENFreqRange = { 500, 750, 1000, 1500, 2000, 3000, 4000 };
        public readonly int[] PrimaryFrequencies = { 125, 250, 500, 1000, 2000, 4000, 8000, 10000, 12500, 16000, 20000 };
        /// <summary>
        /// Two-element arrays such as this one hold a lower and an upper value, lowest first.
        /// </summary>
        public readonly int[] PhoneFreqRange = { 125, 12000 };
        public readonly int[] HFPhoneFreqRange = { 125, 20000 };
        public readonly int[] InsertPhoneFreqRange = { 125, 8000 };
        public readonly int[] BoneFreqRange = { 250, 8000 };
        public readonly int[] FFFreqRange = { 125, 8000 };
        public readonly int[] TENTestRange = { 500, 4000 };

        public bool IsPrimaryFrequency(int freq)
        {
            return PrimaryFrequencies.Contains(freq);
        }

        public bool IsStandardHzFrequency(int freq)
        {
            return FullRange.Contains(freq);
        }

        public bool IsMaxFreqForFM(int freq)
        {
            return freq == MaxFreqForFM;
        }

        /// <summary>
        /// The node of a frequency on the default (standard Hz) grid, or -1 when the frequency is
        /// not on it.
        /// </summary>
        public int GetFrequencyNodeDefaultGridMeasurement(int freq)
        {
            // Indexes count from 125 Hz at 0, so 1000 Hz gives 4 and 20000 Hz gives 18.
            return System.Array.IndexOf(FullRange, freq);
        }
    }
}
