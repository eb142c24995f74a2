/*
 * Computes weighted pure-tone averages for one ear of a pure-tone test, for air conduction and for
 * bone conduction at mastoid or forehead. The constructor fixes the frequency lists and weights.
 * Each Calculate method gathers points through base-class helpers, passing a predicate that
 * demands exactly one point per configured frequency, and hands them to DoPTACalculation. That
 * method sorts by frequency, multiplies each level by the weight at the same position, divides by
 * the weight sum and rounds to two decimals. double.MinValue means no average could be formed; the
 * nested converter class reports -1 instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.ModelData.PureTone;
using EvnoVik.Queries;

namespace EvnoVik.ModelData.PureTone
{
    public class PTACalculator : Calculator
    {
        private bool isBCMastoid = true;
        public PTACalculator(PureToneDataPureToneTest hlTest, IEnumerable<int> acPtaFreq, List<double> ptaAcWeightingFactors,
                             IEnumerable<int> bcPtaFreg, List<double> PtaBcWeightingFactors, bool isBcMastoid) : base(hlTest)
        {
            HLTest = hlTest;
            ACPtaFreq = acPtaFreq;
            ACPtaWeightingFactors = ptaAcWeightingFactors;
            BCPtaFreq = bcPtaFreg;
            BCPtaWeightingFactors = PtaBcWeightingFactors;
            isBCMastoid = isBcMastoid;
        }
        private IEnumerable<int> ACPtaFreq { get; set; }
        private List<double> ACPtaWeightingFactors { get; set; }
        private IEnumerable<int> BCPtaFreq { get; set; }
        private List<double> BCPtaWeightingFactors { get; set; }
        /// <summary>
        /// The point count must equal the number of configured frequencies exactly; e.g. four AC
        /// frequencies need four points.
        /// </summary>
        private bool ACPtaCriteria(int pointCount)
        {
            return pointCount == ACPtaFreq.Count();
        }
        private bool BCPtaCriteria(int pointCount)
        {
            return pointCount == BCPtaFreq.Count();
        }

        public double CalculateACPTA(EarSide earSide)
        {
            List<AudTonePointRecord> results = null;
            double pta = double.MinValue;
            // When the points fail the criteria, the initial double.MinValue is returned.
            if (GetPointsForACPtaCalculation(earSide, ACPtaFreq, out results))
            {
                pta = DoPTACalculation(results);
            }
            return pta;
        }

        /// <summary>
        /// Passes null for the bone-conduction frequencies and weights and true for the mastoid
        /// flag, so it carries air-conduction settings only.
        /// </summary>
        public class ACPTACalculatorForConverter : PTACalculator
        {
            public ACPTACalculatorForConverter(PureToneDataPureToneTest hlTest, IEnumerable<int> acPtaFreq, List<double> acPtaFreqWeights)
                : base(hlTest, acPtaFreq, acPtaFreqWeights, null, null, true)
            {
            }

            public double CalculateACPTA(EarSide earSide, bool forNormalDB)
            {
                List<AudTonePointRecord> results = null;
                double tmp = double.MinValue;
                Predicate<int> criteria = ACPtaCriteria;
                if (GetPointsForACPtaCalculationDifferentDB(earSide, ACPtaFreq, forNormalDB, criteria, out results))
                {
                    tmp = DoPTACalculation(results);
                }
                // Any negative value becomes -1: both the double.MinValue failure value and a
                // genuine average below 0, such as -2.5 from levels of -10 and 5 with equal
                // weights.
                if (tmp < 0)
                {
                    return -1;
                }
                return tmp;
            }
        }

        public double CalculateBCPTA(EarSide earSide)
        {
            List<AudTonePointRecord> results = null;
            List<AudTonePointRecord> results1 = null;
            double pta = double.MinValue;
            // Both sets are always fetched, but the constructor flag alone picks which one counts.
            // There is no fallback, so with the flag set and only forehead points present the
            // result stays double.MinValue.
            bool isBCMastoidExisted = GetBCMastoidOrForeheadPointsForPtaCalculation(SymbolConductionTypes.BC, earSide, BCPtaFreq, out results);
            bool isBCForeheadExisted = GetBCMastoidOrForeheadPointsForPtaCalculation(SymbolConductionTypes.BCForehead, earSide, BCPtaFreq, out results1);
            if (isBCMastoid && isBCMastoidExisted)
            {
                pta = DoPTACalculation(results);
            }
            else if (!isBCMastoid && isBCForeheadExisted)
            {
                pta = DoPTACalculation(results1);
            }
            return pta;
        }

        public double CalculateBCPTA0(EarSide earSide)
        {
            List<AudTonePointRecord> results = null;
            double pta = double.MinValue;
            // Unlike CalculateBCPTA, this ignores the constructor flag and lets the overload below
            // choose mastoid or forehead points.
            if (GetPointsForBCPtaCalculation(earSide, BCPtaFreq, out results))
            {
                pta = DoPTACalculation(results);
            }
            return pta;
        }

        private double DoPTACalculation(List<AudTonePointRecord> points)
        {
            double total = 0;
            double pta = double.MinValue;
            double ptaWeight = 1.0;
            bool isACPoint = true;
            double curStimWeightingFactor = 1.0;
            if (points == null || !points.Any())
            {
                return pta;
            }
            // Sorting makes the position of each point match its weight, so both weight lists must
            // be given in ascending frequency order.
            points = points.OrderBy(i => i.StimulusFrequency).ToList();
            foreach (AudTonePointRecord point in points)
            {
                int ptaPointIndex = points.IndexOf(point);
                // Air and sound-field points use the AC weights; every other conduction type uses
                // the BC weights.
                if (point.IsACConduction || point.IsFFConduction)
                {
                    isACPoint = true;
                    // More points than weights stops the calculation with double.MinValue; an
                    // empty weight list does the same at the first point.
                    if (ptaPointIndex >= ACPtaWeightingFactors.Count)
                    {
                        return pta;
                    }
                    if (ACPtaWeightingFactors != null && ACPtaWeightingFactors.Count > 0)
                    {
                        curStimWeightingFactor = ACPtaWeightingFactors.ElementAt(ptaPointIndex);
                    }
                    total += point.StimulusLevel * curStimWeightingFactor;
                }
                else
                {
                    isACPoint = false;
                    if (ptaPointIndex >= BCPtaWeightingFactors.Count)
                    {
                        return pta;
                    }
                    if (BCPtaWeightingFactors != null && BCPtaWeightingFactors.Count > 0)
                    {
                        curStimWeightingFactor = BCPtaWeightingFactors.ElementAt(ptaPointIndex);
                    }
                    total += point.StimulusLevel * curStimWeightingFactor;
                }
            }
            // The divisor is the full sum of the weight list chosen by the last point's type; e.g.
            // levels 10, 30, 40 with weights 1, 2, 1 give (10 + 60 + 40) / 4 = 27.5.
            ptaWeight = isACPoint ? ACPtaWeightingFactors.Sum() : BCPtaWeightingFactors.Sum();
            total /= ptaWeight;
            return Math.Round(total, 2);
        }

        /// <summary>
        /// Get points for the PTA calculation|| PTA(BC,Mastoid) PTA(BC,Forehead)
        /// </summary>
        private IEnumerable<AudTonePointRecord> GetPointsForBCPtaCalculation(EarSide earSide)
        {
            // Returns null when the query returns null; otherwise the Where below is deferred and
            // runs when callers call ToList.
            var points = QueryComponent.GetOneSideStardardHzPointsFromPureToneTest(HLTest, earSide, true);
            if (points == null)
            {
                return null;
            }
            return points.Where(p => p != null && p.TonePointStatus == PointStatus.Normal && !p.Wrapper.Condition.ApplyBilateralLogic && !p.VibroTactile);
        }

        private bool GetPointsForACPtaCalculation(EarSide earSide, IEnumerable<int> freqList, out List<AudTonePointRecord> results)
        {
            Predicate<int> criteria = ACPtaCriteria;
            return GetPointsForACCalculation(earSide, freqList, criteria, out results);
        }

        private bool GetBCMastoidOrForeheadPointsForPtaCalculation(SymbolConductionTypes bcConductionTypes, EarSide earSide, IEnumerable<int> freqList, out List<AudTonePointRecord> results)
        {
            // No usable points at all gives false with null results.
            var list = GetPointsForBCPtaCalculation(earSide)?.ToList();
            if (list == null || !list.Any())
            {
                results = null;
                return false;
            }
            // Narrowed to one conduction type and the requested frequencies before the base class
            // checks the count with BCPtaCriteria.
            results = list?.Where(p => p.ConductionType == bcConductionTypes
                                    && freqList.Contains(p.StimulusFrequency)).ToList();
            Predicate<int> criteria = BCPtaCriteria;
            return FilterOutUnmaskedPointsInTheSameFreq(results, criteria);
        }

        private bool GetPointsForBCPtaCalculation(EarSide earSide, IEnumerable<int> freqList, out List<AudTonePointRecord> results)
        {
            var list = GetPointsForBCPtaCalculation(earSide)?.ToList();
            if (list == null || !list.Any())
            {
                results = null;
                return false;
            }
            IEnumerable<AudTonePointRecord> ptaPointsMastoid = list?.Where(p => p.ConductionType == SymbolConductionTypes.BC);
            // Mastoid is chosen when any mastoid point exists at any frequency, before the
            // frequency filter. For example, a lone mastoid point outside freqList leaves results
            // empty and forehead points unused.
            if (ptaPointsMastoid == null || !ptaPointsMastoid.Any())
            {
                results = list?.Where(p => p.ConductionType == SymbolConductionTypes.BCForehead
                                      && freqList.Contains(p.StimulusFrequency)).ToList();
            }
            else
            {
                results = ptaPointsMastoid?.Where(p => freqList.Contains(p.StimulusFrequency))?.ToList();
            }
            Predicate<int> criteria = BCPtaCriteria;
            return FilterOutUnmaskedPointsInTheSameFreq(results, criteria);
        }
    }
}
