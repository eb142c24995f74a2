/*
 * Finds audiogram points that sit on the same frequency and intensity level and flags their
 * overlap type so they can be drawn apart. Each Get*InTheSameLocation method takes a dictionary of
 * points grouped by stimulus level for one frequency and picks the group for the requested level.
 * It then splits that group into two categories and sets hasBoth only when both are non-empty. The
 * matching Mark* method takes that group and selects the points to flag. It clears their old
 * flags, then marks them only when hasBoth is true. The Mark* methods always query with
 * EarSide.Left and bothSide true, so points from both ears are pooled.
 */
namespace EvnoVik.Queries
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static partial class QueryComponent
    {
        #region For AC-BC overlap

        public static IEnumerable<AudTonePointRecord> GetFFCIAndFFPointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide,
            int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            IEnumerable<AudTonePointRecord> allPoints = null;
            var dic = GetFFCIFFIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide);
            // A Dictionary yields a default KeyValuePair when no key matches, so an absent level
            // leaves record.Value, and thus allPoints, null rather than throwing.
            var record = dic.FirstOrDefault(p => p.Key == intensityLevel);
            allPoints = record.Value;
            // Both filters are lazy and only used through Any() below; a null group makes both
            // null, so hasBoth ends up false.
            var ffPoints = allPoints == null ? null : allPoints.Where(p => p.ConductionType == SymbolConductionTypes.FF);
            var ffciPoints = allPoints == null ? null : allPoints.Where(p => p.ConductionType == SymbolConductionTypes.FFCI);
            // True only when the level holds at least one FF point and at least one FFCI point,
            // e.g. one of each at 40 dB gives true, two FF only gives false.
            hasBoth = ffPoints != null && ffPoints.Any() && ffciPoints != null && ffciPoints.Any();
            return OrderPointsByImageIndex(earSide, allPoints);
        }

        /// <summary>
        /// Groups free-field points of one frequency by stimulus level for a single hearing
        /// condition, keyed by level, each value holding every matching point at that level.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetFFIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test,
            EarSide earSide, int frequency, HearingConditionDevice hearingCondition, bool bothSide = false)
        {
            var allPoints = GetAllPointsFromPureToneTest(test);
            var conditions = GetAllMeasConditionFromPureToneTest(test);


            List<string> condGUIDs = null;
            // With bothSide false only conditions for the given ear count; with bothSide true the
            // ear is ignored and both ears' free-field conditions are pooled.
            if (!bothSide)
            {
                condGUIDs = conditions.Where(c =>
                        c.EarSide == earSide
                        && c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField
                        && c.HearingCondition == hearingCondition)
                    .Select(g => g.GUID).ToList();
            }
            else
            {
                condGUIDs = conditions.Where(c =>
                        c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField
                        && c.HearingCondition == hearingCondition)
                    .Select(g => g.GUID).ToList();
            }

            // Points link to conditions by GUID, so a point whose AudMeasConditionGUID matches no
            // selected condition is dropped; e.g. matching points at 1000 Hz with levels 30, 30,
            // 45 become groups {30: [a, b], 45: [c]}.
            var grouppedPoints = allPoints.Where(p =>
                   p != null
                   && condGUIDs.Contains(p.AudMeasConditionGUID)
                   && p.StimulusFrequency == frequency)
                    .GroupBy(g => g.StimulusLevel);

            if (grouppedPoints == null)
            {
                return null;
            }                

            // Grouping guarantees unique keys, so ToDictionary cannot hit a duplicate level.
            return grouppedPoints.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Looks for plain points (normal or no-response) and non-test-ear-occluded points sharing
        /// one free-field level and frequency.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetBlackFFAndColoredFFInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide,
            int intensityLevel, int frequency, HearingConditionDevice hearingCondition, bool bothSide, out bool hasBoth)
        {
            IEnumerable<AudTonePointRecord> allPoints = null;
            var dic = GetFFIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, hearingCondition, bothSide);
            var record = dic.FirstOrDefault(p => p.Key == intensityLevel);
            allPoints = record.Value;
            // The two categories are split by TonePointStatus alone; points with any other status
            // fall in neither, but still appear in the returned set.
            var normalPoints = allPoints == null ? null : allPoints.Where(p => p.TonePointStatus == PointStatus.Normal || p.TonePointStatus == PointStatus.NoResponse);
            var occlPoints = allPoints == null ? null : allPoints.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccluded || p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse);
            hasBoth = normalPoints != null && normalPoints.Any() && occlPoints != null && occlPoints.Any();
            return OrderPointsByImageIndex(earSide, allPoints);
        }

        /// <summary>
        /// Looks for free-field points from both ears at the same level, splitting by the ear of
        /// each point's own measurement condition.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetTwoSideFFPointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide,
            int intensityLevel, int frequency, HearingConditionDevice hearingCondition, bool bothSide, out bool hasBoth)
        {
            IEnumerable<AudTonePointRecord> allPoints = null;
            var dic = GetFFIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, hearingCondition, bothSide);
            var record = dic.FirstOrDefault(p => p.Key == intensityLevel);
            allPoints = record.Value;
            // The ear comes from Wrapper.Condition, so every point here needs a non-null Wrapper
            // and Condition. The earSide argument only chooses which ear counts as the single
            // side.
            var singleSidePoints = allPoints == null ? null : allPoints.Where(p => p.Wrapper.Condition.EarSide == earSide);
            var oppositeSidePoints = allPoints == null ? null : allPoints.Where(p => p.Wrapper.Condition.EarSide == earSide.OppositeSideEar());
            hasBoth = singleSidePoints != null && singleSidePoints.Any() && oppositeSidePoints != null && oppositeSidePoints.Any();
            return OrderPointsByImageIndex(earSide, allPoints);
        }

        /// <summary>
        /// Unlike the free-field version, this filters conditions by ear only, with no output or
        /// hearing-condition test, so points of every test type at the frequency are grouped by
        /// level.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetMclUclTinnIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test,
            EarSide earSide, int frequency, bool bothSide = false)
        {
            var allPoints = GetAllPointsFromPureToneTest(test);
            var conditions = GetAllMeasConditionFromPureToneTest(test);

            List<string> condGUIDs = null;
            if (!bothSide)
            {
                condGUIDs = conditions.Where(c => c.EarSide == earSide)
                .Select(g => g.GUID).ToList();
            }
            else
            {
                // With bothSide set, every condition of the test qualifies, so the filter reduces
                // to frequency and a known condition GUID.
                condGUIDs = conditions.Select(g => g.GUID).ToList();
            }
            var grouppedPoints = allPoints.Where(p =>
                    p != null
                    && condGUIDs.Contains(p.AudMeasConditionGUID)
                    && p.StimulusFrequency == frequency)
                    .GroupBy(g => g.StimulusLevel);

            if (grouppedPoints == null)
            {
                return null;
            }

            return grouppedPoints.OrderBy(g => g.Key).
                ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Splits the points at one level into those drawn with a black symbol and the rest, judged
        /// per point by UsingBlackSymbol on its own test type.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetMclUclTinnBlackSymAndColoredSymInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide,
            int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            IEnumerable<AudTonePointRecord> allPoints = null;
            var dic = GetMclUclTinnIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide);
            var record = dic.FirstOrDefault(p => p.Key == intensityLevel);
            allPoints = record.Value;
            // ToList fixes the black set once, so the Contains check below compares against a
            // stable list instead of re-running UsingBlackSymbol per lookup.
            var blackPoints = allPoints == null ? null : allPoints.Where(p => p.UsingBlackSymbol(p.Wrapper.Condition.TestType)).ToList();
            // With no black points the colored set falls back to all points, but hasBoth stays
            // false because the black set is empty; e.g. three points with one black gives one
            // black, two colored, hasBoth true.
            var coloredPoints = blackPoints == null || !blackPoints.Any() ? allPoints :
                (allPoints == null ? null : allPoints.Where(p => !blackPoints.Contains(p)));
            hasBoth = blackPoints != null && blackPoints.Any() && coloredPoints != null && coloredPoints.Any();
            return OrderPointsByImageIndex(earSide, allPoints);
        }

        /// <summary>
        /// Same ear split as the free-field two-side query, but over the MCL/UCL/Tinn grouping,
        /// which ignores output and hearing condition.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetMclUclTinnTwoSidePointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide,
            int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            IEnumerable<AudTonePointRecord> allPoints = null;
            var dic = GetMclUclTinnIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide);
            var record = dic.FirstOrDefault(p => p.Key == intensityLevel);
            allPoints = record.Value;
            var singleSidePoints = allPoints == null ? null : allPoints.Where(p => p.Wrapper.Condition.EarSide == earSide);
            var oppositeSidePoints = allPoints == null ? null : allPoints.Where(p => p.Wrapper.Condition.EarSide == earSide.OppositeSideEar());
            hasBoth = singleSidePoints != null && singleSidePoints.Any() && oppositeSidePoints != null && oppositeSidePoints.Any();
            return OrderPointsByImageIndex(earSide, allPoints);
        }

        /// <summary>
        /// Works on a caller-supplied set rather than a test, keeping only AC or BC conduction
        /// points from HL tests and reporting whether both kinds are present.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetACBCPointsInTheSameLocation(IEnumerable<AudTonePointRecord> allPoints, out bool hasBoth)
        {

            // Despite the name, ffPoints holds the HL AC and BC points; bcPoints and acPoints are
            // then split from it.
            IEnumerable<AudTonePointRecord> ffPoints = allPoints == null ? null : allPoints.Where(p => (p.ConductionType.IsBCConduction() || p.ConductionType.IsACConduction()) && p.Wrapper.Condition.TestType == AudTestType.HL);
            IEnumerable<AudTonePointRecord> bcPoints = ffPoints == null ? null : ffPoints.Where(p => p.ConductionType.IsBCConduction());
            IEnumerable<AudTonePointRecord> acPoints = ffPoints == null ? null : ffPoints.Where(p => p.ConductionType.IsACConduction());
            hasBoth = bcPoints != null && bcPoints.Any() && acPoints != null && acPoints.Any();
            if (ffPoints == null)
            {
                return null;
            }

            // Returns the kept points with the highest CreationIndex first; a null input is the
            // only case that returns null.
            return ffPoints.OrderByDescending(r => r.CreationIndex);
        }

        /// <summary>
        /// Clears BC points' overlap flags at one level and frequency, then marks them against the
        /// AC points there when both kinds exist, returning the marked BC points or null.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> MarkACBCOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            bool hasBoth = false;
            // EarSide.Left with bothSide true pools both ears, so Left only affects the ordering
            // and split done inside the lookup.
            var allPoints = GetACBCPointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (allPoints == null)
            {
                return null;
            }

            // Only BC points are flagged; the AC points stay as they are and serve as the other
            // side of the comparison.
            IEnumerable<AudTonePointRecord> varPoints = allPoints.Where(p => p != null
                && p.ConductionType.IsBCConduction());

            if (varPoints == null)
            {
                return null;
            }

            // The reset comes before the hasBoth test, so stale flags are cleared even when the
            // method goes on to return null.
            ResetOverlapFlags(varPoints);
            if (varPoints.Any() && hasBoth)
            {
                MarkPointsOverlapType(allPoints, varPoints, true);
                return varPoints;
            }
            return null;
        }

        #endregion

        #region For FF-FF / FF-FFCI overlap

        /// <summary>
        /// Same pattern as the AC-BC case, with FFAided points as the ones reset and marked against
        /// the rest of the level.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> MarkFFAidedFFOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            bool hasBoth = false;
            var allPoints = GetFFAidedAndFFPointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (allPoints == null)
            {
                return null;
            }

            IEnumerable<AudTonePointRecord> varPoints = allPoints.Where(p => p != null
                && p.ConductionType == SymbolConductionTypes.FFAided);

            if (varPoints == null)
            {
                return null;
            }

            ResetOverlapFlags(varPoints);
            if (varPoints.Any() && hasBoth)
            {
                MarkPointsOverlapType(allPoints, varPoints, true);
                return varPoints;
            }
            return null;
        }

        /// <summary>
        /// Same pattern for FFCI over FF: FFCI points at the level are reset and, when FF points
        /// are also present, marked against the whole group.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> MarkFFCIFFOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            bool hasBoth = false;
            var allPoints = GetFFCIAndFFPointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (allPoints == null)
            {
                return null;
            }

            IEnumerable<AudTonePointRecord> varPoints = allPoints.Where(p => p != null
                && p.ConductionType == SymbolConductionTypes.FFCI);

            if (varPoints == null)
            {
                return null;
            }

            ResetOverlapFlags(varPoints);
            if (varPoints.Any() && hasBoth)
            {
                MarkPointsOverlapType(allPoints, varPoints, true);
                return varPoints;
            }
            return null;
        }

        /// <summary>
        /// Runs the black/colored pass before the two-ear pass; the second pass does not reset
        /// flags, so its marks add to what the first left.
        /// </summary>
        public static void MarkFFPointsOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency, HearingConditionDevice hearingCondition)
        {
            MarkBlackFFColoredFFOverlapType(test, dbLevel, frequency, hearingCondition);
            MarkTwoColoredFFFromBothSideOverlapType(test, dbLevel, frequency, hearingCondition);
        }

        /// <summary>
        /// Uses same-kind overlap flags, not the AC-BC ones, and treats occluded-status points as
        /// the ones to flag.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> MarkBlackFFColoredFFOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency, HearingConditionDevice hearingCondition)
        {
            bool hasBoth = false;
            var allPoints = GetBlackFFAndColoredFFInTheSameLocation(test, EarSide.Left, dbLevel, frequency, hearingCondition, true, out hasBoth);
            if (allPoints == null)
            {
                return null;
            }

            // The flagged set matches the occluded category used for hasBoth, so a true hasBoth
            // always means this set is non-empty.
            IEnumerable<AudTonePointRecord> varPoints = allPoints.Where(p => p != null
                && (p.TonePointStatus == PointStatus.NonTestEarOccluded || p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse));

            if (varPoints == null)
            {
                return null;
            }

            // Clears same-kind flags on the occluded points first, so a level that no longer
            // overlaps loses its old marks.
            ResetSameKindOverlapFlags(varPoints);
            if (varPoints.Any() && hasBoth)
            {
                MarkPointsSameKindOverlapType(allPoints, varPoints, true);
                return varPoints;
            }
            return null;
        }

        /// <summary>
        /// Marks left-ear occluded free-field points that share a level with occluded points from
        /// the right ear.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> MarkTwoColoredFFFromBothSideOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency, HearingConditionDevice hearingCondition)
        {
            bool hasBoth = false;
            var allPoints = GetTwoSideFFPointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, hearingCondition, true, out hasBoth);
            // hasBoth was computed over every point at the level, while marking uses only this
            // occluded subset, so both ears may be present without any occluded right-ear point.
            var twoSidePoints = allPoints == null ? null : allPoints.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccluded || p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse);
            if (twoSidePoints == null)
            {
                return null;
            }

            // Left-ear points are the ones flagged; the right ear's points stay in twoSidePoints
            // as the comparison set.
            IEnumerable<AudTonePointRecord> varPoints = twoSidePoints.Where(p => p != null
                && p.Wrapper.Condition.EarSide == EarSide.Left);

            if (varPoints == null)
            {
                return null;
            }

            if (varPoints.Any() && hasBoth)
            {
                // Passes false as the last argument, unlike the black/colored pass, and does no
                // reset of its own, relying on the earlier pass run by MarkFFPointsOverlapType.
                MarkPointsSameKindOverlapType(twoSidePoints, varPoints, false);
                return varPoints;
            }
            return null;
        }

        /// <summary>
        /// Same two-pass order as the free-field case: black/colored reset and mark first, then the
        /// two-ear pass on top.
        /// </summary>
        public static void MarkMclUclTinnPointsOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            MarkMclUclTinnBlackSymColoredSymOverlapType(test, dbLevel, frequency);
            MarkMclUclTinnTwoColoredBothSideOverlapType(test, dbLevel, frequency);
        }

        /// <summary>
        /// Flags the colored (non-black) MCL/UCL/Tinn points at a level when black ones share it.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> MarkMclUclTinnBlackSymColoredSymOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            bool hasBoth = false;
            var allPoints = GetMclUclTinnBlackSymAndColoredSymInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (allPoints == null)
            {
                return null;
            }

            // Recomputes the colored set from UsingBlackSymbol rather than reusing the lookup's
            // internal split; both use the same test, so they agree.
            IEnumerable<AudTonePointRecord> varPoints = allPoints.Where(p => p != null
                && !p.UsingBlackSymbol(p.Wrapper.Condition.TestType));

            if (varPoints == null)
            {
                return null;
            }

            ResetSameKindOverlapFlags(varPoints);
            if (varPoints.Any() && hasBoth)
            {
                MarkPointsSameKindOverlapType(allPoints, varPoints, true);
                return varPoints;
            }
            return null;
        }
        /// <summary>
        /// Marks left-ear colored MCL/UCL/Tinn points that share a level with colored points from
        /// the other ear, without resetting flags first.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> MarkMclUclTinnTwoColoredBothSideOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            bool hasBoth = false;
            var allPoints = GetMclUclTinnTwoSidePointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            // Black-symbol points are dropped before the ear split, so only colored points take
            // part in the two-ear mark.
            var twoSidePoints = allPoints == null ? null : allPoints.Where(p => !p.UsingBlackSymbol(p.Wrapper.Condition.TestType));
            if (twoSidePoints == null)
            {
                return null;
            }

            IEnumerable<AudTonePointRecord> varPoints = twoSidePoints.Where(p => p != null
                && p.Wrapper.Condition.EarSide == EarSide.Left);

            if (varPoints == null)
            {
                return null;
            }

            if (varPoints.Any() && hasBoth)
            {
                MarkPointsSameKindOverlapType(twoSidePoints, varPoints, false);
                return varPoints;
            }
            return null;
        }

        #endregion For FF-FF / FF-FFCI overlap
    }
}
