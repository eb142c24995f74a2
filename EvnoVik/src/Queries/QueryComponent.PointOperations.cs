using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Called when given data point is moved OK or retest flag changed OK.
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dataPoint">To be operated point.</param>
        /// <param name="addPoint"></param>
        /// <param name="allowMaskedUnmaskedCohabit"></param>
        /// <returns>The self created degraded point(BC assigned to unassigned,non-mask to masked,conversion applied asymmetrical point)
        /// OR  Manually removed degraded point after verified ok.</returns>
        public static AudTonePointRecord OperationOnFrequency(PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool allowMaskedUnmaskedCohabit)
        {
            AudTonePointRecord removed = null;
            if (addPoint)
            {
                if (test == null) return removed;
                //attach point to test if not alread
                if (!test.AudTonePoint.Contains(dataPoint))
                {
                    test.AudTonePoint.Add(dataPoint);
                }

                var allowCohabituation = allowMaskedUnmaskedCohabit;
                // UK symbol rules for HL air conduction override the caller's choice, so masked
                // and unmasked AC points never share a frequency under that set.
                if (CanApplyUKACLogic(test, dataPoint)) { allowCohabituation = false; }

                //get similar point on opposite side if available
                var usingBlackSymbol = dataPoint.UsingBlackSymbol(test.TestType);
                // Excluding the operated point itself, and any nulls, means a point already in the
                // test is never reported as its own clash.
                var theSameFrequencyAudTonePointDatas = GetPointsByCategoryAndFrequency(test, dataPoint
                    .Wrapper.Condition, dataPoint.StimulusFrequency, allowCohabituation, blackSymbol: usingBlackSymbol)
                    ?.Where(i => i != null && !ReferenceEquals(i, dataPoint));
                // Deferred queries: they re-read the test's point list each time they are
                // enumerated, so points removed below drop out of later checks. If
                // GetPointsByCategoryAndFrequency returns null, enumerating these throws, even
                // though the null check further down tolerates it.
                var theSameFrequencyAudTonePointDatasForUnassignedBC = theSameFrequencyAudTonePointDatas
                    .Where(i => i.IsBCUnassigned);
                var theSameFrequencyAudTonePointDatasForFHBC = theSameFrequencyAudTonePointDatas
                    .Where(i => !theSameFrequencyAudTonePointDatasForUnassignedBC.Contains(i));

                //when there's a same frequency with \ with diff mask (cohabitation for unmasked, same for normal and masked)
                if (theSameFrequencyAudTonePointDatas != null && theSameFrequencyAudTonePointDatas.Count() > 0)
                {
                    // An unassigned BC point only displaces another unassigned BC point. Forehead
                    // and assigned points at that frequency are left alone here.
                    if (dataPoint.IsBCUnassigned)
                    {
                        //when BC unassigned operated point appear, then get BC unassigned same freq point and remove it from test
                        removed = theSameFrequencyAudTonePointDatasForUnassignedBC.FirstOrDefault(i => i.IsBCUnassigned);
                        if (removed != null)
                            test.AudTonePoint.Remove(removed);
                    }
                    else if (!allowCohabituation)
                    {
                        //when cohabitaion not allowed(normal or mask) simply remove from test and return removed point 
                        removed = theSameFrequencyAudTonePointDatasForFHBC.FirstOrDefault();
                        if (removed != null)
                            test.AudTonePoint.Remove(removed);
                    }
                    else
                    {
                        // The Count() >= 1 test is already implied by the outer Count() > 0 only
                        // when the unassigned-BC subset is empty; with only unassigned-BC clashes
                        // this branch removes nothing.
                        if (allowCohabituation && theSameFrequencyAudTonePointDatasForFHBC.Count() >= 1)
                        {
                            if (dataPoint.ConductionType == SymbolConductionTypes.BCForehead)
                            {
                                //The last 2 options (without the isolation and 3 digit symbol black coloured symbol) should be identical to the current situation.
                                removed = theSameFrequencyAudTonePointDatasForFHBC.FirstOrDefault();
                                if (removed != null)
                                    test.AudTonePoint.Remove(removed);
                            }
                            else
                            {
                                //Choice of non-masked x or masked > / < symbols 
                                //remove the point with the same masking only
                                removed = theSameFrequencyAudTonePointDatasForFHBC.FirstOrDefault(p =>
                                    p.Wrapper.Condition.Masked == dataPoint.Wrapper.Condition.Masked);
                                if (removed != null)
                                    test.AudTonePoint.Remove(removed);

                                //keep the point with the other masking, but hide it and refresh its symbol flags
                                var forReUsing = theSameFrequencyAudTonePointDatasForFHBC.FirstOrDefault(p =>
                                    p.Wrapper.Condition.Masked != dataPoint.Wrapper.Condition.Masked);
                                if (forReUsing != null)
                                {
                                    forReUsing.Wrapper.IsVisible = false;
                                    SetSymbolFlags(test, forReUsing);
                                }
                            }
                        }
                    }
                }

                // A clash at the same side and frequency takes precedence, so at most one point is
                // ever removed per call and the opposite-ear search below runs only when nothing
                // was removed here.
                if (removed != null) return removed;

                //when the operated point is BCUnassigned manulally then get the opposite BCUnassigned
                if (dataPoint.IsBCUnassigned)
                {
                    //unassigned bc doesnt have highest piority set up, need this to discover cohabitated bc
                    var conditionCopied = dataPoint.Wrapper.Condition.Clone();
                    conditionCopied.EarSide = conditionCopied.EarSide.OppositeSideEar();
                    var oppositePointsOnTheSameFrequencyWithMasked = GetPointsByCategoryAndFrequency(test,
                        conditionCopied, dataPoint.StimulusFrequency, allowCohabituation, false);
                    removed = oppositePointsOnTheSameFrequencyWithMasked?.FirstOrDefault(p => p.IsBCUnassigned);
                    if (removed != null)
                        test.AudTonePoint.Remove(removed);
                }
                else if (dataPoint.IsBCUnmaskedForehead)
                {
                    //unmasked bc doesnt have highest piority set up, need this to discover cohabitated bc
                    var conditionCopied = dataPoint.Wrapper.Condition.Clone();
                    conditionCopied.EarSide = conditionCopied.EarSide.OppositeSideEar();
                    var oppositePointsOnTheSameFrequencyWithMasked = GetPointsByCategoryAndFrequency(test,
                        conditionCopied, dataPoint.StimulusFrequency, allowCohabituation, false);
                    removed = oppositePointsOnTheSameFrequencyWithMasked?.FirstOrDefault(p =>
                        p.IsBCUnmaskedForehead);
                    if (removed != null)
                        test.AudTonePoint.Remove(removed);
                }
                else if (dataPoint.UsingBlackSymbol(test.TestType))
                {
                    //remove the black symbol isolated point
                    var conditionCopied = dataPoint.Wrapper.Condition.Clone();
                    conditionCopied.EarSide = conditionCopied.EarSide.OppositeSideEar();
                    var oppositePointsOnTheSameFrequencyWithMasked = GetPointsByCategoryAndFrequency(test,
                        conditionCopied, dataPoint.StimulusFrequency, allowCohabituation, true);
                    removed = oppositePointsOnTheSameFrequencyWithMasked?.FirstOrDefault(p =>
                        p.UsingBlackSymbol(test.TestType));
                    if (removed != null)
                        test.AudTonePoint.Remove(removed);
                }
            }
            else
            {
                //if its removing operation, then remove the dp
                removed = dataPoint;
                RemovePointFromTest(test, dataPoint);
            }

            return removed;
        }

        /// <summary>
        /// when a point is removed and a new point added the offsetting point(previous one) should be removed
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dataPoint"></param>
        private static void RemovePointFromTest(PureToneDataPureToneTest test, AudTonePointRecord dataPoint)
        {
            // The Contains guard makes removal a no-op for a null test or a point not attached.
            // This covers repeated removes of the same point.
            if (test != null && test.AudTonePoint.Contains(dataPoint))
                test.AudTonePoint.Remove(dataPoint);
        }

        /// <summary>  Note: Same as normal operation except Weber is unilateral 
        /// Called when given data point is moved OK or retest flag changed OK.
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dataPoint">To be operated point.</param>
        /// <param name="addPoint"></param>
        /// <returns>The self created degraded point(BC assigned to unassigned,non-mask to masked,conversion applied asymmetrical point)
        /// OR  Manually removed degraded point after verified ok.</returns>
        public static AudTonePointRecord OperationOnFrequencyForWeber(PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint)
        {
            AudTonePointRecord removed = null;

            if (addPoint)
            {
                // Only Weber tests are handled; any other test type adds nothing and returns null.
                if (test == null || test.TestType != AudTestType.Weber) return removed;

                //attach point to test if not already
                if (!test.AudTonePoint.Contains(dataPoint))
                {
                    test.AudTonePoint.Add(dataPoint);
                }

                //get diff dp who has the same frequency
                var otherDPWithSameFreq = test.AudTonePoint
                    .FirstOrDefault(i => i.StimulusFrequency == dataPoint.StimulusFrequency && !ReferenceEquals(i, dataPoint));
                if (otherDPWithSameFreq != null)
                {
                    //remove the other point at the same frequency
                    test.AudTonePoint.Remove(otherDPWithSameFreq);
                    removed = otherDPWithSameFreq;
                }
            }
            else
            {
                //if its removing operation, then remove the dp
                removed = dataPoint;
                RemovePointFromTest(test, dataPoint);
            }

            return removed;
        }

        /// <summary>
        /// Is UK Logic applicable
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dataPoint"></param>
        /// <returns>true, if Uk logic can be applied</returns>
        private static bool CanApplyUKACLogic(PureToneDataPureToneTest test, AudTonePointRecord dataPoint)
        {
            // UK logic requires all three: the UK symbol set, an HL test, and an AC conduction
            // point. Bone points and other test types always fall back to the caller's flag.
            if (SymbolImages.SymbolSet.IsUKSet && test.TestType == AudTestType.HL && dataPoint.ConductionType.IsACConduction())
                return true;
            return false;
        }


        /// <summary>
        /// - In the UK set only, when AC symbols are not masked, there should be a check on each operation of each point to determine if 2 symbols are required. 
        /// </summary>
        private static void SetUseSecondarySymbolsFlag(PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool IsUKForConverter = false)
        {
            // IsUKForConverter forces the check even when the symbol set is null or the test is
            // not HL.
            if ((SymbolImages.SymbolSet != null && SymbolImages.SymbolSet.UsingSecondSymbol(dataPoint.ConductionType.IsACConduction(), dataPoint.Wrapper.Condition.Masked) && test.TestType == AudTestType.HL) || IsUKForConverter)
            {
                IEnumerable<AudTonePointRecord> earAirPoints = GetAllPointsByCategoryAndFrequency(test, dataPoint.Wrapper.Condition.EarSide, SignalOutputTypeDevice.AirConductor, true, dataPoint.StimulusFrequency);
                IEnumerable<AudTonePointRecord> unmaskEarPhonePoints = GetAllPointsByCategoryAndFrequency(test, dataPoint.Wrapper.Condition.EarSide, SignalOutputTypeDevice.InsertPhone, true, dataPoint.StimulusFrequency);

                IEnumerable<AudTonePointRecord> pointsUsedFor2ndSymbolValidation = null;
                // Either query may be null. When both are null the validation set stays null and
                // the flags are left unchanged.
                if (earAirPoints != null && unmaskEarPhonePoints != null)
                {
                    pointsUsedFor2ndSymbolValidation = earAirPoints.Concat(unmaskEarPhonePoints);
                }
                else if (unmaskEarPhonePoints != null)
                {
                    pointsUsedFor2ndSymbolValidation = unmaskEarPhonePoints;
                }
                else
                {
                    pointsUsedFor2ndSymbolValidation = earAirPoints;
                }

                // step 4: Check if there are any 2 dB above or any 2 dB below the current audiogram point marked for the same frequency (x or >).
                if (pointsUsedFor2ndSymbolValidation != null && pointsUsedFor2ndSymbolValidation.Any())
                {
                    // Any same-ear air or insert point at this frequency enables second-symbol
                    // handling; whether it is shown depends on the 2 dB check.
                    dataPoint.Wrapper.UsingSecondSymbol = true;

                    // step 7 & 8 : yes, 2 dB above or below is marked! don't charat 2nd symbol.
                    var tonesWithin2dB = pointsUsedFor2ndSymbolValidation.Where(p => p != null && Math.Abs(p.StimulusLevel - dataPoint.StimulusLevel) <= 2);
                    if (tonesWithin2dB != null && tonesWithin2dB.Any())
                    {
                        dataPoint.Wrapper.ShowSecondSymbol = false;
                        //step 8 : the point is marked as invisible.
                        dataPoint.Wrapper.IsVisible = false;
                    }
                    else
                    {
                        dataPoint.Wrapper.ShowSecondSymbol = true;
                        dataPoint.Wrapper.IsVisible = true;
                    }
                }
                else
                {
                    // step 5
                    dataPoint.Wrapper.UsingSecondSymbol = false;
                }
            }
        }

        private static void MarkUsingSecondarySymbols(PureToneDataPureToneTest test, EarSide earSide, int frequency)
        {
            // Dereferences SymbolSet without a null check, unlike SetUseSecondarySymbolsFlag.
            if (SymbolImages.SymbolSet.IsUKSet && test.TestType == AudTestType.HL)
            {
                var pointsToBeMARKED = GetAllPointsByCategory(test, earSide)
                        .Where(p =>
                            p != null &&
                            p.StimulusFrequency == frequency &&
                            p.ConductionType.IsACConduction() &&
                            p.Wrapper.Condition.Masked == false);

                if (pointsToBeMARKED.Any())
                {
                    foreach (var dataPoint in pointsToBeMARKED)
                    {
                        SetUseSecondarySymbolsFlag(test, dataPoint);
                    }
                }
            }
        }

        private static void MarkUsingSecondarySymbolsBothSide(PureToneDataPureToneTest test, int frequency)
        {
            MarkUsingSecondarySymbols(test, EarSide.Left, frequency);
            MarkUsingSecondarySymbols(test, EarSide.Right, frequency);
        }

        private static void MarkUsingSecondarySymbols(bool isUKSymbolSet, PureToneDataPureToneTest test, EarSide earSide, int frequency)
        {
            if (isUKSymbolSet && test.TestType == AudTestType.HL)
            {
                // Only unmasked AC points at this exact frequency on one ear are rechecked. Masked
                // and bone points keep their current flags.
                var pointsToBeMARKED = GetAllPointsByCategory(test, earSide)
                        .Where(p =>
                            p != null &&
                            p.StimulusFrequency == frequency &&
                            p.ConductionType.IsACConduction() &&
                            p.Wrapper.Condition.Masked == false);

                if (pointsToBeMARKED.Any())
                {
                    foreach (var dataPoint in pointsToBeMARKED)
                    {
                        SetUseSecondarySymbolsFlag(test, dataPoint, isUKSymbolSet);
                    }
                }
            }
        }

        /// <summary>
        /// 1. Q: combined tests are present, and left tabs have RE, and right tabs have LE... 
        /// if I view the removed right overlaid charts, do I see the chart with the PTA onset and pressure PTA information on the LEFT side and RIGHT 
        /// tab should be removed. Conversely, if I view a removed left overlaid chart, do I see the chart with PTA onset and pressure PTA on the RIGHT and LEFT tab should be removed.
        /// S: Overlaid chart tabs should not be visible if tab contains only a combined test.
        /// </summary>
        /// <param name="test"></param>
        /// <param name="earSide"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsOneTestForOverlaidChart(
            PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false)
        {
            // The earSide and overlaidGraph arguments are not used. Both ears are always gathered
            // and merged.
            var leftPointRds = GetAudTonePointRdsOneTestForCharting(test, EarSide.Left, true);
            var rightPointRds = GetAudTonePointRdsOneTestForCharting(test, EarSide.Right, true);
            return AudTonePointRdsOrderedByImagedIndexOverlaidChart(leftPointRds, rightPointRds);
        }

        /// <summary>
        /// 1. Q: combined tests are present, and left tabs have RE, and right tabs have LE... 
        /// if I view the removed right overlaid charts, do I see the chart with the PTA onset and pressure PTA information on the LEFT side and RIGHT 
        /// tab should be removed. Conversely, if I view a removed left overlaid chart, do I see the chart with PTA onset and pressure PTA on the RIGHT and LEFT tab should be removed.
        /// S: Overlaid chart tabs should not be visible if tab contains only a combined test.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="earSide"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsAllTestForOverlaidChart(
            PureToneData data, EarSide earSide, bool overlaidGraph = false)
        {
            var leftPointRds = GetAudTonePointRdsAllTestForCharting(data, EarSide.Left, true);
            var rightPointRds = GetAudTonePointRdsAllTestForCharting(data, EarSide.Right, true);
            return AudTonePointRdsOrderedByImagedIndexOverlaidChart(leftPointRds, rightPointRds);
        }


        /// <summary>
        /// Call this one only.
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dataPoint">Being  operated data point.To be operated point</param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdByOperationAtFreqOneTest(
            PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool overlaidGraph, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            removed = null;
            // Non-standard frequencies return null before any change is made, so the test is not
            // modified and removed stays null.
            if (!new Frequencies().IsStandardHzFrequency(dataPoint.StimulusFrequency))
            {
                return null;
            }

            var frequencyAllAudTonePointRdsByOperation = GetFrequencyAudTonePointRdsByOperation(
                test, dataPoint, addPoint, overlaidGraph, allowMaskedUnmaskedCohabit, out removed);

            // If the operated ear has no points at this frequency after the operation, for example
            // after removing its last point, null is returned.
            if (frequencyAllAudTonePointRdsByOperation.Keys.Contains(dataPoint.Wrapper.Condition.EarSide))
            {
                var currentSide = frequencyAllAudTonePointRdsByOperation[dataPoint.Wrapper.Condition.EarSide];
                if (currentSide != null && currentSide.Any())
                {
                    IEnumerable<AudTonePointRecord> otherSide = null;
                    // The opposite ear is added only for overlaid charts. The current ear comes
                    // first and the other ear follows it.
                    if (overlaidGraph && frequencyAllAudTonePointRdsByOperation.Keys.Contains(dataPoint.Wrapper.Condition.EarSide.OppositeSideEar()))
                    {
                        otherSide = frequencyAllAudTonePointRdsByOperation[dataPoint.Wrapper.Condition.EarSide.OppositeSideEar()];
                    }

                    if (otherSide != null && otherSide.Any())
                    {
                        if (currentSide == null) return null;
                        return currentSide.Concat(otherSide);
                    }
                    else
                    {
                        return currentSide;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Call this one only.
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dataPoint">Being  operated data point.To be operated point</param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsByOperationAtFreqAllTests(
            PureToneData toneData, PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool overlaidGraph, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            removed = null;
            if (!new Frequencies().IsStandardHzFrequency(dataPoint.StimulusFrequency)) return null;

            var frequencyAllAudTonePointRdsByOperation = GetFrequencyAudTonePointRdsByOperationPureTone(
                toneData, test, dataPoint, addPoint, overlaidGraph, allowMaskedUnmaskedCohabit, out removed);

            if (frequencyAllAudTonePointRdsByOperation.Keys.Contains(dataPoint.Wrapper.Condition.EarSide))
            {
                var currentSide = frequencyAllAudTonePointRdsByOperation[dataPoint.Wrapper.Condition.EarSide];
                if (currentSide != null && currentSide.Any())
                {
                    IEnumerable<AudTonePointRecord> otherSide = null;

                    if (overlaidGraph)
                    {
                        if (overlaidGraph && frequencyAllAudTonePointRdsByOperation.Keys.Contains(dataPoint.Wrapper.Condition.EarSide.OppositeSideEar()))
                        {
                            otherSide = frequencyAllAudTonePointRdsByOperation[dataPoint.Wrapper.Condition.EarSide.OppositeSideEar()];
                        }
                    }

                    if (otherSide != null && otherSide.Any())
                    {
                        if (currentSide == null) return null;
                        return currentSide.Concat(otherSide);
                    }
                    else
                    {
                        return currentSide;
                    }
                }
            }
            return null;
        }

        private static Dictionary<EarSide, List<AudTonePointRecord>> GetFrequencyAudTonePointRdsByOperationPureTone(
            PureToneData data, PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool overlaidGraph, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            // A null test takes this branch, because null differs from Weber.
            if (test?.TestType != AudTestType.Weber)
            {
                removed = OperationOnFrequency(test, dataPoint, addPoint, allowMaskedUnmaskedCohabit);
                PrepareChartingOnOperation(test, dataPoint, removed, overlaidGraph);
            }
            else
            {
                removed = OperationOnFrequencyForWeber(test, dataPoint, addPoint);
            }
            var oneSidePoints = new Dictionary<EarSide, List<AudTonePointRecord>>();

            // The chart list is rebuilt from the whole PureToneData after the operation, so it
            // reflects points from all tests at this frequency, not only the edited test.
            var currentSidePointRds = GetOneSidePointsFromPureToneData(data, dataPoint.Wrapper.Condition.EarSide, visibleOnly: true)
                ?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency).ToList();
            if (currentSidePointRds != null && currentSidePointRds.Any())
            {
                oneSidePoints[dataPoint.Wrapper.Condition.EarSide] = currentSidePointRds;
            }
            // For a single-ear chart the opposite ear is never read. The returned dictionary then
            // holds at most the operated ear.
            if (overlaidGraph)
            {
                var otherSidePointRds = GetOneSidePointsFromPureToneData(data, dataPoint.Wrapper.Condition.OtherSide, visibleOnly: true)
                    ?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency).ToList();
                if (otherSidePointRds != null && otherSidePointRds.Any())
                {
                    oneSidePoints[dataPoint.Wrapper.Condition.OtherSide] = otherSidePointRds;
                }
            }
            return oneSidePoints;
        }

        private static Dictionary<EarSide, List<AudTonePointRecord>> GetFrequencyAudTonePointRdsByOperation(
            PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool overlaidGraph, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            var oneSidePoints = new Dictionary<EarSide, List<AudTonePointRecord>>();
            // The operation and symbol preparation must run before the lists are read, so the
            // returned points show the state after the add or remove.
            if (test?.TestType != AudTestType.Weber)
            {
                removed = OperationOnFrequency(test, dataPoint, addPoint, allowMaskedUnmaskedCohabit);
                PrepareChartingOnOperation(test, dataPoint, removed, overlaidGraph);
            }
            else
            {
                removed = OperationOnFrequencyForWeber(test, dataPoint, addPoint);
            }

            var currentSidePointRds = GetOneSidePointsFromPureToneTest(test, dataPoint.Wrapper.Condition.EarSide, true)
                ?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency)?.ToList();
            if (currentSidePointRds != null && currentSidePointRds.Any())
            {
                oneSidePoints[dataPoint.Wrapper.Condition.EarSide] = currentSidePointRds;
            }
            if (overlaidGraph)
            {
                var otherSidePointRds = GetOneSidePointsFromPureToneTest(test, dataPoint.Wrapper.Condition.OtherSide, true)
                    ?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency)?.ToList();
                if (otherSidePointRds != null && otherSidePointRds.Any())
                {
                    oneSidePoints[dataPoint.Wrapper.Condition.OtherSide] = otherSidePointRds;
                }
            }
            return oneSidePoints;
        }

        /// <summary>
        /// Overlaid chart stuff.
        /// </summary>
        /// <param name="dataPoint"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsByOperationAtFreqOverlaidChartOneTest(
            PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            removed = null;
            if (!new Frequencies().IsStandardHzFrequency(dataPoint.StimulusFrequency))
            {
                return null;
            }

            //left overlaid, right overlaid, current side only.
            var oneSideAudTonePointRd = GetAudTonePointRdByOperationAtFreqOneTest(
                test, dataPoint, addPoint, true, allowMaskedUnmaskedCohabit, out removed);
            var otherSideAudTonePointRdsOrderedByImageIndex = GetOneSidePointsFromPureToneTest(test, dataPoint.Wrapper.Condition.OtherSide, true)
                ?.Where(i => i != null && i.StimulusFrequency == dataPoint.StimulusFrequency);
            if (oneSideAudTonePointRd != null && otherSideAudTonePointRdsOrderedByImageIndex != null)
                oneSideAudTonePointRd = oneSideAudTonePointRd.Except(otherSideAudTonePointRdsOrderedByImageIndex).ToList();

            IEnumerable<AudTonePointRecord> leftSideRds = null;
            IEnumerable<AudTonePointRecord> rightSideRds = null;
            // An EarSide that is neither Left nor Right leaves both lists null, and an empty list
            // is returned.
            if (dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
            {
                leftSideRds = oneSideAudTonePointRd;
                rightSideRds = otherSideAudTonePointRdsOrderedByImageIndex;
            }
            else if (dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
            {
                rightSideRds = oneSideAudTonePointRd;
                leftSideRds = otherSideAudTonePointRdsOrderedByImageIndex;
            }

            return AudTonePointRdsOrderedByImagedIndexOverlaidChart(leftSideRds, rightSideRds);
        }

        /// <summary>
        /// Overlaid chart stuff.
        /// </summary>
        /// <param name="dataPoint"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsByOperationAtFreqOverlaidChartAllTests(
            PureToneData toneData, PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            removed = null;
            if (!new Frequencies().IsStandardHzFrequency(dataPoint.StimulusFrequency))
            {
                return null;
            }

            //left overlaid, right overlaid, current side only.
            var oneSideAudTonePointRd = GetAudTonePointRdsByOperationAtFreqAllTests(
                toneData, test, dataPoint, addPoint, true, allowMaskedUnmaskedCohabit, out removed);
            var otherSideAudTonePointRdsOrderedByImageIndex = GetOneSidePointsFromPureToneData(toneData, dataPoint.Wrapper.Condition.OtherSide, true)
                ?.Where(i => i != null && i.StimulusFrequency == dataPoint.StimulusFrequency);
            if (oneSideAudTonePointRd != null && otherSideAudTonePointRdsOrderedByImageIndex != null)
                oneSideAudTonePointRd = oneSideAudTonePointRd.Except(otherSideAudTonePointRdsOrderedByImageIndex).ToList();

            IEnumerable<AudTonePointRecord> leftSideRds = null;
            IEnumerable<AudTonePointRecord> rightSideRds = null;
            if (dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
            {
                leftSideRds = oneSideAudTonePointRd;
                rightSideRds = otherSideAudTonePointRdsOrderedByImageIndex;
            }
            else if (dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
            {
                rightSideRds = oneSideAudTonePointRd;
                leftSideRds = otherSideAudTonePointRdsOrderedByImageIndex;
            }

            return AudTonePointRdsOrderedByImagedIndexOverlaidChart(leftSideRds, rightSideRds);
        }

        /// <summary>
        /// Call this in code ONLY. 
        /// </summary>
        /// <param name="leftSideRds"></param>
        /// <param name="rightSideRds"></param>
        /// <returns></returns>
        private static IEnumerable<AudTonePointRecord> AudTonePointRdsOrderedByImagedIndexOverlaidChart(IEnumerable<AudTonePointRecord> leftSideRds, IEnumerable<AudTonePointRecord> rightSideRds)
        {
            var mergedRdsOrderedByImagedIndex = new List<AudTonePointRecord>();

            //if no both rds, return empty list
            if ((leftSideRds == null || !leftSideRds.Any()) && (rightSideRds == null || !rightSideRds.Any())) { return mergedRdsOrderedByImagedIndex; }

            if (leftSideRds != null && leftSideRds.Any() && rightSideRds != null && rightSideRds.Any())
            {
                leftSideRds = OrderOneSidePointsByImageIndex(EarSide.Left, leftSideRds);
                rightSideRds = OrderOneSidePointsByImageIndex(EarSide.Right, rightSideRds);
                //Right over left.
                mergedRdsOrderedByImagedIndex = rightSideRds.Concat(leftSideRds).ToList();
            }
            else if (leftSideRds != null && leftSideRds.Any())
            {
                mergedRdsOrderedByImagedIndex = OrderOneSidePointsByImageIndex(EarSide.Left, leftSideRds).ToList();
            }
            else
            {
                // Reached only when the right list is non-empty, since the both-empty case
                // returned earlier.
                mergedRdsOrderedByImagedIndex = OrderOneSidePointsByImageIndex(EarSide.Right, rightSideRds).ToList();
            }

            return mergedRdsOrderedByImagedIndex;
        }

        /// <summary>
        /// Call this in code ONLY.  
        /// </summary>
        /// <param name="earside"></param>
        /// <param name="oneSidePositions"></param>
        /// <returns></returns>
        private static IEnumerable<AudTonePointRecord> OrderOneSidePointsByImageIndex(EarSide earside, IEnumerable<AudTonePointRecord> oneSidePositions)
        {
            // Each ear sorts by its own image index property. Passing the wrong side orders the
            // points by the other ear's index. ToList makes the order a snapshot, so later changes
            // to the points do not reorder it.
            if (earside == EarSide.Left)
                oneSidePositions = oneSidePositions.OrderBy(r => r.LeftImageIndex).ToList();
            else
                oneSidePositions = oneSidePositions.OrderBy(r => r.RightImageIndex).ToList();
            return oneSidePositions;
        }
    }
}
