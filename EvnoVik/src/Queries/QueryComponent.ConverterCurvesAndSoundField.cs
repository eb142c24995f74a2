/*
 * Builds named point curves for one ear of a pure-tone test, and removes sound-field points drawn
 * with black symbols from a session. Curve building reads the visible and bilateral points of each
 * conduction type, merges or splits them by masking, and sorts every curve by creation index.
 * Sound-field processing first removes the selected points, drops any measurement condition that
 * no longer has points, and then maps non-test-ear occluded statuses to Normal or NoResponse. A
 * last helper picks one ear's AC points at standard frequencies inside the normal range.
 */
namespace EvnoVik.Queries
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Serialization;



    using EvnoVik.Helper;



    #endregion



    public static partial class QueryComponent
    {
        /// <summary>
        /// Returns curve name to point list, with each name being the conduction type's enum name
        /// plus a suffix: Bilateral, Coexist, Masked or Unmasked, or the fixed keys ACCoexist,
        /// ACFMasked and ACUnmasked. Types with no points get no key, so an empty test gives an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<string, List<AudTonePointRecord>> GetNamedCurveDictionaryForTestForConverter(this PureToneDataPureToneTest test, EarSide earSide,
                                                                                                               int startFreq, int endFreq, bool isUKSymbols,
                                                                                                               bool maskUnmaskCohabit = true)
        {
            Dictionary<string, List<AudTonePointRecord>> curveTypesDic = new Dictionary<string, List<AudTonePointRecord>>();

            var pointDictionaryExceptBilateral = GetConductionTypeVisiblePointsDictionaryForTest(test, earSide, startFreq, endFreq);
            // For HL tests the non-bilateral points first pass through FilterOutHLTestSIIPoints;
            // other test types use them as read.
            var primaryCurveDictionary = (test.TestType == AudTestType.HL) ? FilterOutHLTestSIIPoints(pointDictionaryExceptBilateral) : pointDictionaryExceptBilateral;
            var bilateralDictionary = GetConductionTypePointsDictionaryForTestBilateral(test, earSide, startFreq, endFreq);

            var ACPoints = new List<AudTonePointRecord>();
            // Go through the bilateral list and add those to the dictionary
            foreach (SymbolConductionTypes conductionType in bilateralDictionary.Keys)
            {
                var readingList = bilateralDictionary[conductionType];
                var key = conductionType + "Bilateral";
                // For AC types, each key takes the running concatenation of all AC bilateral lists
                // seen so far, since Concat().ToList() makes a new list each time; AC lists [b1]
                // then [b2] give the first key [b1] and the second [b1, b2]. Other types keep
                // their own list.
                if (readingList.Any() && conductionType.IsACConduction())
                {
                    ACPoints = ACPoints.Concat(readingList).ToList();
                    curveTypesDic[key] = ACPoints;
                }
                else if (readingList.Any())
                {
                    curveTypesDic[key] = readingList;
                }
            }

            // For HL tests, masked and all start with the bilateral AC points, so ACCoexist and
            // ACUnmasked also carry them; unmasked always starts empty.
            var masked = (test.TestType == AudTestType.HL) ? ACPoints : new List<AudTonePointRecord>();
            var unmasked = new List<AudTonePointRecord>();
            var all = (test.TestType == AudTestType.HL) ? ACPoints : new List<AudTonePointRecord>();

            // Go through all the other points and add those
            foreach (SymbolConductionTypes conductionType in primaryCurveDictionary.Keys)
            {
                var coexistKey = conductionType + "Coexist";
                var maskedKey = conductionType + "Masked";
                var unmaskedKey = conductionType + "Unmasked";

                var readingList = primaryCurveDictionary[conductionType];

                if (readingList == null || !readingList.Any())
                    continue;

                // The merged form is used only when cohabiting is allowed and UK symbols are off;
                // UK symbols always get the masked/unmasked split.
                if (maskUnmaskCohabit && !isUKSymbols)
                {
                    if (conductionType.IsACConduction())
                    {
                        // All AC types collapse into one ACCoexist curve; for an HL test with
                        // bilateral [b1] and AC points [a1, a2] it becomes [b1, a1, a2] before
                        // sorting.
                        masked = masked.Concat(readingList).ToList();
                        curveTypesDic["ACCoexist"] = masked;
                    }
                    else
                    {
                        curveTypesDic[coexistKey] = readingList;
                    }
                }
                else
                {
                    
                    // A point counts as masked if either condition flag is set and as unmasked
                    // only if both are clear, so the two lists never share a point; null entries
                    // are dropped from both.
                    var maskedList = readingList.Where(p => p != null && (p.Wrapper.Condition.Masked || p.Wrapper.Condition.MclUclTinnTenMasked)).ToList();
                    var unmaskedList = readingList.Where(p => p!=null && (!p.Wrapper.Condition.Masked) && (!p.Wrapper.Condition.MclUclTinnTenMasked)).ToList();
                    
                    if (conductionType.IsACConduction())
                    {
                        if (maskedList.Any())
                        {
                            // Masked AC points of every AC type gather under ACFMasked through the
                            // list named unmasked, and unmasked AC points gather under ACUnmasked
                            // through all.
                            unmasked = unmasked.Concat(maskedList).ToList();
                            curveTypesDic["ACFMasked"] = unmasked.ToList();
                        }
                        if (unmaskedList.Any())
                        {
                            all = all.Concat(unmaskedList).ToList();
                            curveTypesDic["ACUnmasked"] = all.ToList();
                        }
                        continue;
                    }
                    else
                    {
                        if (maskedList.Any())
                        {
                            // Non-AC types keep a masked and an unmasked curve per type.
                            curveTypesDic[maskedKey] = maskedList.ToList();
                        }
                        if (unmaskedList.Any())
                        {
                            curveTypesDic[unmaskedKey] = unmaskedList.ToList();
                        }
                    }
                }
            }

            // Order the readings of each curve by their creation index.
            foreach (string curveTypeKey in curveTypesDic.Keys.ToList())
            {
                curveTypesDic[curveTypeKey] = curveTypesDic[curveTypeKey].OrderBy(i => i.CreationIndex).ToList();
            }
            return curveTypesDic;
        }

        

        /// <summary>
        /// Edits the session in place. Ten and Weber pure-tone tests are left untouched; every
        /// speech test is processed.
        /// </summary>
        public static void ProcessSFPoint(AudSession session)
        {
            if (session.AudData != null && session.AudData.HasPureToneData)
            {
                // Go through all the PT tests
                // Remove the black non-bilateral SF points
                // Reset the non-test-ear statuses of the remaining points
                var ptTests = session.AudData.PureToneData.PureToneTest.Where(t => t.TestType != AudTestType.Ten && t.TestType != AudTestType.Weber);
                foreach (var t in ptTests)
                {
                    var removedPoints = GetPureToneBlackNonBilateralSfPoints(t);
                    

                    // The points are copied to a list before removal, so the removal loop does not
                    // run over the collection it changes.
                    RemovePointsFromPureToneTest(t, removedPoints != null?removedPoints.ToList() : null);

                    // Only the Status property is changed here, not the collection, so setting it
                    // while enumerating is allowed.
                    var sfNonTestNormalPoints = t.AudTonePoint.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccluded);
                    foreach (var sfPoint in sfNonTestNormalPoints)
                    {
                        sfPoint.TonePointStatus = PointStatus.Normal;
                    }

                    var notestNoResponsePonits = t.AudTonePoint.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse);

                    foreach (var sfPoint in notestNoResponsePonits)
                    {
                        sfPoint.TonePointStatus = PointStatus.NoResponse;
                    }
                }
            }

            if (session.AudData != null && session.AudData.HasSpeechData)
            {
                foreach (var t in session.AudData.SpeechData.SpeechTest)
                {
                    // A speech point is removed when it uses the black SF symbol for its test and
                    // has a known ear side; ToList runs the query before any point is removed.
                    var removedPoints = t.SpeechResultPoint.Where(p => p.UseBlackSFSymbol(t)&& p.GetEarSide(t) != EarSide.Unknown);
                    RemovePointsFromSpeechTest(t, removedPoints != null ? removedPoints.ToList() : null);

                    var sfNonTestNormalPoints = t.SpeechResultPoint.Where(p => p.SpeechPointStatus == PointStatus.NonTestEarOccluded);

                    foreach (var sfPoint in sfNonTestNormalPoints)
                    {
                        sfPoint.SpeechPointStatus = PointStatus.Normal;
                    }

                    var notestNoResponsePonits = t.SpeechResultPoint.Where(p => p.SpeechPointStatus == PointStatus.NonTestEarOccludedNoResponse);

                    foreach (var sfPoint in notestNoResponsePonits)
                    {
                        sfPoint.SpeechPointStatus = PointStatus.NoResponse;
                    }
                }
            }
        }

        /// <summary>
        /// Removes each point, then removes its measurement condition once no other point in the
        /// test refers to that condition's GUID. With A and B sharing condition C, removing both
        /// keeps C after A and drops it after B. A null test or an empty list does nothing.
        /// </summary>
        private static void RemovePointsFromPureToneTest(PureToneDataPureToneTest test, List<AudTonePointRecord> removedPoints)
        {
            if (test == null)
            {
                return;
            }

            if (removedPoints != null && removedPoints.Any())
            {
                foreach (var p in removedPoints)
                {
                    test.AudTonePoint.Remove(p);

                    // Equals excludes the point just removed, in case an equal copy is still in
                    // the list.
                    var nextPoint = test.AudTonePoint.FirstOrDefault(pr => pr != null && pr.AudMeasConditionGUID == p.AudMeasConditionGUID && !pr.Equals(p));

                    if (nextPoint == null)
                    {
                        var condition = test.AudMeasurementConditions.FirstOrDefault(c => c != null && c.GUID == p.AudMeasConditionGUID);

                        test.AudMeasurementConditions.Remove(condition);
                    }
                }
            }
        }

        /// <summary>
        /// Same removal rule as the pure-tone version, applied to speech points and speech
        /// measurement conditions.
        /// </summary>
        private static void RemovePointsFromSpeechTest(SpeechDataSpeechTest test, List<SpeechPointsRecord> removedPoints)
        {
            if (test == null)
            {
                return;
            }

            if (removedPoints != null && removedPoints.Any())
            {
                foreach (var p in removedPoints)
                {
                    test.SpeechResultPoint.Remove(p);

                    var nextPoint = test.SpeechResultPoint.FirstOrDefault(pr => pr != null && pr.SpeechMeasConditionGUID == p.SpeechMeasConditionGUID && !pr.Equals(p));

                    if (nextPoint == null)
                    {
                        var condition = test.SpeechMeasurementConditions.FirstOrDefault(c => c != null && c.GUID == p.SpeechMeasConditionGUID);

                        test.SpeechMeasurementConditions.Remove(condition);
                    }
                }
            }
        }

        /// <summary>
        /// Selects free-field points drawn with a black symbol for the test type whose condition
        /// does not apply bilateral logic. A null test gives an empty list, never null.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetPureToneBlackNonBilateralSfPoints(PureToneDataPureToneTest t)
        {
            var removedPoints = new List<AudTonePointRecord>();
            if (t != null)
            {
                removedPoints = t.AudTonePoint.Where(p => p.IsFFConduction && p.UsingBlackSymbol(t.TestType) && !p.Wrapper.Condition.ApplyBilateralLogic).ToList();
            }


            return removedPoints;

        }

        #region Dask SF

        /// <summary>
        /// Returns null only when the one-side lookup returns null; otherwise it returns a list,
        /// which may be empty.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetOneSideStardardHzACPointsFromTest(PureToneDataPureToneTest toneTest, EarSide earSide)
        {
            var helper = new Helper.Frequencies();

            var onesidePoints = GetOneSidePointsFromPureToneTest(toneTest, earSide, true);

            if (onesidePoints == null)
            {
                return null;
            }

            // A point is kept when its frequency is a standard Hz value within the inclusive min
            // to max of NormalRange and it is an AC conduction point.
            var standerdHzPoints = onesidePoints.Where(p => helper.IsStandardHzFrequency(p.StimulusFrequency) && p.StimulusFrequency >= helper.NormalRange.Min() && p.StimulusFrequency <= helper.NormalRange.Max() && p.IsACConduction);

            if (standerdHzPoints == null)
            {
                return null;
            }

            return standerdHzPoints.ToList();
        }
        #endregion
    }
}
