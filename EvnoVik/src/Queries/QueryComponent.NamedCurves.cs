/*
 * Builds the named point series ("curves") that an audiogram draws for one ear of a pure-tone
 * test, and marks which neighbouring points are joined by line segments. Points are first grouped
 * by conduction type, from visible monaural points and from bilateral points, and optionally
 * limited to a frequency range. GetNameCurveDictionaryForTest then merges and splits those groups
 * into string-keyed curves by masking state, symbol colour and the maskUnmaskCohabit mode.
 * MarkLineIndexInPointsForACurve writes line indices onto each point's Wrapper, and those indices
 * are what tie consecutive points into one segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Only points whose Wrapper.IsVisible is set are kept. Keys go into the dictionary in enum
        /// order, and each list is sorted by StimulusFrequency. The frequency range is applied only
        /// when both bounds are given.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>>
            GetConductionTypeVisiblePointsDictionaryForTest(PureToneDataPureToneTest test, EarSide earSide, int? startFreq, int? endFreq)
        {
            if (test == null) return null;

            var points = GetAllPointsByCategory(test, earSide).Where(p => p.Wrapper.IsVisible);

            var dic = points?.GroupBy(i => i.ConductionType).OrderBy(j => j.Key).ToDictionary(g => g.Key, g => g.OrderBy(p => p.StimulusFrequency).ToList());

            if (startFreq.HasValue && endFreq.HasValue)
            {
                GetPointsBetweenTwoFrequencies(startFreq.Value, endFreq.Value, dic);
            }

            return dic;
        }

        /// <summary>
        /// Replaces each list in place with its points from startFreq to endFreq inclusive,
        /// dropping null entries. A key whose list becomes empty is kept. If startFreq is greater
        /// than endFreq, every list ends up empty.
        /// </summary>
        private static void GetPointsBetweenTwoFrequencies(int startFreq, int endFreq, Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> dics)
        {
            // Keys are copied to a list first so that the loop can reassign values in dics while
            // it iterates.
            foreach (var condType in dics.Keys.ToList())
            {
                var query = from p in dics[condType]
                            where p != null && p.StimulusFrequency >= startFreq && p.StimulusFrequency <= endFreq
                            select p;

                dics[condType] = query.ToList();
            }
        }

        /// <summary>
        /// Passing null bounds skips frequency filtering.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>>
            GetConductionTypePointsDictionaryForTestBilateral(PureToneDataPureToneTest test, EarSide earSide)
        { return GetConductionTypePointsDictionaryForTestBilateral(test, earSide, null, null); }

        /// <summary>
        /// Same grouping as the visible-points query, but points come from GetAllPointsByCategory
        /// with the extra true argument and are not filtered on IsVisible.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>>
            GetConductionTypePointsDictionaryForTestBilateral(PureToneDataPureToneTest test, EarSide earSide, int? startFreq, int? endFreq)
        {
            if (test == null)
                return null;

            var points = GetAllPointsByCategory(test, earSide, true);

            var dic = points?.GroupBy(i => i.ConductionType).OrderBy(j => j.Key).ToDictionary(g => g.Key, g => g.OrderBy(p => p.StimulusFrequency).ToList());

            if (startFreq.HasValue && endFreq.HasValue)
            {
                GetPointsBetweenTwoFrequencies(startFreq.Value, endFreq.Value, dic);
            }

            return dic;
        }

        /// <summary>
        /// Name:Curve,
        /// Key: 
        ///     format{condType+Bilateral+FrequencySpan} --> BCForeheadBilateralNarrowBandNoise
        ///     format{condType+FrequencySpan} --> BCForeheadNarrowBandNoise
        /// Value: Corresponding points with visibility==true in the format{condType+FrequencySpan}
        /// </summary>
        public static Dictionary<string, List<AudTonePointRecord>>
            GetNameCurveDictionaryForTest(PureToneDataPureToneTest test, EarSide earSide, int? startFreq, int? endFreq,bool maskUnmaskCohabit=true)
        {
            // Despite its name, pointsLeft holds the visible monaural points for whichever earSide
            // is passed. pointsBlt holds the bilateral points for the same ear.
            var pointsLeft =
                QueryComponent.GetConductionTypeVisiblePointsDictionaryForTest(test, earSide, startFreq, endFreq);

            var pointsBlt = QueryComponent.GetConductionTypePointsDictionaryForTestBilateral(test, earSide, startFreq, endFreq);



            Dictionary<string, List<AudTonePointRecord>> dics = new Dictionary<string, List<AudTonePointRecord>>();

            //masked unmasked cohabit; AC Favor masked, unmasked white
            var ACKey = maskUnmaskCohabit ? "ACCoexist" : "ACFavor_Masked";
            string blateralKey = "Bilateral";

            List<AudTonePointRecord> ACMaskedPoints = new List<AudTonePointRecord>();
            // First pass over bilateral points. Points of every AC conduction type are pooled
            // under ACKey; each other non-empty type gets its own entry keyed by the type name
            // plus "Bilateral". Concat builds a new list each time, so dics[ACKey] always holds
            // the latest pooled list.
            foreach (var item in pointsBlt.Keys)
            {
                var list = pointsBlt[item];

                var key = item.ToString() + blateralKey;
                if (list.Any() && item.IsACConduction())
                {
                    ACMaskedPoints = ACMaskedPoints.Concat(list).ToList();
                    dics[ACKey] = ACMaskedPoints;
                }
                else if (list.Any())
                {
                    dics[key] = list;
                }
            }

            var ACMaskedCurveBilateral = new List<AudTonePointRecord>();
            // The unmasked AC pool for favor-masked mode starts from the bilateral AC points.
            // Later Concat calls create new lists, so the list stored under ACKey is not changed
            // through this variable.
            var ACUnmaskedCurveBilateral = ACMaskedPoints;


            // Second pass: each conduction type that has monaural or bilateral points is turned
            // into one or more named curves, by one of three paths: BCForehead, free-field (FF),
            // or all other types.
            foreach (var item in SymbolConductionTypesExtension.AllValues)
            {
                {

                    if (pointsLeft.ContainsKey(item) && pointsLeft[item].Any()  || pointsBlt.ContainsKey(item) && pointsBlt[item].Any())
                    {
                        var monauralPointList = pointsLeft.ContainsKey(item) ? pointsLeft[item] : null;

                        // For BCForehead only the masked monaural points are added here, under the
                        // bare type name. Any bilateral entry added by the first pass is left as
                        // it is.
                        if (item == SymbolConductionTypes.BCForehead)
                        {
                            //BCForehead case: masked points are kept as their own series
                            var points94dbhl = monauralPointList != null ? monauralPointList.Where(p => p != null && p.Wrapper.Condition.Masked).ToList() : null;

                            if (points94dbhl != null && points94dbhl.Any())
                            {
                                dics[item.ToString()] = points94dbhl;
                            }

                        }
                        //same logic for FF masked and unmasked aud tone points
                        else if (item.IsFFConduction())
                        {
                            // FF points are split into up to three curves. Masked points go to
                            // one; unmasked points drawn with a black symbol for this test type go
                            // to another; whatever remains is the coloured curve.
                            var bltKeys = item + blateralKey;
                            var nonMaskedBlackKey = item + "UnmaskedBlack";
                            var nonMaskedColoredKey = item + "UnmaskedColored"; 
                            var maskedKey = item + "Masked"; //the Key and Display name will be the same

                            var bltpoints = dics.ContainsKey(bltKeys) ? dics[bltKeys] : null; //case bone conduct, MonauralPoints should contain Blt points

                            var maskedPoints = monauralPointList != null ? monauralPointList.Where(p => p != null && p.Wrapper.Condition.Masked).ToList() : null;

                            var unmaskedBLackPoints = monauralPointList != null ? monauralPointList.Where(p => p != null && !p.Wrapper.Condition.Masked && p.UsingBlackSymbol(test.TestType)).ToList() : null;


                            // Coloured points are those in neither the masked nor the black list,
                            // so each monaural point lands in exactly one of the three FF lists.
                            var unmaskedColoredPS = monauralPointList != null ? monauralPointList.Where(p => !maskedPoints.Contains(p) && !unmaskedBLackPoints.Contains(p)).ToList() : null;


                            if (maskedPoints != null && maskedPoints.Any())
                            {
                                dics[maskedKey] = maskedPoints;
                            }

                            // Unmasked black points and bilateral points share one black curve,
                            // sorted by frequency and then by creation index. If only one of the
                            // two sources has points, that source is used alone, which can be an
                            // empty list.
                            if (unmaskedBLackPoints != null && unmaskedBLackPoints.Any() && bltpoints!=null && bltpoints.Any())
                            {
                                var combinedBlackPS = unmaskedBLackPoints.Concat(bltpoints).ToList();
                                dics[nonMaskedBlackKey] = combinedBlackPS.OrderByFrequencyThenByCreationIndex().ToList();
                            }
                            else if (bltpoints != null && bltpoints.Any())
                            {
                                dics[nonMaskedBlackKey] = bltpoints;
                            }
                            else
                            {
                                dics[nonMaskedBlackKey] = unmaskedBLackPoints; 
                            }

                            //The raw key in bltPoints dictionary has to be removed;Replaced with the unmasked black key
                            dics.Remove(bltKeys);

                            // The coloured curve is added only when it has points, while the black
                            // key is always assigned above.
                            if (unmaskedColoredPS != null && unmaskedColoredPS.Any())
                            {
                                dics[nonMaskedColoredKey] = unmaskedColoredPS;
                            }
                        }
                        else
                        {
                            //masked unmasked cohabit; AC Favor masked unmaskedwhite
                            if (maskUnmaskCohabit)
                            {
                                // In cohabit mode, masked and unmasked points stay together. AC
                                // types keep growing the shared ACKey pool that began with the
                                // bilateral AC points; other types are stored whole under the type
                                // name plus "Coexist".
                                var designatedKey = item + "Coexist";
                                if (item.IsACConduction())
                                {
                                    ACMaskedPoints = ACMaskedPoints.Concat(monauralPointList ?? new List<AudTonePointRecord>()).ToList();
                                    dics[ACKey] = ACMaskedPoints;
                                }
                                else
                                {
                                    if (monauralPointList != null) dics[designatedKey] = monauralPointList; 
                                }
                            }
                            else
                            {
                                // Favor-masked mode: the points are split by Condition.Masked and
                                // merged with GetFavorMaskedCurve, so a masked point replaces an
                                // unmasked point at the same frequency.
                                var maskedKey = item.ToString() + "Favor_Masked";

                                var masedPoints= monauralPointList != null ? monauralPointList.Where(p => p != null && p.Wrapper.Condition.Masked).ToList() : null;

                                var unmasedPoints = monauralPointList != null ? monauralPointList.Where(p => p != null && !p.Wrapper.Condition.Masked).ToList() : null;

                                IEnumerable<AudTonePointRecord> favorMaskedPoints = null;

                                // For AC types both pools accumulate across every AC type, and the
                                // merged curve is recomputed and overwrites dics[ACKey] each time.
                                // The last AC type processed therefore leaves the combined curve.
                                // That overwrite also replaces the bilateral-only list stored by
                                // the first pass.
                                if (item.IsACConduction())
                                {

                                    if (masedPoints != null && masedPoints.Any())
                                    {
                                        ACMaskedCurveBilateral = ACMaskedCurveBilateral.Concat(masedPoints).ToList();
                                    }

                                    if (unmasedPoints != null && unmasedPoints.Any())
                                    {
                                        ACUnmaskedCurveBilateral = ACUnmaskedCurveBilateral.Concat(unmasedPoints).ToList();
                                    }

                                    favorMaskedPoints = GetFavorMaskedCurve(ACMaskedCurveBilateral, ACUnmaskedCurveBilateral);

                                    dics[ACKey] = favorMaskedPoints.ToList();

                                }
                                else
                                {
                                    favorMaskedPoints = GetFavorMaskedCurve(masedPoints ?? new List<AudTonePointRecord>(), unmasedPoints ?? new List<AudTonePointRecord>());

                                    dics[maskedKey] = favorMaskedPoints.ToList();
                                }
                            }
                        }
                    }
                }

            }
            //Order the curve by freq
            foreach (var condType in dics.Keys.ToList())
            {
                // OrderBy is stable, so points at equal frequencies keep their earlier order, such
                // as the creation-index order of the black FF curve.
                dics[condType] = dics[condType].OrderBy(i => i.StimulusFrequency).ToList();
            }
            return dics;
        }

        /// <summary>
        /// Same curves as GetNameCurveDictionaryForTest, with each list reduced to points at
        /// standard frequencies as judged by Frequencies.IsStandardHzFrequency. Keys whose lists
        /// become empty are kept.
        /// </summary>
        public static Dictionary<string, List<AudTonePointRecord>>
            GetStdHzNameCurveDictionaryForTest(PureToneDataPureToneTest test, EarSide earSide, int? startFreq, int? endFreq,bool maskUnmaskCohabit=true)
        {
            Dictionary<string, List<AudTonePointRecord>> dics = GetNameCurveDictionaryForTest(test, earSide, startFreq, endFreq, maskUnmaskCohabit);

            var helper = new EvnoVik.Helper.Frequencies();

            // The loop walks a copy so that it can reassign values in dics while iterating.
            foreach (var item in dics.ToDictionary(p => p.Key, p => p.Value))
            {
                var pointList = item.Value.Where(i => helper.IsStandardHzFrequency(i.StimulusFrequency)).ToList();
                dics[item.Key] = pointList;
            }

            return dics;
        }


        /// <summary>
        /// Builds one curve from masked and unmasked points: every masked point is kept, and an
        /// unmasked point is kept only at a frequency that has no masked point. For example, masked
        /// points at 1000 and 2000 with unmasked points at 500 and 1000 give 1000, 2000, 500. The
        /// result is not sorted, and callers sort it.
        /// </summary>
        private static IEnumerable<AudTonePointRecord> GetFavorMaskedCurve(List<AudTonePointRecord> acMaskedPoints,
            List<AudTonePointRecord> acUnmaskedPoints)
        {
            IEnumerable<AudTonePointRecord> points = null;
            //Merge acMaskedPoints and acUnmaskedPoints as one curve.
            if (acMaskedPoints.Any() && acUnmaskedPoints.Any())
            {
                var maskedFreq = acMaskedPoints.Select(p => p.StimulusFrequency).ToList();

                var orderedUnPoints = from p in acUnmaskedPoints
                                      where !maskedFreq.Contains(p.StimulusFrequency)
                                      select p;

                // The result is lazy and is evaluated only when the caller enumerates it, for
                // example with ToList.
                points = acMaskedPoints.Concat(orderedUnPoints);
            }
            else if (acMaskedPoints.Any())
            {
                points = acMaskedPoints;
            }
            else
            {
                points = acUnmaskedPoints;
            }
            return points;
        }

        /// <summary>
        /// • Merged EJ2 displays P1,P2,...Pn as AC.Curve
        /// </summary>
        public static List<KeyValuePair<int, List<AudTonePointRecord>>> GetAllPointsForTestWIthMergedACs(PureToneDataPureToneTest test, EarSide earSide)
        {
            // Each conduction type except Phone, HFPhone and InsertPhone becomes its own entry, in
            // dictionary order. Points of those three types are pooled into one AC list that is
            // appended last, only if it is non-empty.
            var pointsDic = QueryComponent.GetConductionTypePointsDictionaryForTest(test, earSide);

            List<KeyValuePair<int, List<AudTonePointRecord>>> pKeyValues = new List<KeyValuePair<int, List<AudTonePointRecord>>>();

            // i is never incremented, so every pair carries key 0; the entries differ only by
            // their position in the list.
            int i = 0;
            KeyValuePair<int, List<AudTonePointRecord>> pair;
            List<AudTonePointRecord> ACPoints = new List<AudTonePointRecord>();
            foreach (var item in pointsDic.Keys)
            {
                if (item != SymbolConductionTypes.Phone && item != SymbolConductionTypes.HFPhone && item != SymbolConductionTypes.InsertPhone)
                {
                    var pList = pointsDic[item].Cast<AudTonePointRecord>().ToList();
                    pair = new KeyValuePair<int, List<AudTonePointRecord>>(i, pList);
                    pKeyValues.Add(pair);
                }
                else
                {
                    var pList = pointsDic[item].Cast<AudTonePointRecord>().ToList();
                    ACPoints = ACPoints.Concat(pList).ToList();
                }
            }

            if (ACPoints.Any())
            {
                pair = new KeyValuePair<int, List<AudTonePointRecord>>(i, ACPoints);
                pKeyValues.Add(pair);
            }


            return pKeyValues;
        }

        /// <summary>                                         
        /// Exact two points called on the same line.
        /// If you set the Visibility explicitly, then it doesn't effect by DNT and N/R
        /// </summary>
        public static void MarkLineIndexInPointsForACurve(IEnumerable<AudTonePointRecord> allPontsForACurve, bool fullyConnected)
        {
            // At least two points are needed to form a segment; otherwise the existing indices are
            // left untouched.
            if (allPontsForACurve == null || allPontsForACurve.Count() < 2)
                return;


            // All three indices are reset to -1 first, so a point that is not linked below keeps
            // -1 on that side. LineGroupIndex is only reset here and is never assigned afterwards.
            foreach (var item in allPontsForACurve)
            {
                item.Wrapper.LineGroupIndex = -1;
                item.Wrapper.LineIndexH = -1;
                item.Wrapper.LineIndexL = -1;
            }

            var frequencies = new EvnoVik.Helper.Frequencies();

            int lineIndex = 0;
            var points = allPontsForACurve.OrderBy(i => i.StimulusFrequency);  //the order calculation will influence Connection implementation

            // Each adjacent pair in frequency order can form a segment. When linked, the lower
            // point's LineIndexH and the higher point's LineIndexL get the same lineIndex value,
            // which then increases by one.
            for (int i = 0; i < points.Count() - 1; i++)
            {
                var thisPoint = points.ElementAt(i);
                var nextPoint = points.ElementAt(i + 1);

                // No-response points and vibrotactile points are never joined to a neighbour.
                if (thisPoint.TonePointStatus == PointStatus.NoResponse || thisPoint.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse || nextPoint.TonePointStatus == PointStatus.NoResponse || nextPoint.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse || thisPoint.VibroTactile || nextPoint.VibroTactile)
                {
                    continue;
                }

                int thisFreq = thisPoint.StimulusFrequency;
                int nextFreq = nextPoint.StimulusFrequency;

                // In fully connected mode, every remaining pair is linked unless the lower point
                // is at 20000. In that case the pair falls through to the frequency-table rules
                // below.
                if (fullyConnected && thisFreq != 20000)
                {
                    thisPoint.Wrapper.LineIndexH = lineIndex;
                    nextPoint.Wrapper.LineIndexL = lineIndex;
                    lineIndex++;
                }
                else
                {

                    int baseFreq = -1;
                    // From a primary frequency, the next point is linked if it lies at or below
                    // the following primary frequency. For example, if that table lists 1000
                    // followed by 2000, a point at 1000 links to one at 1500 or 2000 but not 3000.
                    if (frequencies.IsPrimaryFrequency(thisFreq) && thisFreq != 20000)
                    {
                        int index = frequencies.PrimaryFrequencies.ToList().IndexOf(thisFreq) + 1;
                        baseFreq = frequencies.PrimaryFrequencies[index];

                        //if low frequency point  or equal base frequency 
                        if (nextFreq <= baseFreq)
                        {
                            thisPoint.Wrapper.LineIndexH = lineIndex;
                            nextPoint.Wrapper.LineIndexL = lineIndex;
                            lineIndex++;
                        }
                    }
                    else if (!frequencies.IsPrimaryFrequency(thisFreq))
                    {
                        // From a non-primary frequency, the next point is linked only if it sits
                        // exactly at the following entry of FullRange. If 20000 is a primary
                        // frequency, a point there matches neither branch and stays unlinked.
                        int index = frequencies.FullRange.ToList().IndexOf(thisFreq) + 1;
                        baseFreq = frequencies.FullRange[index];

                        //if equal base frequency 
                        if (nextFreq == baseFreq)
                        {
                            thisPoint.Wrapper.LineIndexH = lineIndex;
                            nextPoint.Wrapper.LineIndexL = lineIndex;
                            lineIndex++;
                        }
                    }
                }
            }
        }
    }
}
