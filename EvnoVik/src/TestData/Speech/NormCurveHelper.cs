/*
 * Reads the four speech norm curves (phone and free field, single and multi) from session settings
 * and turns them into plain intensity/percentage points. A null settings object or null curve set
 * gives false or an empty sequence instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
    public static class NormCurveHelper
    {
        public static bool HasCurveData(AudSessionAudSettings audSettings)
        {
            // A curve counts when any point in it has an intensity of at least -10 and a positive
            // percentage. The comparison with true turns the null from missing settings or a
            // missing curve set into false.
            return audSettings?.SpeechNormCurves?.PhoneMultiCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true ||
                    audSettings?.SpeechNormCurves?.PhoneSingleCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true ||
                    audSettings?.SpeechNormCurves?.FFMultiCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true ||
                    audSettings?.SpeechNormCurves?.FFSingleCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true;
        }

        public static IEnumerable<NormCurveData> GetPhoneSingleCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.PhoneSingleCurve);
        }

        public static IEnumerable<NormCurveData> GetPhoneMultiCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.PhoneMultiCurve);
        }

        public static IEnumerable<NormCurveData> GetFreeFieldSingleCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.FFSingleCurve);
        }

        public static IEnumerable<NormCurveData> GetFreeFieldMultiCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.FFMultiCurve);
        }

        /// <summary>
        /// Copies points in list order and stops at the first point below -10 instead of skipping
        /// it, so intensities 0, 10, -20, 30 give only the first two points. A curve whose first
        /// point is below -10 therefore comes back empty, even when HasCurveData reports data for
        /// it.
        /// </summary>
        private static IEnumerable<NormCurveData> GetCurveData(List<NormCurveDataTypeXYData> sessionCurve)
        {
            List<NormCurveData> result = new List<NormCurveData>();
            if (sessionCurve == null)
            {
                return result;
            }

            foreach (var point in sessionCurve)
            {
                if (point.Intensity < -10)
                {
                    break;
                }

                result.Add(new NormCurveData(point.Intensity, point.Percentage));
            }

            return result;
        }
    }
    /// <summary>
    /// X holds the intensity and Y the percentage, as GetCurveData fills them.
    /// </summary>
    public struct NormCurveData
    {
        public NormCurveData(double x, double y)
        {
            X = x;
            Y = y;
        }
        public double X { get; }
        public double Y { get; }
    }
}
