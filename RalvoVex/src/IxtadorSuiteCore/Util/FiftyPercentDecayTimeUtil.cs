using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Properties;
using System.Diagnostics.CodeAnalysis;
using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorSuiteCore.Util
{
    /// <summary>
    /// Utility for processing 50% Decay time edge cases from legacy data.
    /// </summary>
    public static class FiftyPercentDecayTimeUtil
    {
        // V7 python TS code sometime returns what is noted as an ERROR instead
        // of a legitimate reading that should be displayed as N/A.
        public const int ClassicDecayFiftyPercentPointNotFound = -2147483648;

        // And sometimes a far out value that is noted a -(pressure/2000).  Another
        // potential N/A?
        // Resolved -1 to N/A for now.
        public const int ClassicDecayFiftyPercentPointUnavailable = -1;

        // Analyzes minor aberrations in data structure, along with minor inconsistence between
        // V7 and Classic C++ to determine context dependent results for the 50% decay time
        // element of a decay object.
        //   Returns:
        //    -the formatted value if data indicates a valid existence
        //    -N/A if data indicates a reason the value should not or could not exist
        //    -DNT if reflex analysis indicates decay analysis was not possible, and discovery
        //     of the 50% decay time value (zero or empty DecayGraphData.Points for example) provide
        //     evidence of the same
        //    -empty if data is insufficient to qualify the value one of the other three possibilities.
        public static string GetFiftyPercentDecayTime(DecayTympanometry decay)
        {
            // Without a decay or its device there is nothing to qualify, so the result is empty.
            if (decay == null || decay.OriginatingDevice == null) {
                return string.Empty;
            }

            //classic section
            if (decay.OriginatingDevice.Equals(TympanometerTypes.TympStar))
            {
                // TympStar: null or -1 gives N/A, int.MinValue gives None and a positive value
                // gives the seconds. Zero or any other negative falls out of this block.
                if (decay.FiftyPercentDecayTime == null)
                {
                    return Resources.NAOnlyPhrase;
                }
                //  50% Decay NA
                else if (decay.FiftyPercentDecayTime.Value.Equals(ClassicDecayFiftyPercentPointUnavailable))
                {
                    return Resources.NAOnlyPhrase;
                }
                //  The V7 python V7 pascal code that TS is based on creates a 1123 second decay that should not exist
                //  to be returned from the HW.  We convert this into None for now.
                else if (decay.FiftyPercentDecayTime.Value.Equals(ClassicDecayFiftyPercentPointNotFound))
                {
                    return Resources.NonePhrase;
                }
                //  50% decay FOUND!
                else if (decay.FiftyPercentDecayTime.Value > 0)
                {
                    // F1 rounds to one decimal in the current culture, for example 2.46 seconds
                    // gives "2.5".
                    return decay.FiftyPercentDecayTime.Seconds.ToString("F1");
                }
            }

            //  Auto section
            if (decay.OriginatingDevice.Equals(TympanometerTypes.TympStarPro))
            {

                //  bugfixes for having a reflex result, we need more diagnostics/development time
                if (decay.ReflexResult != null)
                {
                    // TympStarPro: the reflex result is checked first. Could-not-test results give
                    // Not Tested whatever the time is. ERROR and NS only decide the text when the
                    // time is set and nonzero; otherwise the general rule below applies.
                    if (decay.ReflexResult.Equals(ReflexTestResults.CNTTNF) || decay.ReflexResult.Equals(ReflexTestResults.CNTITH))
                    {
                        return Resources.NotTestPhrase;
                    }
                    else if (decay.ReflexResult.Equals(ReflexTestResults.ERROR))
                    {
                        if (decay.FiftyPercentDecayTime != null && decay.FiftyPercentDecayTime.Value < 0)
                        {
                            return Resources.NotTestPhrase;
                        }
                    }
                    else if (decay.ReflexResult.Equals(ReflexTestResults.NS))
                    {
                        //reflex test - Not Seen
                        if (decay.FiftyPercentDecayTime != null && decay.FiftyPercentDecayTime.Value < 0)
                        {
                            return Resources.NonePhrase;
                        }
                        //  50% decay FOUND!
                        else if (decay.FiftyPercentDecayTime != null && decay.FiftyPercentDecayTime.Value > 0)
                        {
                            return decay.FiftyPercentDecayTime.Seconds.ToString("F1");
                        }
                    }
                }

                //  If we've made it this far, the normal G section will be hit.
                if (decay.FiftyPercentDecayTime == null || (decay.FiftyPercentDecayTime != null && (double.IsNaN(decay.FiftyPercentDecayTime.Value))))
                {
                    return string.Empty;
                }
                //  50% decay FOUND!
                else if (decay.FiftyPercentDecayTime != null && decay.FiftyPercentDecayTime.Value > 0)
                {
                    return decay.FiftyPercentDecayTime.Seconds.ToString("F1");
                }
            }

            return string.Empty;
        }
    }
}
