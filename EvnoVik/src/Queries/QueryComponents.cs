/*
 * Queries pure-tone audiometry data for tone points and measurement conditions, filtering by ear
 * side, visibility, masking, conduction type and frequency. Most methods pass null input through
 * null-conditional chains and return null instead of an empty sequence, so callers must check.
 * Queries over a whole PureToneData sort newest first by CreationIndex, which is why the "last
 * point" getters take the first element. Several per-test queries sort by StimulusFrequency
 * instead. Category filtering first collects the GUIDs of matching measurement conditions, then
 * keeps points whose AudMeasConditionGUID is among them.
 */
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Returns the test's points whose measurement condition matches the given ear and the
        /// optional filters, where a null filter means "do not filter on this" and a null bilateral
        /// counts as false. Only the combinations in the branches below are recognised. Any other
        /// combination, for example masked set without stimSignalOutput, or bilateral true with
        /// only some filters set, leaves the GUID list empty, so no points are returned.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryInWorking(PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked, HearingConditionDevice? hearingCondition, bool? bilateral)
        {
            // A null test yields null, not an empty sequence.
            if (pureToneTest == null) return null;
            var conditionsGUIDs = new List<string>();
            if ((!stimSignalOutput.HasValue && !masked.HasValue && !hearingCondition.HasValue) &&
                (!bilateral.HasValue || !bilateral.Value))
            {
                // With no filters and no bilateral request, this takes every condition for the ear
                // that is not flagged for bilateral logic.
                conditionsGUIDs = pureToneTest.AudMeasurementConditions.Where(p => p != null && p.EarSide == earSide && p.ApplyBilateralLogic == false).Select(g => g.GUID).ToList();
            }
            else if ((!stimSignalOutput.HasValue && !masked.HasValue && !hearingCondition.HasValue) &&
                (bilateral.HasValue && bilateral.Value))
            {
                // Same as above, but only conditions flagged for bilateral logic.
                conditionsGUIDs = pureToneTest.AudMeasurementConditions.Where(p => p != null && p.EarSide == earSide && p.ApplyBilateralLogic == true).Select(g => g.GUID).ToList();
            }
            else if (stimSignalOutput.HasValue && masked.HasValue && !hearingCondition.HasValue &&
                (!bilateral.HasValue || !bilateral.Value))
            {
                // The nullable arguments have values here, so == compares the enum and bool values
                // directly.
                conditionsGUIDs =
                    pureToneTest.AudMeasurementConditions.Where(p => p != null && p.EarSide == earSide &&
                                                                 p.StimulusSignalOutput == stimSignalOutput &&
                                                                 p.Masked == masked && p.ApplyBilateralLogic == false)
                        .Select(g => g.GUID)
                        .ToList();
            }
            else if (stimSignalOutput.HasValue && !masked.HasValue && !hearingCondition.HasValue &&
                (!bilateral.HasValue || !bilateral.Value))
            {
                // Masked is null here, so masked and unmasked conditions both match.
                conditionsGUIDs =
                    pureToneTest.AudMeasurementConditions.Where(p => p != null && p.EarSide == earSide &&
                                                                 p.StimulusSignalOutput == stimSignalOutput &&
                                                                 p.ApplyBilateralLogic == false)
                        .Select(g => g.GUID)
                        .ToList();
            }
            else if (stimSignalOutput.HasValue && masked.HasValue && hearingCondition.HasValue &&
                (!bilateral.HasValue || !bilateral.Value))
            {
                // All three filters must match, on non-bilateral conditions.
                conditionsGUIDs =
                    pureToneTest.AudMeasurementConditions.Where(p => p != null && p.EarSide == earSide &&
                                                                 p.StimulusSignalOutput == stimSignalOutput &&
                                                                 p.Masked == masked &&
                                                                 p.HearingCondition == hearingCondition && p.ApplyBilateralLogic == false)
                        .Select(g => g.GUID)
                        .ToList();
            }
            else if (stimSignalOutput.HasValue && !masked.HasValue && hearingCondition.HasValue &&
                (!bilateral.HasValue || !bilateral.Value))
            {
                // Masking is ignored here; output and hearing condition must both match.
                conditionsGUIDs =
                    pureToneTest.AudMeasurementConditions.Where(p => p != null && p.EarSide == earSide &&
                                                                 p.StimulusSignalOutput == stimSignalOutput &&
                                                                 p.HearingCondition == hearingCondition && p.ApplyBilateralLogic == false)
                        .Select(g => g.GUID)
                        .ToList();
            }
            else if (stimSignalOutput.HasValue && masked.HasValue && hearingCondition.HasValue &&
                (bilateral.HasValue && bilateral.Value))
            {
                // All three filters must match, on bilateral conditions only.
                conditionsGUIDs =
                    pureToneTest.AudMeasurementConditions.Where(p => p != null && p.EarSide == earSide &&
                                                                 p.StimulusSignalOutput == stimSignalOutput &&
                                                                 p.Masked == masked &&
                                                                 p.HearingCondition == hearingCondition && p.ApplyBilateralLogic == true)
                        .Select(g => g.GUID)
                        .ToList();
            }

            // Contains scans the GUID list for each point. Example ordering: points (1000 Hz,
            // index 3), (1000 Hz, index 5), (500 Hz, index 7) come out as 500/7, 1000/5, 1000/3.
            return
                OrderByFrequencyThenByCreationIndex(
                    pureToneTest.AudTonePoint.Where(i => i != null && conditionsGUIDs.Contains(i.AudMeasConditionGUID)).ToList());
        }

        public static IEnumerable<AudTonePointRecord> OrderByFrequencyThenByCreationIndex(
            this IEnumerable<AudTonePointRecord> points)
        {
            // Returns null for null input. The ordering is deferred until the result is
            // enumerated.
            return points?.OrderBy(j => j.StimulusFrequency)
                .ThenByDescending(r => r.CreationIndex);
        }

        public static PureToneDataPureToneTest GetPureToneTest(this PureToneData pureToneData, AudTestType testType)
        {
            // If several tests share the type, the first in list order wins. Returns null when
            // there is none or the data is null.
            return pureToneData?.PureToneTest?.Where(t => t != null && t.TestType == testType).FirstOrDefault();
        }

        /// <summary>
        /// "Last" means the highest CreationIndex, because GetAllPointsFromPureToneData sorts
        /// descending, so the first element is the newest.
        /// </summary>
        public static AudTonePointRecord GetLastPureTonePointInPureToneData(PureToneData toneData)
        {
            var pointn = (AudTonePointRecord) null;
            var allPoints = GetAllPointsFromPureToneData(toneData);
            if (allPoints != null && allPoints.Any())
                pointn = allPoints.FirstOrDefault();
            return pointn;
        }

        /// <summary>
        /// Same as the previous method, but only points whose wrapper is visible are considered.
        /// </summary>
        public static AudTonePointRecord GetLastVisiblePureTonePointInPureToneData(PureToneData toneData)
        {
            var pointn = (AudTonePointRecord) null;
            var allVisiblePoints = GetAllVisiblePointsFromPureToneData(toneData);
            if (allVisiblePoints != null && allVisiblePoints.Any())
                pointn = allVisiblePoints.FirstOrDefault();
            return pointn;
        }

        public static IEnumerable<AudTonePointRecord> GetAllVisiblePointsFromPureToneData(PureToneData toneData)
        {
            return GetAllPointsFromPureToneData(toneData, true);
        }

        /// <summary>
        /// Flattens the points of every test and skips null tests, null point lists and null
        /// points. The visibleOnly filter reads p.Wrapper, so every point must have a wrapper.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAllPointsFromPureToneData(PureToneData toneData, bool visibleOnly = false)
        {
            var pureTones = toneData?.PureToneTest?.Where(t => t != null);
            var points = pureTones?.SelectMany(t => t.AudTonePoint ?? Enumerable.Empty<AudTonePointRecord>()).Where(p => p != null);
            return visibleOnly ? points?.Where(p => p.Wrapper.IsVisible == true).OrderByDescending(f => f.CreationIndex) : points?.OrderByDescending(f => f.CreationIndex);
        }

        public static IEnumerable<AudTonePointRecord> GetAllInvisiblePointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            // Only points whose wrapper reports IsVisible == false are returned, newest first.
            return toneTest?.AudTonePoint?.Where(t => t != null && t.Wrapper.IsVisible == false).OrderByDescending(f => f.CreationIndex);
        }

        public static IEnumerable<AudTonePointRecord> GetAllInvisiblePointsFromPureToneTest(PureToneDataPureToneTest toneTest, SymbolConductionTypes conductionTypes)
        {
            // Narrows the invisible points to one conduction type and re-sorts them newest first.
            return GetAllInvisiblePointsFromPureToneTest(toneTest)?.Where(p => p.ConductionType == conductionTypes).OrderByDescending(f => f.CreationIndex);
        }

        public static IEnumerable<AudTonePointRecord> GetAllPointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            return toneTest?.AudTonePoint?.Where(t => t != null).OrderByDescending(f => f.CreationIndex);
        }

        /// <summary>
        /// Despite the name, this returns all points unless visibleOnly is true. The order is by
        /// ascending frequency, and the visible-only result is materialised into a list.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAllVisiblePointsFromPureToneTest(this PureToneDataPureToneTest toneTest, bool visibleOnly = false)
        {
            IEnumerable<AudTonePointRecord> allPoints = toneTest?.AudTonePoint?.Where(t => t != null).OrderBy(p => p.StimulusFrequency);
            return visibleOnly ? allPoints?.Where(p => p.Wrapper.IsVisible == true).ToList() : allPoints;
        }

        /// <summary>
        /// Only the HL test is searched. The result is the newest visible air-conduction point, or
        /// null when the data, the HL test or such a point is missing.
        /// </summary>
        public static AudTonePointRecord GetLastACPoint(PureToneData toneData)
        {
            var point = (AudTonePointRecord) null;
            if (toneData == null) return point;

            var audTest = GetPureToneTest(toneData, AudTestType.HL);
            if (audTest == null) return point;

            // The sort by CreationIndex is needed because the visible-point query orders by
            // frequency, not by creation.
            point = GetAllVisiblePointsFromPureToneTest(audTest, true)?.Where(p => p.IsACConduction)?.OrderByDescending(r => r.CreationIndex)?.FirstOrDefault();

            return point;
        }

        public static IEnumerable<AudTonePointRecord> GetOneSidePointsFromPureToneData(PureToneData toneData, EarSide earSide, bool visibleOnly = false)
        {
            // Every point must have a Wrapper.Condition. The final order comes from
            // OrderPointsByImageIndex for the given ear side.
            var allPoints = GetAllPointsFromPureToneData(toneData).Where(t => t != null && t.Wrapper.Condition.EarSide == earSide)?.ToList();

            return visibleOnly ? OrderPointsByImageIndex(earSide, allPoints?.Where(p => p.Wrapper.IsVisible)?.ToList()) : OrderPointsByImageIndex(earSide, allPoints);
        }

        public static IEnumerable<AudTonePointRecord> GetOneSidePointsFromPureToneTest(PureToneDataPureToneTest toneTest, EarSide earSide, bool visibleOnly = false)
        {
            // Same as the previous method but limited to one test. A null test or null point list
            // passes null on to OrderPointsByImageIndex.
            var allPoints = toneTest?.AudTonePoint?.Where(t => t != null && t.Wrapper.Condition.EarSide == earSide)?.ToList();

            return visibleOnly ? OrderPointsByImageIndex(earSide, allPoints?.Where(p => p.Wrapper.IsVisible).ToList()) : OrderPointsByImageIndex(earSide, allPoints);
        }

        public static IEnumerable<AudTonePointRecord> GetOneSideStardardHzPointsFromPureToneTest(PureToneDataPureToneTest toneTest, EarSide earSide, bool visibleOnly = false)
        {
            // Keeps only points whose StimulusFrequency the Frequencies helper reports as a
            // standard frequency, in the order produced by GetOneSidePointsFromPureToneTest.
            var helper = new Frequencies();
            return GetOneSidePointsFromPureToneTest(toneTest, earSide, visibleOnly)?.Where(p => helper.IsStandardHzFrequency(p.StimulusFrequency)).ToList();
        }

        public static IEnumerable<AudTonePointRecord> GetOneSidePointsFromPureToneTestOrderedByFrequency(PureToneDataPureToneTest toneTest, EarSide earSide, bool visibleOnly = false)
        {
            // Unlike GetOneSidePointsFromPureToneTest, this sorts by ascending StimulusFrequency
            // and does not use OrderPointsByImageIndex.
            var allPoints = toneTest?.AudTonePoint?.Where(t => t != null && t.Wrapper.Condition.EarSide == earSide)?.OrderBy(p => p.StimulusFrequency).ToList();

            return visibleOnly ? allPoints?.Where(p => p.Wrapper.IsVisible) : allPoints;
        }

        public static IEnumerable<AudMeasConditionsRecord> GetAllMeasConditionFromPureToneData(PureToneData toneData)
        {
            // Concatenates the condition lists of every non-null test, in test order.
            return toneData.PureToneTest.Where(t => t != null).SelectMany(i => i.AudMeasurementConditions);
        }

        public static IEnumerable<AudMeasConditionsRecord> GetAllMeasConditionFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            // Null conditions are dropped; a null test or condition list yields null.
            return toneTest?.AudMeasurementConditions?.Where(c => c != null);
        }

        public static IEnumerable<AudTonePointRecord> GetAllVisibleMaskedPointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            var visiblePoints = GetAllVisiblePointsFromPureToneTest(toneTest, true);
            // The result is visible points in ascending frequency order whose condition is marked
            // masked.
            return visiblePoints?.Where(p => p.Wrapper.Condition.Masked);
        }

        public static IEnumerable<AudTonePointRecord> GetAllMaskedPointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            var allPoints = GetAllPointsFromPureToneTest(toneTest);
            // The result is all masked points, newest first.
            return allPoints?.Where(p => p.Wrapper.Condition.Masked);
        }

        /// <summary>
        /// Keeps at most one point per frequency among air- and free-field-conduction points within
        /// the helper's FullRange, preferring air conduction. Example: 1000 Hz with an FF and an AC
        /// point keeps the AC point, and 2000 Hz with only FF keeps that FF point.
        /// </summary>
        public static List<AudTonePointRecord> GetOneSideMaskedPointsForACMaskingTable(this IEnumerable<AudTonePointRecord> oneSideMasked)
        {
            var freqHelper = new Frequencies();
            var list = new List<AudTonePointRecord>();

            var acAndFFMasked = oneSideMasked.Where(r => r != null && (r.IsACConduction || r.IsFFConduction) && freqHelper.FullRange.Contains(r.StimulusFrequency));
            // With no qualifying points, an empty list is returned, never null.
            if (!acAndFFMasked.Any()) return list;

            var groupedByFrequency = acAndFFMasked.GroupBy(r => r.StimulusFrequency);
            foreach (var groupFreq in groupedByFrequency)
            {
                // Groups from GroupBy always have at least one element, so these two branches
                // cover every group.
                if (groupFreq.Count() == 1)
                {
                    list.Add(groupFreq.ElementAt(0));
                }
                else if (groupFreq.Count() > 1)
                {
                    // When a frequency has several AC points, the first in input order wins.
                    // Without any AC point, the first FF point is used.
                    var pointFreq = groupFreq.FirstOrDefault(i => i.IsACConduction) ?? groupFreq.First();
                    list.Add(pointFreq);
                }
            }

            return list;
        }
    }
}
