/*
 * Derives array sizes and feature flags for the stored reflex and baseline data from one format
 * version number, so readers such as ProbeSpecificResults.Read know how many values to consume.
 * Noise is switched off, so the noise count is zero and every tone count below works out to 4 or
 * 5.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public class DataFormatVersionInfo
    {
        private const int OriginalNoOfStapLevels = 4;
        private const int OriginalNumberOfSamples = 25;
        private const int OriginalTotalReflexToneCount = 5;

        /// <summary>
        /// Set only by the constructor here; every property recomputes from it on each read, so
        /// changing it changes all derived sizes.
        /// </summary>
        public int version;

        public int NO_OF_STAP_LEVELS { get { return OriginalNoOfStapLevels;} }
        public int NO_OF_STORED_REFLEX_SAMPLES_PER_TRACE { get { return OriginalNumberOfSamples; } }


        public int NUMBER_OF_REFLEX_PURE_TONES { get { return 4; } }

        public int NUMBER_OF_REFLEX_NOISE_SIGNALS { get { return USE_NOISE ? 1 : 0; } }

        public DataFormatVersionInfo(int version) { this.version = version; }
        public bool USE_CONTRA { get { return version == 12 || version == 14; } }
        public bool OkToShow1KGradient { get { return version == 15 || version == 14; } }

        public int NUM_REFLEX_MODES { get { return USE_CONTRA ? 2 : 1;} }

        public int REFLEX_TONES
        {
            get
            {
                // With USE_NOISE false, versions 12 and up get 4 from either branch, and older
                // versions get 5 from TOTAL_NO_OF_REFLEX_TONES.
                if (version >= 13)
                {
                    return USE_NOISE ? TOTAL_NO_OF_REFLEX_TONES : AVAILABLE_REFLEX_TONES;
                }
                if (version >= 12)
                {
                    return AVAILABLE_REFLEX_TONES;
                }
                return TOTAL_NO_OF_REFLEX_TONES;
            }
        }

        public int TOTAL_NO_OF_REFLEX_TONES
        {
            get
            {
                if (version >= 13)
                {
                    return NUMBER_OF_REFLEX_PURE_TONES + NUMBER_OF_REFLEX_NOISE_SIGNALS;
                }
                return OriginalTotalReflexToneCount;
            }
        }
        public int AVAILABLE_REFLEX_TONES
        {
            get
            {
                return !USE_NOISE ? NUMBER_OF_REFLEX_PURE_TONES : TOTAL_NO_OF_REFLEX_TONES;
            }
        }

        public bool USE_NOISE { get { return false; } }
        public bool DISPLAY_REFLEX_THRESHOLD { get { return version == 15 || version == 14; } }

        /// <summary>
        /// TOTAL_NO_OF_REFLEX_TONES is 4 or 5 and never below 4, so this yields
        /// AVAILABLE_REFLEX_TONES, which is 4.
        /// </summary>
        public int NUMBER_OF_REFLEX_TRACES { get { return TOTAL_NO_OF_REFLEX_TONES < NO_OF_STAP_LEVELS ? NO_OF_STAP_LEVELS : AVAILABLE_REFLEX_TONES; } }

        public int NUM_BASELINE_MODES
        {
            get
            {
                if (!USE_1000HZ)
                {
                    return 1;
                }
                return 5;
            }
        }

        /// <summary>
        /// True for every version except 13, so version 13 gets one baseline mode and all others
        /// get five.
        /// </summary>
        public bool USE_1000HZ
        {
            get
            {
                return !(version == 13);
            }
        }
    }
}
