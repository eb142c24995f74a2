/*
 * Builds line segments for drawing audiogram curves and looks up the tone points that share one
 * chart location. For the aided AC audiogram, neighbouring points are first tagged with shared
 * line indexes. Each index that joins exactly two points then becomes a line from the lower to the
 * higher frequency. The lookup methods gather points from the whole data set or from one test,
 * optionally limited by ear and by measurement conditions. They keep one frequency and group by
 * stimulus level into a level-keyed dictionary, and the ...InTheSameLocation methods pick one
 * level and order its points by image index for drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;
using System.Collections;
 
 

namespace EvnoVik.Queries 
{
	public static partial class QueryComponent
    {

        #region Charting

		/// <summary>
		/// Returns all curve lines of a test as one flat sequence, with duplicate lines moved out
		/// into duplicatedLines; a null test yields null for both.
		/// </summary>
		public static IEnumerable<LinePosition> GetLinePositionsForOverlaidCharting( PureToneDataPureToneTest test, 
                                                                                     int startFreq, 
                                                                                     int endFreq,
                                                                                     bool maskUnmaskCohabit,
                                                                                     out IEnumerable<LinePosition> duplicatedLines)
        {
            if (test == null)
            {
                duplicatedLines = null;
                return null;
            }

            // Each dictionary entry holds the lines of one curve; SelectMany joins them so
            // duplicates can be found across curves.
            IEnumerable<LinePosition> lines = GetCurveLinePositionsDictionaryForOverlaidCharting(test, startFreq, endFreq, maskUnmaskCohabit).SelectMany(i => i.Value);
            // Passed by ref, so lines may be replaced with the de-duplicated sequence, and
            // whatever was removed comes back as duplicatedLines.
            duplicatedLines = RemoveDupliatedLines(ref lines);

            return lines;
        }

        /// <summary>
        /// for AC Audiogram (Aided FF )
        /// </summary>
        public static IEnumerable<LinePosition> GetLinesForACTAudiogram(List<DataPosition> audiogramDtList)
        {
            // Must run first: it writes LineIndexL/LineIndexH into the caller's points, and the
            // next call builds lines only from those indexes.
            MarkLineIndexInPointsForACurveForACTAudiogram(audiogramDtList);
            return GetLinePositionForOneCurveForACTAudiogram(audiogramDtList);
        }

        /// <summary>
        /// Walks neighbouring pairs in the given order and gives each joinable pair a fresh index,
        /// stored as LineIndexH on the left point and LineIndexL on the right one. A point can
        /// carry both, which chains it into the lines on either side. Points are changed in place,
        /// and fields are written only for joined pairs.
        /// </summary>
        public static void MarkLineIndexInPointsForACurveForACTAudiogram(IEnumerable<DataPosition> points)
        {
            Frequencies frequencies = new Frequencies();
            // Counts joined pairs, so the first line gets 0, the next 1, and so on; -1 is never
            // written here.
            int lineIdx = 0;

            // Stops one short of the end because each step looks at points i and i+1; with fewer
            // than two points nothing is marked.
            for (int i = 0; i < points.Count() - 1; i++)
            {
                DataPosition dp1 = points.ElementAt(i);
                DataPosition dp2 = points.ElementAt(i + 1);
                
                int freq1 = dp1.X;
                int freq2 = dp2.X;

                int nextFreq = -1;

                // A primary frequency joins the next point as long as that point is no higher than
                // the next primary frequency, so a gap filled by in-between frequencies still
                // links. 20000 is excluded here and, being primary, also misses the else branch,
                // so a point at 20000 never starts a line.
                if (frequencies.IsPrimaryFrequency(freq1) && freq1 != 20000)
                {
                    //low freq
                    int idx = frequencies.PrimaryFrequencies.ToList().IndexOf(freq1) + 1;
                    // Example: if the primary after 1000 is 2000, a pair 1000→1500 or 1000→2000 is
                    // joined, while 1000→3000 is not.
                    nextFreq = frequencies.PrimaryFrequencies[idx];
                    if (freq2 <= nextFreq)
                    {
                        dp1.LineIndexH = lineIdx;
                        dp2.LineIndexL = lineIdx;
                        lineIdx++;
                    }
                }
                else if (!frequencies.IsPrimaryFrequency(freq1))
                {
                    //high freq
                    int idx = frequencies.FullRange.ToList().IndexOf(freq1) + 1;
                    nextFreq = frequencies.FullRange[idx];
                    if (freq2 == nextFreq)
                    {
                        dp1.LineIndexH = lineIdx;
                        dp2.LineIndexL = lineIdx;
                        lineIdx++;
                    }
                }
            }
        }

        /// <summary>
        /// for AC Audiogram (Aided FF )
        /// </summary>
        public static IEnumerable<LinePosition> GetLinePositionForOneCurveForACTAudiogram(IEnumerable<DataPosition> points)
        {
            // Turns the indexes from MarkLineIndexInPointsForACurveForACTAudiogram into lines:
            // every index shared by exactly two points becomes one segment.
            List<LinePosition> lines = new List<LinePosition>();
            List<DataPosition> lineablePoints=new List<DataPosition>(); 
            // Null or a single point cannot form a line, so an empty list is returned rather than
            // null.
            if (points == null || points.Count() < 2)
            {
                return lines;
            }

            // Points with both indexes at -1 take no part in any line. Each remaining point is
            // copied once per index it carries, with LineGroupIndex set to that index, so a middle
            // point can be grouped into the line on its left and the one on its right. Example:
            // A(H=0), B(L=0,H=1), C(L=1) give copies A/0, B/0, B/1, C/1, hence lines A–B and B–C.
            foreach (DataPosition dp in (points.Where(i => i.LineIndexL != -1 || i.LineIndexH != -1)).ToList())
            {
                if (dp.LineIndexH != -1 && dp.LineIndexL == -1)
                {
                    // Copies keep X, Y and Tag but pass null as the last constructor argument;
                    // LineGroupIndex is set only on these copies, never on the caller's points.
                    DataPosition dp1 = new DataPosition(dp.X, dp.Y, dp.Tag, null);
                    dp1.LineIndexL = dp.LineIndexL;
                    dp1.LineIndexH = dp.LineIndexH;
                    dp1.LineGroupIndex = dp.LineIndexH;
                    lineablePoints.Add(dp1);
                }
                else if (dp.LineIndexH == -1 && dp.LineIndexL != -1)
                {
                    DataPosition dp2 = new DataPosition(dp.X, dp.Y, dp.Tag, null);
                    dp2.LineIndexL = dp.LineIndexL;
                    dp2.LineIndexH = dp.LineIndexH;
                    dp2.LineGroupIndex = dp.LineIndexL;
                    lineablePoints.Add(dp2);

                }
                else
                {
                    DataPosition dp3 = new DataPosition(dp.X, dp.Y, dp.Tag, null);
                    dp3.LineIndexL = dp.LineIndexL;
                    dp3.LineIndexH = dp.LineIndexH;
                    dp3.LineGroupIndex = dp.LineIndexL;
                    lineablePoints.Add(dp3);
                    DataPosition dp4 = new DataPosition(dp.X, dp.Y, dp.Tag, null);
                    dp4.LineIndexL = dp.LineIndexL;
                    dp4.LineIndexH = dp.LineIndexH;
                    dp4.LineGroupIndex = dp.LineIndexH;
                    lineablePoints.Add(dp4);
                }
            }

            // Only groups of exactly two copies become lines; the -1 key, which would mean no
            // line, is skipped.
            foreach (var q in lineablePoints.GroupBy(i => i.LineGroupIndex).Where(p => p.Key != -1).Where(i => i.Count() == 2))
            {
                // Ordering by X makes each line run from the lower to the higher frequency,
                // whatever order the copies came in.
                var pair=q.OrderBy(p => p.X);
                DataPosition minPoint = pair.ElementAt(0);
                DataPosition maxPoint = pair.ElementAt(1);
                // The ear is taken from the first input point's Tag: exactly "Right" gives the
                // right ear and any other tag the left, and that ear is applied to every line of
                // the curve.
                EarSide ear = String.Compare(points.ElementAt(0).Tag, string.Format("{0}", EarSide.Right.ToString()))==0 ? EarSide.Right : EarSide.Left;
                // All lines are labelled "AC" and take their colour from GetLineColor for that
                // ear.
                LinePosition line = new LinePosition(ear, minPoint, maxPoint, "AC", false, GetLineColor(ear, false), false);
                lines.Add(line);
            }

           return lines;
        }

        #endregion

        #region Aided Query

        /// <summary>
        /// Collects tone points of one frequency from the whole data set, from one ear, or from
        /// both when bothSide is true (earSide is then ignored), and groups them by stimulus level.
        /// Keys are added in rising level order; for example, points at levels 30, 10 and 30 give
        /// keys 10 and 30, with two records under 30.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetDataIntensityLevelPointsDictionaryByFrequency(PureToneData data, EarSide earSide, int frequency, bool bothSide = false)
        {
            Dictionary<int, List<AudTonePointRecord>> results = new Dictionary<int, List<AudTonePointRecord>>();
            IEnumerable<AudTonePointRecord> allData = null;

            if (!bothSide)
            {
                allData = GetOneSidePointsFromPureToneData(data, earSide);
            }
            else
            {
                allData = GetAllPointsFromPureToneData(data);
            }

            // Null records are skipped; the query is deferred and only runs when ToDictionary
            // enumerates it.
            var groupResults = (from p in allData
                                where p != null && p.StimulusFrequency == frequency
                                group p by p.StimulusLevel into g
                                select g);

            if (groupResults == null) return null;

            return groupResults.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());
            
        }
        
        /// <summary>
        /// Returns the points stacked at one frequency and level, ordered for drawing; returns null
        /// when that level has no points.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetDataPointsInTheSameLocation(PureToneData data, EarSide earSide, int intensityLevel, int frequency, bool bothSide = false)
        {
            var dict = GetDataIntensityLevelPointsDictionaryByFrequency(data, earSide, frequency, bothSide);
            // Keys are unique, so at most one list matches, and FirstOrDefault gives null when
            // none does.
            List<AudTonePointRecord> results = (from p in dict
                                               where p.Key == intensityLevel
                                               select p.Value).FirstOrDefault();

            return OrderPointsByImageIndex(earSide, results);
        }
        #endregion

        #region COMMON AIDED
        /// <summary>
        /// Orders overlapping symbols for one ear. For the left ear it sorts by RightImageIndex
        /// first; for the right ear, and any other value, it sorts by LeftImageIndex first, with
        /// the other index breaking ties. Null in gives null out, and the ordering is deferred
        /// until enumerated.
        /// </summary>
        private static IEnumerable<AudTonePointRecord> OrderPointsByImageIndex(EarSide earSide, IEnumerable<AudTonePointRecord> results)
        {
            if (earSide == EarSide.Left)
            {
                if (results == null) return null;

                return results.OrderBy(r => r.RightImageIndex)
                              .ThenBy(r => r.LeftImageIndex);
            }
            else
            {
                if (results == null) return null;

                return results.OrderBy(r => r.LeftImageIndex)
                              .ThenBy(r => r.RightImageIndex);
            }
        }
        #endregion

        #region Single Test

        /// <summary>
        /// Same grouping as GetDataIntensityLevelPointsDictionaryByFrequency, but reading points
        /// from a single test.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetTestIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency, bool bothSide = false)
        {
            Dictionary<int, List<AudTonePointRecord>> results = new Dictionary<int, List<AudTonePointRecord>>();
            IEnumerable<AudTonePointRecord> allData = null;

            if (!bothSide)
            {
                allData = GetOneSidePointsFromPureToneTest(test, earSide);
            }
            else
            {
                allData = GetAllPointsFromPureToneTest(test);    
            }
            

            var groupResults = (from p in allData
                                where p != null && p.StimulusFrequency == frequency
                                group p by p.StimulusLevel into g
                                select g);

            if (groupResults == null) return null;

            return groupResults.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());

        }

        /// <summary>
        /// Single-test counterpart of GetDataPointsInTheSameLocation; returns null when no point
        /// sits at that level.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetTestPointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, bool bothSide = false)
        {
            var dict = GetTestIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide);
            List<AudTonePointRecord> results = (from p in dict
                                                where p.Key == intensityLevel
                                                select p.Value).FirstOrDefault();

            return OrderPointsByImageIndex(earSide, results);
        }

        /// <summary>
        /// Keeps only points whose measurement condition is air or bone conduction (air conductor,
        /// insert phone, bone conductor or forehead bone). Conditions are chosen by ear unless
        /// bothSide is set, and points are then matched to them by GUID, so a point whose condition
        /// GUID is absent from the list is left out.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetACBCIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency, bool bothSide = false)
        {
            Dictionary<int, List<AudTonePointRecord>> results = new Dictionary<int, List<AudTonePointRecord>>();
            IEnumerable<AudTonePointRecord> allData = GetAllPointsFromPureToneTest(test);
            IEnumerable<AudMeasConditionsRecord> allConditions = GetAllMeasConditionFromPureToneTest(test);
            List<String> condGUIDs = null;
            if (!bothSide)
            {
                condGUIDs = (from c in allConditions
                             where c.EarSide == earSide
                             && (c.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor
                             || c.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone
                             || c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor
                             || c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                             select c.GUID).ToList();
            }
            else
            {
                condGUIDs = (from c in allConditions
                             where (c.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor
                             || c.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone
                             || c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor
                             || c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                             select c.GUID).ToList();
            }

            // A point must pass both the condition filter and the frequency before it is grouped
            // by level.
            var groupResults = (from p in allData
                                where p != null && condGUIDs.Contains(p.AudMeasConditionGUID) && p.StimulusFrequency == frequency
                                group p by p.StimulusLevel into g
                                select g);

            if (groupResults == null) return null;

            return groupResults.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());
        }
        public static IEnumerable<AudTonePointRecord> GetACBCPointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            var dict = GetACBCIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide);

            // A missing level yields the default pair, whose Value is null, so results is null in
            // that case.
            List<AudTonePointRecord> results = dict.FirstOrDefault(p => p.Key == intensityLevel).Value;

            IEnumerable<AudTonePointRecord> bledBoneResults = results != null ? results.Where(p => p.ConductionType.IsBCConduction()) : null;
            IEnumerable<AudTonePointRecord> bledAirResults = results != null ? results.Where(p => p.ConductionType.IsACConduction()) : null;
            // True only when this level holds at least one bone-conduction and at least one
            // air-conduction point, such as an AC and a BC symbol at the same spot; a missing
            // level gives false.
            hasBoth = bledBoneResults != null && bledBoneResults.Any() && bledAirResults != null && bledAirResults.Any();
            // Ordering uses earSide even when bothSide gathered points from both ears.
            return OrderPointsByImageIndex(earSide, results);
        }


        /// <summary>
        /// Same as the AC/BC variant, but keeps free-field conditions measured aided or unaided, so
        /// plain and aided free-field points can be found together.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetFFAidedFFIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency, bool bothSide)
        {
            Dictionary<int, List<AudTonePointRecord>> results = new Dictionary<int, List<AudTonePointRecord>>();
            IEnumerable<AudTonePointRecord> allData = GetAllPointsFromPureToneTest(test);
            IEnumerable<AudMeasConditionsRecord> allConditions = GetAllMeasConditionFromPureToneTest(test);
            List<String> condGUIDs = null;
            if (!bothSide)
            {
                condGUIDs = (from c in allConditions
                             where c.EarSide == earSide && (c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && (c.HearingCondition == HearingConditionDevice.Aided || c.HearingCondition == HearingConditionDevice.Unaided))
                             select c.GUID).ToList();
            }
            else
            {
                condGUIDs = (from c in allConditions
                             where c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && (c.HearingCondition == HearingConditionDevice.Aided || c.HearingCondition == HearingConditionDevice.Unaided)
                             select c.GUID).ToList();
            }

            var groupResults = (from p in allData
                                where p != null && condGUIDs.Contains(p.AudMeasConditionGUID) && p.StimulusFrequency == frequency
                                group p by p.StimulusLevel into g
                                select g);

            if (groupResults == null) return null;

            return groupResults.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());
        }

        public static IEnumerable<AudTonePointRecord> GetFFAidedAndFFPointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            var dict = GetFFAidedFFIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide);
            // As in the AC/BC lookup, a missing level leaves results null and hasBoth false.
            List<AudTonePointRecord> results = dict.FirstOrDefault(p => p.Key == intensityLevel).Value;
            IEnumerable<AudTonePointRecord> ffResults = results != null ? results.Where(p => p.ConductionType == SymbolConductionTypes.FF) : null;
            IEnumerable<AudTonePointRecord> ffAidedResults = results != null ? results.Where(p => p.ConductionType == SymbolConductionTypes.FFAided) : null;
            // True only when the level has both an FF and an FFAided point.
            hasBoth = ffResults != null && ffResults.Any() && ffAidedResults != null && ffAidedResults.Any();
            return OrderPointsByImageIndex(earSide, results);
        }


        /// <summary>
        /// Free-field variant for cochlear-implant or unaided conditions; filtering by ear, GUID
        /// matching and the rising key order are the same as in the other dictionary methods.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetFFCIFFIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency, bool bothSide = false)
        {
            Dictionary<int, List<AudTonePointRecord>> results = new Dictionary<int, List<AudTonePointRecord>>();
            IEnumerable<AudTonePointRecord> allData = GetAllPointsFromPureToneTest(test);
            IEnumerable<AudMeasConditionsRecord> allConditions = GetAllMeasConditionFromPureToneTest(test);
            List<String> condGUIDs = null;
            if (!bothSide)
            {
                condGUIDs = (from c in allConditions
                             where c.EarSide == earSide && (c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && (c.HearingCondition == HearingConditionDevice.CochlearImplant || c.HearingCondition == HearingConditionDevice.Unaided))
                             select c.GUID).ToList();
            }
            else
            {
                condGUIDs = (from c in allConditions
                             where c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && (c.HearingCondition == HearingConditionDevice.CochlearImplant || c.HearingCondition == HearingConditionDevice.Unaided)
                             select c.GUID).ToList();
            }

            var groupResults = (from p in allData
                                where p != null && condGUIDs.Contains(p.AudMeasConditionGUID) && p.StimulusFrequency == frequency
                                group p by p.StimulusLevel into g
                                select g);

            if (groupResults == null) return null;

            return groupResults.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());
        }
        #endregion

    }
}
