/*
 * Picks one ear's tone points from a pure tone test for hearing-level calculations.
 * GetPointsForCalculation takes air-conduction points and falls back to unaided sound-field points
 * when none exist. The AC and PTA helpers then keep points at the requested frequencies and let a
 * caller predicate judge how many distinct frequencies remain. When the predicate passes, one
 * unmasked point is dropped at each frequency that has several points. The PTA variant first
 * splits the points into a normal set and a high-frequency set.
 */
namespace EvnoVik.ModelData.PureTone
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using EvnoVik.Helper;
    using EvnoVik.Queries;

    using QueryComponent = EvnoVik.Queries.QueryComponent;

    /// <summary>
    /// ModelData for calculate hl values
    /// </summary>
    public class Calculator
    {
        public Calculator(PureToneDataPureToneTest hlTest)
        {
            HLTest = hlTest;
        }
        /// <summary>
        /// Set only by the constructor and read by every point query in this class.
        /// </summary>
        protected PureToneDataPureToneTest HLTest { get; set; }

        protected IEnumerable<AudTonePointRecord> GetPointsForCalculation(EarSide earSide)
        {
            IEnumerable<AudTonePointRecord> oneSidePoints = QueryComponent.GetOneSideStardardHzPointsFromPureToneTest(HLTest, earSide, true);
            // Keeps non-null air-conduction points with Normal status that are not vibrotactile.
            // With none, the fallback keeps unaided sound-field points that are unmasked with
            // NonTestEarOccluded status, or masked with Normal status.
            IEnumerable<AudTonePointRecord> points = oneSidePoints != null ? oneSidePoints.Where(p => p != null && p.IsACConduction && p.TonePointStatus == PointStatus.Normal && !p.VibroTactile).ToList() : null;
            //filter vibro tractile. will not use in calculation
            if (points != null && points.Any())
                points = points.Where(i => i.TonePointStatus == PointStatus.Normal && !i.VibroTactile);

            else
                points = oneSidePoints != null ? oneSidePoints.Where(p => p != null && p.ConductionType.IsUnaidedFFConduction() &&
                    ((!p.MaskingLevelSpecified && p.TonePointStatus == PointStatus.NonTestEarOccluded) ||
                    (p.MaskingLevelSpecified && p.TonePointStatus == PointStatus.Normal))) : null;

            // Null when the test query gives null; the fallback branch returns a deferred query.
            return points;
        }

        protected bool GetPointsForACCalculation(EarSide earSide, IEnumerable<int> freqList,
            Predicate<int> pred, out List<AudTonePointRecord> results)
        {
            return DoGetPointsForAcCalculation(GetPointsForCalculation(earSide), freqList, pred, out results);
        }

        public bool DoGetPointsForAcCalculation(IEnumerable<AudTonePointRecord> oneSidePoints, IEnumerable<int> freqList,
            Predicate<int> pred, out List<AudTonePointRecord> results)
        {
            // Null or empty input yields null results and false, so callers must check the return
            // value before using results.
            if (oneSidePoints == null || !oneSidePoints.Any())
            {
                results = null;
                return false;
            }

            // With freqList {500, 1000, 2000}, a point at 750 Hz is dropped and points at 1000 Hz
            // are kept.
            results = oneSidePoints.Where(p => freqList.Contains(p.StimulusFrequency)).ToList();

            return FilterOutUnmaskedPointsInTheSameFreq(results, pred);
        }

        //If masked in same freq, then remove not masked points's vaue from the results       
        protected bool FilterOutUnmaskedPointsInTheSameFreq(List<AudTonePointRecord> points, Predicate<int> pred)
        {
            if (points == null || !points.Any())
                return false;
            Dictionary<int, List<AudTonePointRecord>> dics = points.GroupBy(p => p.StimulusFrequency)
                .ToDictionary(g => g.Key, g => g.ToList());

            // The predicate sees the count of distinct frequencies, not points: points at 500, 500
            // and 1000 Hz give 2.
            bool result = pred(dics.Keys.Count);
            
            if (result)
            {
                List<AudTonePointRecord> total = new List<AudTonePointRecord>();
                foreach (int key in dics.Keys)
                {
                    if (dics[key].Count > 1)
                    {
                        // Only the first unmasked point per frequency is chosen, so three points
                        // at one frequency with two unmasked keep one unmasked point.
                        AudTonePointRecord p = dics[key].FirstOrDefault(
                            r => r.Wrapper.Condition.Masked == false);
                        total.Add(p);
                    }
                }
                foreach (AudTonePointRecord p in total)
                {
                    // Removal waits until the loop ends, so the grouped lists are never changed
                    // while they are being read.
                    points.Remove(p);
                }
            }

            return result;
        }

        #region ext for ac and pta
        protected bool GetPointsForACPtaCalculationDifferentDB(EarSide earSide, IEnumerable<int> acPtaFreq,
            bool forNormalDB, Predicate<int> predicate, out List<AudTonePointRecord> points)
        {
            IEnumerable<AudTonePointRecord> calculationPoints = GetPointsForCalculation(earSide);
            // Materialized once, so the checks and filters below do not run the query again.
            IEnumerable<AudTonePointRecord> oneSidePoints = calculationPoints != null ? calculationPoints.ToList() : null;
            if (oneSidePoints == null || !oneSidePoints.Any())
            {
                points = null;
                return false;
            }

            //two condition, all over 8k, some over 8k

            AudTonePointRecord f = oneSidePoints != null
                ? oneSidePoints.FirstOrDefault(p => p.IsFFConduction && p.StimulusFrequency > 8000)
                : null;

            // If any sound-field point lies above 8000 Hz, sound-field points go to the
            // high-frequency set. Otherwise only HF phone points do. Example: an FF point at 10000
            // Hz with forNormalDB true keeps only points that are neither HF phone nor FF.
            if (forNormalDB)
            {
                //if no ff over 8k, all is normal
                if (f == null)
                    oneSidePoints = oneSidePoints.Where(p => !p.IsHFPhone);
                else
                    oneSidePoints = oneSidePoints.Where(p => !p.IsHFPhone && !p.IsFFConduction);
            }
            else
            {
                //if no ff over 8k, all is normal
                if (f == null)
                    oneSidePoints = oneSidePoints.Where(p => p.IsHFPhone);
                else
                    oneSidePoints = oneSidePoints.Where(p => p.IsHFPhone || p.IsFFConduction);
            }
            // The frequency filter and masking rule apply to the chosen set exactly as for plain
            // AC points.
            return DoGetPointsForAcCalculation(oneSidePoints, acPtaFreq, predicate, out points);
        }
        #endregion

    }
}
