/*
 * Three lookup tables of constants, each keyed by the six frequencies 250, 500, 1000, 2000, 4000
 * and 8000. The static constructor fills them once, before any getter can run. Each getter scans
 * its table for an exact key and returns double.MinValue when nothing matches, so callers must
 * treat that value as "not found" and not as data.
 */
using System.Collections.Generic;

namespace AUDCommonCE
{
    public static class SIIConstance
    {
        private static readonly Dictionary<int, double> bandImportanceOctave = new Dictionary<int, double>();
        private static readonly Dictionary<int, double> vocalEffortNormalSpeech = new Dictionary<int, double>();
        private static readonly Dictionary<int, double> refInternalNoiseSpectrum = new Dictionary<int, double>();

        /// <summary>
        /// The static constructor runs before the first use of the class, so the getters never see
        /// an empty table. A repeated key in an Init method would make Dictionary.Add throw, and
        /// the type would fail to initialise.
        /// </summary>
        static SIIConstance()
        {
            InitiBandImportanceOctave();
            InitVocalEffortNormalSpeech();
            InitRefInternalNoiseSpectrum();
        }

        /// <summary>
        /// This is a linear scan over six entries, with the same result as an indexed lookup.
        /// GetRefInternalNoiseSpectrum(1000) returns -12.5, while 315 matches no key and returns
        /// double.MinValue.
        /// </summary>
        public static double GetRefInternalNoiseSpectrum(int frequency)
        {
            foreach (KeyValuePair<int, double> kpv in refInternalNoiseSpectrum)
            {
                if (kpv.Key == frequency)
                {
                    return kpv.Value;
                }
            }
            return double.MinValue;
        }

        /// <summary>
        /// Same exact-key scan: GetVocalEffort(2000) is 17.32, and any unlisted frequency gives
        /// double.MinValue.
        /// </summary>
        public static double GetVocalEffort(int frequency)
        {
            foreach (KeyValuePair<int, double> kpv in vocalEffortNormalSpeech)
            {
                if (kpv.Key == frequency)
                {
                    return kpv.Value;
                }
            }
            return double.MinValue;
        }

        public static double GetBandImportance(int frequency)
        {
            foreach (KeyValuePair<int, double> kpv in bandImportanceOctave)
            {
                if (kpv.Key == frequency)
                {
                    return kpv.Value;
                }
            }
            return double.MinValue;
        }


        private static void InitRefInternalNoiseSpectrum()
        {
            refInternalNoiseSpectrum.Add(250, -3.9);
            refInternalNoiseSpectrum.Add(500, -9.7);
            refInternalNoiseSpectrum.Add(1000, -12.5);
            refInternalNoiseSpectrum.Add(2000, -17.7);
            refInternalNoiseSpectrum.Add(4000, -25.9);
            refInternalNoiseSpectrum.Add(8000, -7.1);
        }

        private static void InitVocalEffortNormalSpeech()
        {
            vocalEffortNormalSpeech.Add(250, 34.75);
            vocalEffortNormalSpeech.Add(500, 34.27);
            vocalEffortNormalSpeech.Add(1000, 25.01);
            vocalEffortNormalSpeech.Add(2000, 17.32);
            vocalEffortNormalSpeech.Add(4000, 9.33);
            vocalEffortNormalSpeech.Add(8000, 1.13);
        }

        /// <summary>
        /// The six weights add up to exactly 1.0: 0.0617 + 0.1671 + 0.2373 + 0.2648 + 0.2142 +
        /// 0.0549. Changing one weight breaks that total.
        /// </summary>
        private static void InitiBandImportanceOctave()
        {
            bandImportanceOctave.Add(250, 0.0617);
            bandImportanceOctave.Add(500, 0.1671);
            bandImportanceOctave.Add(1000, 0.2373);
            bandImportanceOctave.Add(2000, 0.2648);
            bandImportanceOctave.Add(4000, 0.2142);
            bandImportanceOctave.Add(8000, 0.0549);
        }
    }
}
