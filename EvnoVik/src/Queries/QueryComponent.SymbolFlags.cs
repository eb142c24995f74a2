using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;
using System.Xml.Linq;

namespace EvnoVik.Queries
{
public static partial class QueryComponent
{
    /// <summary>Symbol Overlap and Boundary Overlap。
    /// 统一检查同侧重叠，形成SameSide标志；统一检查异侧重叠，形成OtherSide标志。
    /// </summary>
    /// <param name="allOverlapedPoints">Contains both overlapped points and points will be marked as overlapped。</param>
    /// <param name="pointsWillMarked">Points will be marked as overlapped。</param>
    /// <param name="removeFlag">Indicates if the flag needs to be removed in case of no overlap</param>
    private static void MarkPointsOverlapType(IEnumerable<AudTonePointRecord> allOverlapedPoints,
        IEnumerable<AudTonePointRecord> pointsWillMarked, bool removeFlag = true)
    {
        // This query and the two below it are lazy. Each Any() call re-runs the filters and the
        // Contains scan, and the marks are based on how the visibility flags stand at the moment
        // of that call.
        IEnumerable<AudTonePointRecord> visibleWillMarked = pointsWillMarked.Where(p => p.Wrapper.IsVisible);
        // '<' means left side; '>' means right side.
        IEnumerable<AudTonePointRecord> hasLeftSide = allOverlapedPoints.Where(p =>
            p != null && p.Wrapper.IsVisible &&
            !visibleWillMarked.Contains(p) &&
            p.Wrapper.Condition.EarSide == EarSide.Left);
        IEnumerable<AudTonePointRecord> hasRightSide = allOverlapedPoints.Where(p =>
            p != null && p.Wrapper.IsVisible &&
            !visibleWillMarked.Contains(p) &&
            p.Wrapper.Condition.EarSide == EarSide.Right);
        foreach (AudTonePointRecord pt in visibleWillMarked)
        {
            if (pt.Wrapper.Condition.EarSide == EarSide.Left)
            {
                // A left point gains SameSide when another visible left point overlaps it, and
                // gains OtherSide when a visible right point overlaps it. With removeFlag false,
                // existing flags are only ever added to and never cleared.
                if (hasLeftSide.Any())
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameSide);
                }
                else if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameSide);
                }
                if (hasRightSide.Any())
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.OtherSide);
                }
                else if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.OtherSide);
                }
            }
            else if (pt.Wrapper.Condition.EarSide == EarSide.Right)
            {
                // For a right point the roles swap: a left partner means OtherSide and a right
                // partner means SameSide.
                if (hasLeftSide.Any())
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.OtherSide);
                }
                else if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.OtherSide);
                }
                if (hasRightSide.Any())
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameSide);
                }
                else if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameSide);
                }
            }
        }
    }

    /// <summary>ACD Operation: Symbol Overlap and Boundary Overlap。
    /// 统一检查同类型同侧重叠，形成SameKindSameSide标志；统一检查同类型异侧重叠，形成SameKindOtherSide标志。
    /// </summary>
    /// <param name="allOverlapedPoints">Contains both overlapped points and points will be marked as overlapped。</param>
    /// <param name="pointsWillMarked">Points will be marked as overlapped。</param>
    /// <param name="removeFlag">Indicates if the flag needs to be removed in case of no overlap</param>
    private static void MarkPointsSameKindOverlapType(IEnumerable<AudTonePointRecord> allOverlapedPoints,
        IEnumerable<AudTonePointRecord> pointsWillMarked, bool removeFlag = true)
    {
        IEnumerable<AudTonePointRecord> visibleWillMarked = pointsWillMarked.Where(p => p.Wrapper.IsVisible);
        // '<' means left side; '>' means right side.
        IEnumerable<AudTonePointRecord> hasLeftSide = allOverlapedPoints.Where(p =>
            p != null && p.Wrapper.IsVisible &&
            !visibleWillMarked.Contains(p) &&
            p.Wrapper.Condition.EarSide == EarSide.Left);
        IEnumerable<AudTonePointRecord> hasRightSide = allOverlapedPoints.Where(p =>
            p != null && p.Wrapper.IsVisible &&
            !visibleWillMarked.Contains(p) &&
            p.Wrapper.Condition.EarSide == EarSide.Right);
        foreach (AudTonePointRecord pt in visibleWillMarked)
        {
            // A pure tone point takes SameKind flags only when it is a free-field type (FF,
            // FFAided or FFCI). Every other conduction type, and every other test type apart from
            // MCL, UCL and Tinn, is left untouched.
            if (pt.Wrapper.Condition.TestType == AudTestType.HL)
            {
                #region IsPureTone
                if (pt.Wrapper.Condition.EarSide == EarSide.Left)
                {
                    if (pt.ConductionType == SymbolConductionTypes.FFAided ||
                        pt.ConductionType == SymbolConductionTypes.FFCI ||
                        pt.ConductionType == SymbolConductionTypes.FF)
                    {
                        SetPointSameKindOverlap(pt, hasLeftSide.Any(), hasRightSide.Any(), removeFlag);
                    }
                }
                else if (pt.Wrapper.Condition.EarSide == EarSide.Right)
                {
                    if (pt.ConductionType == SymbolConductionTypes.FFAided ||
                        pt.ConductionType == SymbolConductionTypes.FFCI ||
                        pt.ConductionType == SymbolConductionTypes.FF)
                    {
                        SetPointSameKindOverlap(pt, hasLeftSide.Any(), hasRightSide.Any(), removeFlag);
                    }
                }
                #endregion
            }
            else if (pt.Wrapper.Condition.TestType == AudTestType.MCL ||
                    pt.Wrapper.Condition.TestType == AudTestType.UCL ||
                    pt.Wrapper.Condition.TestType == AudTestType.Tinn)
            {
                #region MCL UCL Tinn
                // Both branches make the same call, because SetPointSameKindOverlap does its own
                // left/right switch. A point whose ear side is neither Left nor Right is skipped.
                if (pt.Wrapper.Condition.EarSide == EarSide.Left)
                {
                    SetPointSameKindOverlap(pt, hasLeftSide.Any(), hasRightSide.Any(), removeFlag);
                }
                else if (pt.Wrapper.Condition.EarSide == EarSide.Right)
                {
                    SetPointSameKindOverlap(pt, hasLeftSide.Any(), hasRightSide.Any(), removeFlag);
                }
                #endregion
            }
        }
    }
    private static void SetPointSameKindOverlap(AudTonePointRecord pt, bool hasLeftSidePoint, bool hasRightSidePoint, bool removeFlag)
    {
        // The Left and Right branches mirror each other. A partner on the point's own side sets
        // SameKindSameSide, and a partner on the opposite side sets SameKindOtherSide.
        if (pt.Wrapper.Condition.EarSide == EarSide.Left)
        {
            // <-> (Points have both sides)
            if (hasLeftSidePoint)
            {
                pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindSameSide);
            }
            else
            {
                if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindSameSide);
                }
            }
            // >
            if (hasRightSidePoint)
            {
                pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindOtherSide);
            }
            else
            {
                if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindOtherSide);
                }
            }
        }
        else if (pt.Wrapper.Condition.EarSide == EarSide.Right)
        {
            // <
            if (hasLeftSidePoint)
            {
                pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindOtherSide);
            }
            else
            {
                if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindOtherSide);
                }
            }
            // >-<
            if (hasRightSidePoint)
            {
                pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindSameSide);
            }
            else
            {
                if (removeFlag)
                {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindSameSide);
                }
            }
        }
    }

    /// <summary>Reset overlap flags (SameSide And OtherSide) of points which detected as overlap。</summary>
    /// <param name="results">Points need clear flags。</param>
    private static void ResetOverlapFlags(IEnumerable<AudTonePointRecord> results)
    {
        foreach (AudTonePointRecord pt in results)
        {
            // if nothing overlaps
            pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameSide);
            pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.OtherSide);
        }
    }
    /// <summary>Reset overlap flags (SameKindSameSide And SameKindOtherSide) of points which detected as overlap。</summary>
    /// <param name="results">Points need clear flags。</param>
    private static void ResetSameKindOverlapFlags(IEnumerable<AudTonePointRecord> results)
    {
        foreach (AudTonePointRecord pt in results)
        {
            // if nothing overlaps
            pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindSameSide);
            pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindOtherSide);
        }
    }
    /// <summary>Reset both flags：IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency and HasHigherLevelBiSymbol.If the parameter equals null,the method will do nothing.</summary>
    /// <param name="bilaterals">Points need reset flags.</param>
    public static void ResetBilateralsFlags(IEnumerable<AudTonePointRecord> bilaterals)
    {
        // A null or empty sequence leaves every point unchanged.
        if (bilaterals != null && bilaterals.Any())
        {
            foreach (AudTonePointRecord p in bilaterals)
            {
                p.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = false;
                p.Wrapper.HasHigherLevelBiSymbol = false;
            }
        }
    }

    /// <summary>Mark Bilaterals(Left side and Right side)In Overlaid Chart By Frequency.
    /// 1) In Overlaid Chart, mark points which are bilateral for different test.Here we have Phone test for one sub example;Aided test for another sub example.
    /// ex:If frequency is 500, and aided test does not have record for 500Hz, aided test will not be counted there.
    /// 2) We chose MCL UCL and Tinn for bilateral check。
    /// 3) All points in tonogram for MCL and UCL is bilateral.
    /// </summary>
    /// <param name="test">The test contains left side and right side points.</param>
    /// <param name="frequency">Must not 0 or less than 0.Strongly required.</param>
    /// <returns>And dictionary which contains test and the corresponding two points which are on the different sides.
    /// Here we choose MCL UCL and Tinn to check bilateral.
    /// Dictionary：（Key）--- （Value）
    /// MCL --- List of AudTonePointRecord(Left and Right)
    /// UCL --- Same with MCL List of AudTonePointRecord(Left and Right)
    /// Tinn --- Same with MCL List of AudTonePointRecord(Left and Right)
    /// PT_FFAided --- List of AudTonePointRecord(Left and Right)
    /// PT_FFCI --- List of AudTonePointRecord(Left and Right)
    /// PT_FF --- List of AudTonePointRecord(Left and Right)
    /// </returns>
    public static Dictionary<string, List<AudTonePointRecord>> MarkBilateralInOverlaidChartByFrequency(PureToneDataPureToneTest test, int frequency)
    {
        Dictionary<string, List<AudTonePointRecord>> results = new Dictionary<string, List<AudTonePointRecord>>();
        List<AudTonePointRecord> matchedPoints = new List<AudTonePointRecord>();
        // None pure tone test contains bilaterals.
        if (test.TestType == AudTestType.Ten)
        {
            return results;
        }
        IEnumerable<AudTonePointRecord> leftPoints = GetBilateralInFrequency(test, EarSide.Left, frequency);
        IEnumerable<AudTonePointRecord> rightPoints = GetBilateralInFrequency(test, EarSide.Right, frequency);
        // Resetting before the empty check clears stale markers from an earlier run, including
        // when the other side no longer has a matching point.
        ResetBilateralsFlags(leftPoints);
        ResetBilateralsFlags(rightPoints);
        // The flags on both sides were already cleared, so when one side has no bilateral points,
        // the points on the other side end up with both bilateral flags false.
        if (leftPoints == null || leftPoints.Count() == 0 || rightPoints == null || rightPoints.Count() == 0)
        {
            return results;
        }
        if (test.TestType != AudTestType.HL)
        {
            // By this point both sequences are non-null and non-empty, so these null fallbacks
            // never apply. Only the first point per side is used, because an MCL, UCL or Tinn test
            // holds a single point per frequency.
            AudTonePointRecord lPt = leftPoints == null || !leftPoints.Any() ? null : leftPoints.First();
            AudTonePointRecord rPt = rightPoints == null || !rightPoints.Any() ? null : rightPoints.First();
            MarkTwoBilateralsInSameFrequency(lPt, rPt);
            matchedPoints.Add(lPt);
            matchedPoints.Add(rPt);
            // The key is the test type name alone. For pure tone tests it is the type name, an
            // underscore and the conduction type, for example "PureTone_FF".
            results[test.TestType.ToString()] = matchedPoints;
        }
        else
        {
            IEnumerable<AudTonePointRecord> combined = leftPoints.Concat(rightPoints);
            IEnumerable<IGrouping<SymbolConductionTypes, AudTonePointRecord>> groups =
                combined.GroupBy(i => i.ConductionType).Where(g => g.Count() == 2);
            if (groups.Any())
            {
                Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> matched = groups.ToDictionary(g => g.Key, g => g.ToList());
                foreach (SymbolConductionTypes sct in matched.Keys)
                {
                    // GroupBy keeps source order and the sequence is left points followed by right
                    // points, so element 0 is the left point and element 1 the right one. This
                    // holds only because each group was filtered to exactly two members.
                    AudTonePointRecord lPt = matched[sct].ElementAt(0);
                    AudTonePointRecord rPt = matched[sct].ElementAt(1);
                    // Change points flag
                    MarkTwoBilateralsInSameFrequency(lPt, rPt);
                    // A empty flags dictionary means no bilaterals has been found.
                    results[test.TestType.ToString() + "_" + sct.ToString()] = matched[sct];
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Set IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency and HasHigherLevelBiSymbol for both of two points。
    /// </summary>
    /// <param name="first">First point for comparing。May be null</param>
    /// <param name="second">Another point for comparing。May be null</param>
    private static void MarkTwoBilateralsInSameFrequency(AudTonePointRecord first, AudTonePointRecord second)
    {
        // When only one point is present, it is marked as having no bilateral partner, so no
        // shared marker is drawn for it.
        if (first == null && second == null)
        {
            // do nothing
            return;
        }
        else if (first != null && second == null)
        {
            first.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = false;
            first.Wrapper.HasHigherLevelBiSymbol = false;
        }
        else if (first == null && second != null)
        {
            second.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = false;
            second.Wrapper.HasHigherLevelBiSymbol = false;
        }
        else if (first != null && second != null)
        {
            first.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = true;
            second.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = true;
            // The mark will be on the which has the higher intensity level.
            if (first.StimulusLevel >= second.StimulusLevel)
            {
                first.Wrapper.HasHigherLevelBiSymbol = true;
                second.Wrapper.HasHigherLevelBiSymbol = false;
            }
            else
            {
                first.Wrapper.HasHigherLevelBiSymbol = false;
                second.Wrapper.HasHigherLevelBiSymbol = true;
            }
        }
    }

    /// <summary>
    /// Get the bilateral points by frequency.
    /// 1)If only left have point, result will be only left ones。
    /// 2)If only right have point, result will be only right ones。
    /// </summary>
    /// <param name="test">Test for PT LDL MCL UCL Tinn</param>
    /// <param name="earSide">EarSide</param>
    /// <param name="frequency">Frequency</param>
    /// <returns>Points List in test. Could be several points for PT LDL NU,but MCL UCL Tinn only have one.Maybe Null。</returns>
    public static IEnumerable<AudTonePointRecord> GetBilateralInFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency)
    {
        Dictionary<int, List<AudTonePointRecord>> frequencyPoints = GetFrequencyPointsDictionary(test, earSide);
        IEnumerable<AudTonePointRecord> bilaterals = null;
        // When the frequency has no points on this side, the result is null rather than empty, so
        // callers have to check for null.
        if (frequencyPoints.Keys.Contains(frequency))
        {
            // Only bilateral points will return.
            bilaterals = frequencyPoints[frequency].Where(i => i.Wrapper.Condition.ApplyBilateralLogic);
        }
        // Maybe null.
        return bilaterals;
    }

    /// <summary>
    /// Generate a dictionary contains the points for some side of the test。The points are grouped by frequency。
    /// </summary>
    /// <param name="test">Test contains all the points for frequency-intensity table.</param>
    /// <param name="earSide">EarSide</param>
    /// <returns>Could be null</returns>
    private static Dictionary<int, List<AudTonePointRecord>> GetFrequencyPointsDictionary(PureToneDataPureToneTest test, EarSide earSide)
    {
        var points = GetOneSidePointsFromPureToneTest(test, earSide, false);
        // Points are grouped by frequency with keys in ascending order. Because every point in a
        // group has the same frequency, the inner OrderBy keeps the group's existing order.
        var pointsHz = points == null ? null : from i in points
                                               group i by i.StimulusFrequency into j
                                               let key = j.Key
                                               orderby key
                                               select j;
        return pointsHz == null
            ? null
            : pointsHz.ToDictionary(g => g.Key, g => g.OrderBy(p => p.StimulusFrequency).ToList());
    }

    /// <summary> Get all audiogram tone points, use standard frequencies.
    ///         For charting.
    /// </summary>
    /// <param name="test">PureToneDataPureToneTest</param>
    /// <param name="earSide">EarSide</param>
    /// <param name="overlaidGraph">if true, frequencies will not be marked within the threshold； if false，the frequencies will be marked within the threshold</param>
    /// <returns>one test points（201 hz、250 hz、301 hz…）. May be null.</returns>
    public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsOneTestForCharting(PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false)
    {
        PrepareChartingForATest(test, earSide, overlaidGraph);

        var points = GetOneSideStardardHzPointsFromPureToneTest(test, earSide, true); // All points
        return points == null ? null : points.ToList();
    }

    /// <summary>This method marks the overlapping of the points for some side of the test, frequency by frequency and intensity level by intensity level。
    /// </summary>
    /// <param name="test">PureToneDataPureToneTest</param>
    /// <param name="earSide">EarSide</param>
    /// <param name="overlaidGraph">if true, frequencies will not be marked within the threshold； if false，the frequencies will be marked within the threshold</param>
    private static void PrepareChartingForATest(PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph)
    {
        var ptGroupedByHz = GetFrequencyPointsDictionary(test, earSide);
        var helper = new Frequencies();
        // This skips frequencies that are no node of the default grid, which is reported as -1.
        foreach (var hz in ptGroupedByHz.Where(p => helper.GetFrequencyNodeDefaultGridMeasurement(p.Key) != -1).ToDictionary(p => p.Key, p => p.Value).Keys)
        {
            // This only receives the out value of IsMCLUCLTinn and is never read.
            string otp = string.Empty;
            var ptByIntensity = GetTestIntensityLevelPointsDictionaryByFrequency(test, earSide, hz, true);
            if (test.TestType == AudTestType.HL)
            {
                // The order matters here. The pairwise AC/BC and free-field overlaps are marked
                // before the per-device free-field pass at each level. Secondary symbols are then
                // decided once per frequency, after all levels are marked.
                foreach (int lvl in ptByIntensity.Keys)
                {
                    // (1)marking for AC BC overlapping --- the overlapping is based on very high level
                    MarkACBCOverlapType(test, lvl, hz);
                    // (2)marking for FFAided and FF overlapping
                    MarkFFAidedFFOverlapType(test, lvl, hz);
                    // (3)marking for FFCI and FF overlapping
                    MarkFFCIFFOverlapType(test, lvl, hz);
                    // FF,FFAided,FFCI - marking
                    MarkFFPointsOverlapType(test, lvl, hz, HearingConditionDevice.Unaided);
                    MarkFFPointsOverlapType(test, lvl, hz, HearingConditionDevice.Aided);
                    MarkFFPointsOverlapType(test, lvl, hz, HearingConditionDevice.CochlearImplant);
                }
                MarkUsingSecondarySymbolsBothSide(test, hz);
            }
            // MCL, UCL and Tinn needs to mark too.
            else if (IsMCLUCLTinn(test, out otp))
            {
                // MCL, UCL and Tinn needs to mark too.
                foreach (int lvl in ptByIntensity.Keys)
                {
                    MarkMclUclTinnPointsOverlapType(test, lvl, hz);
                }
            }
        }
    }

    /// <summary>Get all audiogram tone points, use standard frequencies.
    /// 不分侧的点。
    /// 支持听力。
    /// </summary>
    /// <param name="data">PureToneData</param>
    /// <param name="earSide">不分侧。</param>
    /// <param name="overlaidGraph">if true, frequencies will not be marked within the threshold； if false，the frequencies will be marked within the threshold</param>
    /// <returns>tests points（201 hz、250 hz、301 hz …）. May be null</returns>
    public static List<AudTonePointRecord> GetAudTonePointRdsAllTestForCharting(this PureToneData data, EarSide earSide, bool overlaidGraph = false)
    {
        List<AudTonePointRecord> points = new List<AudTonePointRecord>();
        foreach (PureToneDataPureToneTest test in data.PureToneTest)
        {
            PrepareChartingForATest(test, earSide, overlaidGraph);

            var p = GetOneSideStardardHzPointsFromPureToneTest(test, earSide, true); // All points
            List<AudTonePointRecord> lp = p == null ? null : p.ToList();
            if (lp != null && lp.Any())
            {
                // Each test's points are appended in turn, then ordered by image index for the
                // side, so the drawing order does not depend on test order.
                points = points.Concat(lp).ToList();
            }
        }
        var results = OrderPointsByImageIndex(earSide, points);
        return results == null ? null : results.ToList();
    }

    /// <summary>Prepare for charting(text placements and overlapping) only for one symbol point.</summary>
    /// <param name="test">Pure tone test.</param>
    /// <param name="targetRecord">Symbol point which will be rendered.</param>
    /// <param name="relatedRecord">The side needs to be reloaded。</param>
    /// <param name="overlaidGraph">Currently always true.</param>
    private static void PrepareChartingOnOperation(PureToneDataPureToneTest test, AudTonePointRecord targetRecord, AudTonePointRecord relatedRecord, bool overlaidGraph)
    {
        if (targetRecord == null || test == null)
        {
            return;
        }

        // set flags for target side
        SetSymbolFlags(test, targetRecord);

        // Null if it is non pure tone test
        if (relatedRecord != null)
        {
            SetSymbolFlags(test, relatedRecord);
        }
    }

    /// <summary>Set the flags for left or right side.</summary>
    /// <param name="test">The test which the target belongs to.</param>
    /// <param name="record">The target point.</param>
    private static void SetSymbolFlags(PureToneDataPureToneTest test, AudTonePointRecord record)
    {
        string otp = string.Empty;
        if (test == null)
        {
            return;
        }
        if (test.TestType == AudTestType.HL)
        {
            // Air and bone conduction types re-mark AC/BC overlap and secondary symbols. Each
            // free-field type re-marks only its own pairings and its own device. Any other type
            // leaves all flags unchanged.
            switch (record.ConductionType)
            {
                case SymbolConductionTypes.Phone:
                case SymbolConductionTypes.HFPhone:
                case SymbolConductionTypes.InsertPhone:
                case SymbolConductionTypes.BC:
                case SymbolConductionTypes.BCForehead:
                    // (1)marking for AC BC overlapping --- the overlapping is based on very high level
                    MarkACBCOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
                    // Secondary symbols depend on both ears at this frequency, so they are
                    // re-marked after the AC/BC overlap changes.
                    MarkUsingSecondarySymbolsBothSide(test, record.StimulusFrequency);
                    break;
                case SymbolConductionTypes.FF:
                    // (2)marking for FFAided and FF overlapping
                    MarkFFAidedFFOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
                    // (3)marking for FFCI and FF overlapping
                    MarkFFCIFFOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.Unaided);
                    break;
                case SymbolConductionTypes.FFAided:
                    MarkFFAidedFFOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.Aided);
                    break;
                case SymbolConductionTypes.FFCI:
                    MarkFFCIFFOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.CochlearImplant);
                    break;
                default:
                    return;
            }
        }
        else if (IsMCLUCLTinn(test, out otp))
        {
            MarkMclUclTinnPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
        }
    }
}
}
