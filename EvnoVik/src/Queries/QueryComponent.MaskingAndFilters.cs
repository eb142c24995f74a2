/*
 * Filters and selects audiogram tone points for masking, point removal, masked/unmasked
 * coexistence and symbol conversion, as extension and static helpers on AudTonePointRecord
 * collections and pure tone tests. The masking-info checks compare a point against the visible
 * masked points of the same ear and masking frequency. The point-removal helpers find the points
 * near a clicked frequency and level, per ear or for both ears. The coexistence rule hides the
 * earlier of two same-type points per frequency, or makes every hidden point visible again. The
 * FilterPoints family edits the caller's type-to-points dictionary in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;

namespace EvnoVik.Queries
{
  public static partial class QueryComponent
  {
    /// <summary>
    /// Returns at most one bone-conduction point per normal-range frequency, the one with the
    /// highest CreationIndex. Null entries are skipped, and the result is an empty list when
    /// nothing qualifies.
    /// </summary>
    public static List<AudTonePointRecord> GetOneSideMaskedPointsForBCMaskingTable(this IEnumerable<AudTonePointRecord> oneSideMasked)
    {
      #region Get All Normal Range One Side Masked BC Conduction Points

      var helper = new Helper.Frequencies();
      List<AudTonePointRecord> result = new List<AudTonePointRecord>();
      var normalRangeOnlyBoneMasked = oneSideMasked.Where(r => r != null && r.IsBCConduction && helper.NormalRange.Contains(r.StimulusFrequency));
      if (!normalRangeOnlyBoneMasked.Any()) return result;

      #endregion

      #region Get filtered List<Point>

      var groupByFrequency = normalRangeOnlyBoneMasked.GroupBy(r => r.StimulusFrequency);
      result = new List<AudTonePointRecord>();

      foreach (var item in groupByFrequency)
      {
        if (item.Count() == 1)
          result.Add(item.ElementAt(0));
        else if (item.Count() > 1)
        {
          // OrderBy is a stable sort, so when CreationIndex values tie, the point that came last
          // in the input is kept.
          result.Add(item.OrderBy(i => i.CreationIndex).Last());
        }
      }

      #endregion
      return result;
    }

    /// <summary>
    /// Returns false only for an FF point when a visible masked AC point exists on the same ear at
    /// the same masking frequency. AC points, bone points and any other type always return true.
    /// </summary>
    public static bool ShouldUpdateMaskInfoOnAddPoint(AudTonePointRecord point, PureToneDataPureToneTest htlTest)
    {
      bool needUpdate = false;

      if (point.ConductionType.IsACConduction())
      {
        needUpdate = true;
      }
      else if (point.ConductionType == SymbolConductionTypes.FF)
      {
        var unmasked = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).FirstOrDefault(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide
                                                                         && p.ConductionType.IsACConduction() && p.MaskingFrequency == point.MaskingFrequency);
        if (unmasked == null)
          needUpdate = true;
      }
      else
      {
        needUpdate = true;
      }

      return needUpdate;
    }

    /// <summary>
    /// Returns false only for an FF point that has a matching AC point. updatedInfo stays empty
    /// unless a replacement point is found.
    /// </summary>
    public static bool ShouldUpdateMaskInfoOnRemovePoint(AudTonePointRecord point, PureToneDataPureToneTest htlTest, out string updatedInfo)
    {
      bool needUpdate = false;
      updatedInfo = string.Empty;

      //if point is AC, check if need to bring back Unmasked info
      if (point.ConductionType.IsACConduction())
      {
        // Removing an AC point looks for an FF point on the same ear and masking frequency. If one
        // is found, its MaskingLevel is passed back through updatedInfo. The result is true either
        // way.
        var unmasked = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).FirstOrDefault(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide
                                                                         && p.ConductionType == SymbolConductionTypes.FF && p.MaskingFrequency == point.MaskingFrequency);
        if (unmasked != null)
        {
          updatedInfo = unmasked.MaskingLevel.ToString();
          needUpdate = true;
        }
        else
          needUpdate = true;
      }
      else if (point.ConductionType == SymbolConductionTypes.FF)
      {
        var unmasked = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).FirstOrDefault(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide
                                                                         && p.ConductionType.IsACConduction() && p.MaskingFrequency == point.MaskingFrequency);
        if (unmasked == null)
          needUpdate = true;
      }
      else //bone conduction, check if another one existing to update mask info
      {
        // Excludes the point being removed, so only a second BC point on the same ear and masking
        // frequency can supply the new masking level.
        var anotherBC = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).FirstOrDefault(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide
                                                                         && p.ConductionType.IsBCConduction() && p.MaskingFrequency == point.MaskingFrequency && p != point);
        if (anotherBC != null)
        {
          updatedInfo = anotherBC.MaskingLevel.ToString();
        }
        needUpdate = true;
      }

      return needUpdate;
    }

    /// <summary>
    /// Collects points at targetFreq whose level lies within ±4 of targetLevel, inclusive. For
    /// example, a targetLevel of 30 accepts levels 26 to 34. A Weber point at the same frequency is
    /// added without any level check. The result can be null when the ear yields no points and no
    /// Weber point exists.
    /// </summary>
    public static IEnumerable<AudTonePointRecord> GetRemovePointsCandidates(PureToneData toneData, EarSide earSide, int targetFreq, int targetLevel)
    {
      //find pure tone test points by using stimulus freq and level
      int levelRange = 4;

      #region Get Points and Matching PointRecord

      //find out points from pure tone test
      IEnumerable<AudTonePointRecord> rightPoints = GetOneSidePointsFromPureToneData(toneData, earSide, false);
      List<AudTonePointRecord> candidates = rightPoints?.Where(p => p != null && p.StimulusFrequency == targetFreq
                                                                    && p.StimulusLevel >= targetLevel - levelRange && p.StimulusLevel <= targetLevel + levelRange)?.ToList();
      //Find out weber if any
      AudTonePointRecord webber = toneData.PureToneTest.FirstOrDefault(t => t.TestType == AudTestType.Weber)?.AudTonePoint?.FirstOrDefault(p => p.StimulusFrequency == targetFreq);
      if (webber != null)
      {
        if (candidates == null)
          candidates = new List<AudTonePointRecord>();
        if (!candidates.Contains(webber))
          candidates.Add(webber);
      }

      #endregion

      // Hidden points are dropped here, including a Weber point that was just added.
      return candidates?.Where(p => p.Wrapper.IsVisible);
    }

    /// <summary>
    /// Merges the right-ear and left-ear candidates, right first. When one side is null or empty,
    /// the other side is returned as it stands, which may itself be null or empty.
    /// </summary>
    public static IEnumerable<AudTonePointRecord> GetRemovePointsCandidatesOverlaid(PureToneData toneData, int targetFreq, int targetLevel)
    {
      IEnumerable<AudTonePointRecord> candidates = null;
      var rightCandidates = GetRemovePointsCandidates(toneData, EarSide.Right, targetFreq, targetLevel);
      var leftCandidates = GetRemovePointsCandidates(toneData, EarSide.Left, targetFreq, targetLevel);

      if (rightCandidates != null && rightCandidates.Any() && leftCandidates != null && leftCandidates.Any())
      {
        candidates = rightCandidates.ToList().Concat(leftCandidates);
      }
      else if (rightCandidates == null || !rightCandidates.Any())
      {
        candidates = leftCandidates;
      }
      else if (leftCandidates == null || !leftCandidates.Any())
      {
        candidates = rightCandidates;
      }

      return candidates?.Where(p => p.Wrapper.IsVisible);
    }

    /// <summary>
    /// Maps each frequency to the earlier-created point of every symbol type that has exactly two
    /// qualifying points at that frequency for this ear. Counts other than two add nothing to the
    /// result.
    /// </summary>
    public static Dictionary<int, List<AudTonePointRecord>> GetPointsShouldBeInvisibleInMaskedUnmaskedCohabit(PureToneDataPureToneTest hlTest, EarSide earSide, bool isUKSet = false)
    {
      #region GetQuiteMaskedPointDictionary

      Dictionary<int, List<AudTonePointRecord>> orgPDict = GetFrequencyPointsDictionary(hlTest, earSide);
      Dictionary<int, List<AudTonePointRecord>> freqPointDict = new Dictionary<int, List<AudTonePointRecord>>();
      foreach (int freq in orgPDict.Keys)
      {
        //fileter out aided, FF
        Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> pointByTypeDict =
          orgPDict[freq].GroupBy(p => p.ConductionType).ToDictionary(g => g.Key, g => g.ToList());
        // When more than one AC conduction type is present at a frequency, the latest AC point
        // decides the type. The points of the first other AC type are merged into that type's
        // list, so the pair count below sees them together.
        var beAddedACList = pointByTypeDict?.Where(p => p.Key.IsACConduction());
        //if more than one AC at this freq, get latest mini element. remove extra element from Dict value 
        if (beAddedACList != null && beAddedACList.Count() > 1)
        {
          var lastACResult = beAddedACList?.SelectMany(p => p.Value).OrderBy(r => r.CreationIndex).LastOrDefault();
          //remove extra element from Dict value 
          var extra = beAddedACList.FirstOrDefault(p => p.Key != lastACResult?.ConductionType);
          //update add list after removing extra 
          pointByTypeDict.Remove(extra.Key);
          pointByTypeDict[lastACResult.ConductionType] = pointByTypeDict[lastACResult.ConductionType].Concat(extra.Value).ToList();
        }
        // Aided, CI, FF and forehead types are never hidden here. AC types are also skipped when
        // the UK symbol set applies.
        var typeDicKeys = pointByTypeDict.Keys.Where(tt =>
          tt != SymbolConductionTypes.FFAided && tt != SymbolConductionTypes.FFCI &&
          tt != SymbolConductionTypes.FF && // UK AC is FF
          tt != SymbolConductionTypes.BCForehead &&
          !IsACUKCase(tt, isUKSet));
        foreach (SymbolConductionTypes type in typeDicKeys)
        {
          // Points that use bilateral logic and unassigned BC points do not count toward the pair.
          List<AudTonePointRecord> availableSymbols = pointByTypeDict[type]
            .Where(p => p.Wrapper.Condition.ApplyBilateralLogic == false && !p.IsBCUnassigned).ToList();

          if (availableSymbols.Count == 2)
          {
            availableSymbols = availableSymbols.OrderBy(p => p.CreationIndex).ToList();
            AudTonePointRecord invisibleR = availableSymbols.ElementAt(0);
            if (!freqPointDict.Keys.Contains(freq))
              freqPointDict.Add(freq, new List<AudTonePointRecord>());
            freqPointDict[freq].Add(invisibleR);
          }
        }

      }
      #endregion

      return freqPointDict;
    }

    /// <summary>
    /// When a global SymbolImages.SymbolSet exists, its IsUKSet flag is used instead of the
    /// isUKSymbol argument. Either way, only AC types can return true.
    /// </summary>
    private static bool IsACUKCase(SymbolConductionTypes conduction, bool isUKSymbol)
    => SymbolImages.SymbolSet != null ? conduction.IsACConduction() && SymbolImages.SymbolSet.IsUKSet : conduction.IsACConduction() && isUKSymbol;

    /// <summary>
    /// When coexistence is turned off, every hidden point in the test is made visible and no hiding
    /// runs. When it is on, the left ear is processed and then the right ear.
    /// </summary>
    public static void ProcessChangeMaskedUnmaskedCohabitRule(PureToneDataPureToneTest hlTest, bool maskedUnmaskedCohabit, bool isUKSymbol = false)
    {
      if (hlTest == null) return;

      //making it visible
      if (!maskedUnmaskedCohabit)
      {
        var testInvisiblePoints = GetAllInvisiblePointsFromPureToneTest(hlTest);
        foreach (var p in testInvisiblePoints)
          p.Wrapper.IsVisible = true;
        return;
      }

      ChangeToInvisibleWhenChangeCohabitRule(hlTest, EarSide.Left, isUKSymbol);
      ChangeToInvisibleWhenChangeCohabitRule(hlTest, EarSide.Right, isUKSymbol);
    }

    /// <summary>
    /// Hides the points chosen by GetPointsShouldBeInvisibleInMaskedUnmaskedCohabit. It then makes
    /// a second pass over BC points only.
    /// </summary>
    private static void ChangeToInvisibleWhenChangeCohabitRule(PureToneDataPureToneTest hlTest, EarSide earSide, bool isUKSet = false)
    {
      Dictionary<int, List<AudTonePointRecord>> ptShouldBeInvisDict = GetPointsShouldBeInvisibleInMaskedUnmaskedCohabit(hlTest, earSide, isUKSet);

      if (ptShouldBeInvisDict.Any())
      {
        foreach (int freq in ptShouldBeInvisDict.Keys)
        {
          foreach (AudTonePointRecord point in ptShouldBeInvisDict[freq])
          {
            point.Wrapper.IsVisible = false;
          }
        }
      }

      #region make already painted points make visible

      // The dictionary is rebuilt after hiding, so this pass sees the updated visibility. Unlike
      // the first pass, it does not exclude bilateral-logic points. If exactly two visible
      // assigned BC points remain at a frequency, the earlier one is hidden.
      var orgPDict = GetFrequencyPointsDictionary(hlTest, earSide);

      foreach (var item in orgPDict)
      {
        var pointList = item.Value.Where(p => p.ConductionType == SymbolConductionTypes.BC && !p.IsBCUnassigned && p.Wrapper.IsVisible)?.OrderBy(p => p.CreationIndex);
        if (pointList?.Count() == 2)
          pointList.First().Wrapper.IsVisible = false;

      }

      #endregion
    }

    /// <summary>
    /// Keeps the points whose AudMeasConditionGUID equals measRd.GUID. A null or empty collection
    /// is returned unchanged. The filter is lazy, so measRd is only read when the result is
    /// enumerated.
    /// </summary>
    public static IEnumerable<AudTonePointRecord> GetAudTonePointRdByMeasureCondRd(PureToneDataPureToneTest test, AudMeasConditionsRecord measRd)
    {
      var audTonePointRdCol = GetAllPointsFromPureToneTest(test);

      if (audTonePointRdCol != null && audTonePointRdCol.Any())
      {
        audTonePointRdCol = audTonePointRdCol.Where(r => r != null && r.AudMeasConditionGUID == measRd.GUID);
      }
      return audTonePointRdCol;
    }

    /// <summary>
    /// For HL tests only, applies MarkUsingSecondarySymbols to each normal-range frequency that has
    /// points for this ear. For any other test type, nothing changes.
    /// </summary>
    public static void ProcessSecondarySymbolLogicForConverter(PureToneDataPureToneTest test, EarSide earSide, bool isUKSymbolSet)
    {
      Dictionary<int, List<AudTonePointRecord>> orgPDict = GetFrequencyPointsDictionary(test, earSide);
      Helper.Frequencies helper = new Helper.Frequencies();
      var nrFreqDict = orgPDict.Where(f => helper.NormalRange.Contains(f.Key)).ToDictionary(fp => fp.Key, fp => fp.Value);

      foreach (int nrFreq in nrFreqDict.Keys)
      {
        if (test.TestType == AudTestType.HL)
        {
          MarkUsingSecondarySymbols(isUKSymbolSet, test, earSide, nrFreq);
        }
      }
    }
    #region Filter Points
    /// <summary>
    /// Filter out BC Ear-Unspecified and Mastoid points from SI/LT test
    /// </summary>
    public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterOutHLTestSIIPoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic)
    {
      // Applies the unassigned-BC filter first, then the vibrotactile filters, to the same
      // dictionary.
      return FilterOutVibrotactilePoints(FilterOutBCEarUnspecifiedMastoidPoints(orgDic));
    }

    /// <summary>
    /// Filter out BC Ear-Unspecified and Mastoid points
    /// </summary>
    public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterOutBCEarUnspecifiedMastoidPoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic)
    {
      return FilterPoints(orgDic, SymbolConductionTypes.BC, r => !r.IsBCUnassigned);
    }

    /// <summary>
    /// Filter out vibrotactile pure tone points
    /// </summary>
    public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterOutVibrotactilePoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic)
    {
      // Removes vibrotactile points from five types in turn: Phone, InsertPhone, HFPhone, BC and
      // BCForehead. Any type left with no points loses its key.
      return FilterPoints(
        FilterPoints(
          FilterPoints(
            FilterPoints(
              FilterPoints(
                orgDic,
                SymbolConductionTypes.Phone,
                r => !r.VibroTactile),
              SymbolConductionTypes.InsertPhone,
              r => !r.VibroTactile),
            SymbolConductionTypes.HFPhone,
            r => !r.VibroTactile),
          SymbolConductionTypes.BC,
          r => !r.VibroTactile),
        SymbolConductionTypes.BCForehead,
        r => !r.VibroTactile);
    }

    /// <summary>
    /// Edits orgDic itself and returns the same instance. Null points are dropped, a missing key
    /// leaves the dictionary unchanged, and a key whose points all fail pred is removed. For
    /// example, BC [a (VibroTactile), b] becomes [b], while BC [a] alone loses the BC key.
    /// </summary>
    public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterPoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic,
      SymbolConductionTypes sbTypes,
      Func<AudTonePointRecord, bool> pred)
    {
      var results = orgDic;
      if (orgDic.Keys.Contains(sbTypes))
      {
        var filteredPoint = orgDic[sbTypes].Where(r => r != null && pred(r));
        if (filteredPoint.Any())
          results[sbTypes] = filteredPoint.ToList();
        else
          results.Remove(sbTypes);
      }
      return results;
    }
    #endregion
  }
}
