/*
 * Level tables in dB and a rule that picks a masking level from a stimulus level.
 */
using System;

namespace EvnoVik.Helper
{
    public class IntensityLevels
    {
        public readonly int[] IntensityDBLevels = { -10, 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120 };
        public readonly int[] ACLevelRange = { -10, 120 };
        public readonly int[] BCLevelRange = { -10, 70 };
        public readonly int[] FFLevelRange = { -10, 110 };
        public readonly int NBNoiseLowerDownFromStimulusLevel = 15;
        public readonly int WBNoiseLowerDownFromStimulusLevel = 30;
        public readonly int[] MaskingDBLevels = { 10, 20, 30, 40 };

        public int GetValidMaskingLevel(int stimLevel)
        {
            // Masking sits 15 dB under the stimulus. Above 40 a random value from MaskingDBLevels
            // is picked, from 10 to 40 the value is kept, and below 10 it becomes -10; e.g.
            // stimulus 50 gives 35 and stimulus 20 gives -10.
            int result = stimLevel - NBNoiseLowerDownFromStimulusLevel;
            if (result > 40)
            {
                return Utilities.GetRandomValue(MaskingDBLevels);
            }
            return Math.Min(10, result) == 10 ? result : -10;
        }

        public int GetMaskingLevel(int stimLevel)
        {
            return GetValidMaskingLevel(stimLevel);
        }
    }
}
