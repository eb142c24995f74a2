/*
 * Computes an SII value for one ear from the levels at six frequencies, 250 to 8000 Hz. The
 * constructor fills three tables keyed by those frequencies. CalculateSII gathers points through
 * the base-class AC query, which must return at least five; ProcessPointsForSiiCalculation turns
 * them into frequency-level pairs and supplies one missing frequency. DoSIICalculation then sums
 * band importance times audibility per frequency. double.MinValue marks a failed calculation,
 * which the converter subclass reports as -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Queries;

namespace EvnoVik.ModelData.PureTone
{
    /// <summary>
    /// A pair of doubles; in this file X is a frequency in Hz and Y a level.
    /// </summary>
    public struct XYPoint
    {
        public double X;
        public double Y;

        public XYPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return String.Format("({0:0.00},{1:0.00})", X, Y);
        }

        /// <summary>
        /// NullPoint uses negative infinity and InvalidPoint uses NaN, so the two can be told
        /// apart; a NaN coordinate never equals itself in numeric comparisons.
        /// </summary>
        public static XYPoint NullPoint = new XYPoint() { X = double.NegativeInfinity, Y = double.NegativeInfinity };
        public static XYPoint InvalidPoint = new XYPoint() { X = double.NaN, Y = double.NaN };
    }

    public class SIICalculator : Calculator
    {
        public static List<int> SiiUsedFrequencies
        {
            get
            {
                // Returns the shared static list itself, so changes made through it reach every
                // instance and the subclass.
                return siiUsedFrequencies;
            }
        }
        protected static readonly List<int> siiUsedFrequencies = new List<int> { 250, 500, 1000, 2000, 4000, 8000 };
        /// <summary>
        /// Five of the six frequencies are enough; the sixth is filled in by
        /// ProcessPointsForSiiCalculation.
        /// </summary>
        private const int MinCount = 5;
        private readonly Dictionary<int, double> bandImportanceOctave = new Dictionary<int, double>();
        private readonly Dictionary<int, double> vocalEffortNormalSpeech = new Dictionary<int, double>();
        private readonly Dictionary<int, double> refInternalNoiseSpectrum = new Dictionary<int, double>();

        public SIICalculator(PureToneDataPureToneTest hlTest) : base(hlTest)
        {
            InitiBandImportanceOctave();
            InitVocalEffortNormalSpeech();
            InitRefInternalNoiseSpectrum();
        }

        public double GetRefInternalNoiseSpectrum(int frequency)
        {
            // Linear lookup; a frequency not in the table yields double.MinValue, as in the two
            // getters below.
            foreach (KeyValuePair<int, double> kvp in refInternalNoiseSpectrum)
            {
                if (kvp.Key == frequency)
                {
                    return kvp.Value;
                }
            }
            return double.MinValue;
        }

        public double GetVocalEffort(int frequency)
        {
            foreach (KeyValuePair<int, double> kvp in vocalEffortNormalSpeech)
            {
                if (kvp.Key == frequency)
                {
                    return kvp.Value;
                }
            }
            return double.MinValue;
        }

        public double GetBandImportance(int frequency)
        {
            foreach (KeyValuePair<int, double> kvp in bandImportanceOctave)
            {
                if (kvp.Key == frequency)
                {
                    return kvp.Value;
                }
            }
            return double.MinValue;
        }

        protected bool SiiCiteria(int pointCount)
        {
            return pointCount >= MinCount;
        }

        private bool GetPointsForSiiCalculation(EarSide earSide, IEnumerable<int> freqList, out List<AudTonePointRecord> results)
        {
            Predicate<int> criteria = SiiCiteria;
            return GetPointsForACCalculation(earSide, freqList, criteria, out results);
        }

        public double CalculateSII(EarSide earSide)
        {
            double sii = double.MinValue;
            List<AudTonePointRecord> results = null;
            // When fewer than five points qualify, the initial double.MinValue is returned.
            if (GetPointsForSiiCalculation(earSide, siiUsedFrequencies, out results))
            {
                List<XYPoint> listHTL = ProcessPointsForSiiCalculation(results);
                sii = DoSIICalculation(listHTL, null);
            }
            return sii;
        }

        protected List<XYPoint> ProcessPointsForSiiCalculation(List<AudTonePointRecord> results)
        {
            List<XYPoint> listHTL = new List<XYPoint>();
            foreach (AudTonePointRecord point in results)
            {
                XYPoint ttl = new XYPoint(point.StimulusFrequency, point.StimulusLevel);
                listHTL.Add(ttl);
            }
            // With exactly five points, this relies on them being at distinct frequencies from
            // siiUsedFrequencies, so that one frequency is missing and both its neighbours exist.
            if (results.Count == MinCount)
            {
                int missingFreq = siiUsedFrequencies.FirstOrDefault(f => !results.Select(r => r.StimulusFrequency).Contains(f));
                XYPoint missingPoint;
                // Edge frequencies copy their single neighbour: a missing 250 takes the 500 Hz
                // level and a missing 8000 takes the 4000 Hz level.
                if (missingFreq == 250)
                {
                    missingPoint = new XYPoint(missingFreq, results.FirstOrDefault(r => r.StimulusFrequency == 500).StimulusLevel);
                }
                else if (missingFreq == 8000)
                {
                    missingPoint = new XYPoint(missingFreq, results.FirstOrDefault(r => r.StimulusFrequency == 4000).StimulusLevel);
                }
                else
                {
                    int missingFreqIndex = siiUsedFrequencies.IndexOf(missingFreq);
                    AudTonePointRecord point1 = results.FirstOrDefault(r => r.StimulusFrequency == siiUsedFrequencies.ElementAt(missingFreqIndex - 1));
                    AudTonePointRecord point2 = results.FirstOrDefault(r => r.StimulusFrequency == siiUsedFrequencies.ElementAt(missingFreqIndex + 1));
                    // Inner frequencies take the neighbour mean, rounded to an integer with
                    // Math.Round's default to-even rule: 30 and 35 give 32.5, which becomes 32.
                    double missingPointLevelValue = Math.Round((point1.StimulusLevel + point2.StimulusLevel) / 2.0);
                    missingPoint = new XYPoint(missingFreq, missingPointLevelValue);
                }
                // The filled point is appended last, so the list is not in frequency order.
                // DoSIICalculation looks up each table by the point's own X, so the order does not
                // change the result when listNS is null.
                listHTL.Add(missingPoint);
            }
            return listHTL;
        }

        protected double DoSIICalculation(List<XYPoint> listHTL, List<XYPoint> listNS)
        {
            // Returns 0 when either list is given but empty.
            if ((listHTL != null && listHTL.Count <= 0) || (listNS != null && listNS.Count <= 0))
            {
                return 0;
            }
            double[] i_bi = new double[listHTL.Count];
            double[] i_vih = new double[listHTL.Count];
            double[] i_nm = new double[listHTL.Count];
            int index = 0;
            foreach (XYPoint point in listHTL)
            {
                double ival = GetBandImportance((int)point.X);
                i_bi[index] = ival;
                ival = GetVocalEffort((int)point.X);
                i_vih[index] = ival;
                ival = GetRefInternalNoiseSpectrum((int)point.X);
                i_nm[index] = ival;
                index++;
            }
            List<XYPoint> listNoise = new List<XYPoint>();
            int Nf = listHTL.Count;
            // Without listNS, the vocal-effort values fill the Y slot for each point. A supplied
            // listNS must have at least listHTL.Count entries, in the same order as listHTL.
            if (listNS == null || listNS.Count <= 0)
            {
                for (int i = 0; i < Nf; i++)
                {
                    listNoise.Add(new XYPoint(0, i_vih[i]));
                }
            }
            else
            {
                listNoise = listNS;
            }
            double[] i_audibility = new double[Nf];
            double[] i_DIaud = new double[Nf];
            double[] i_DIValid = new double[Nf];
            double siiValue = 0, di_Max = 15, di_min = -15;
            // Always 1.0, so each band contributes its importance times its audibility.
            double i_DIVal = Math.Min(1.0, 1.0625);
            for (int i = 0; i < Nf; i++)
            {
                // Maps the margin Y - (level + internal noise) from -15..15 onto 0..1 and clamps
                // it. For example, 2000 Hz at 40 dB gives 17.32 - (40 - 17.7) = -4.98, then (-4.98
                // + 15) / 30 = 0.334, and times 0.2648 that is about 0.0884.
                i_audibility[i] = Math.Max(0, Math.Min(1, (listNoise[i].Y - (listHTL[i].Y + i_nm[i]) - di_min) / (di_Max - di_min)));
                i_DIValid[i] = i_DIVal;
                i_DIaud[i] = i_DIValid[i] * i_audibility[i];
                siiValue += i_bi[i] * i_DIaud[i];
            }
            return Math.Round(siiValue, 4);
        }

        private void InitRefInternalNoiseSpectrum()
        {
            refInternalNoiseSpectrum.Add(250, -3.9);
            refInternalNoiseSpectrum.Add(500, -9.7);
            refInternalNoiseSpectrum.Add(1000, -12.5);
            refInternalNoiseSpectrum.Add(2000, -17.7);
            refInternalNoiseSpectrum.Add(4000, -25.9);
            refInternalNoiseSpectrum.Add(8000, -7.1);
        }

        private void InitVocalEffortNormalSpeech()
        {
            vocalEffortNormalSpeech.Add(250, 34.75);
            vocalEffortNormalSpeech.Add(500, 34.27);
            vocalEffortNormalSpeech.Add(1000, 25.01);
            vocalEffortNormalSpeech.Add(2000, 17.32);
            vocalEffortNormalSpeech.Add(4000, 9.33);
            vocalEffortNormalSpeech.Add(8000, 1.13);
        }

        private void InitiBandImportanceOctave()
        {
            // The six band importances sum to exactly 1.0000, so with the six tabled frequencies
            // the result runs from 0 at no audibility to 1 when every band is fully audible.
            bandImportanceOctave.Add(250, 0.0617);
            bandImportanceOctave.Add(500, 0.1671);
            bandImportanceOctave.Add(1000, 0.2373);
            bandImportanceOctave.Add(2000, 0.2648);
            bandImportanceOctave.Add(4000, 0.2142);
            bandImportanceOctave.Add(8000, 0.0549);
        }
    }

    /// <summary>
    /// Variant that gathers points through the base-class DifferentDB query with the forNormalDB
    /// flag and the same at-least-five rule.
    /// </summary>
    public class SIICalculatorForConverter : SIICalculator
    {
        public SIICalculatorForConverter(PureToneDataPureToneTest hlTest) : base(hlTest)
        {
        }

        public double CalculateSII(EarSide earSide, bool forNormalDB)
        {
            double sii = double.MinValue;
            List<AudTonePointRecord> results = null;
            Predicate<int> criteria = SiiCiteria;
            if (GetPointsForACPtaCalculationDifferentDB(earSide, SiiUsedFrequencies, forNormalDB, criteria, out results))
            {
                List<XYPoint> listHTL = ProcessPointsForSiiCalculation(results);
                sii = DoSIICalculation(listHTL, null);
            }
            // DoSIICalculation cannot go below 0 for tabled frequencies, so a negative value here
            // is the double.MinValue failure marker, reported as -1.
            if (sii < 0)
            {
                return -1;
            }
            return sii;
        }
    }
}
