using System.Collections.Generic;
using EvnoVik.ModelData.PureTone;
using System.Linq;
using System;
using System.Drawing;
using EvnoVik.Helper;

namespace EvnoVik.Queries
{
    /// <summary>
    /// This Class has methods for selecting Data and Perfoming complex query logic on EvnoVik
    /// </summary>
    public static partial class QueryComponent
    {
        /// <summary>
        /// Get the Data Positions for PTA Values To Be Charted 
        /// </summary>
        /// <param name="test">The Pure Tone Test</param>
        /// <param name="earSide">The Ear Side </param>
        /// <param name="overlaidGraph">Indicates the Graph is Overlaid</param>
        /// <returns>List of DataPosition</returns>
        public static List<DataPosition> GetDataPositionsForCharting(PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false)
        {
            var relatedPoints = GetAudTonePointRdsOneTestForCharting(test, earSide, overlaidGraph);
            return GetDataPositions(relatedPoints, overlaidGraph);
        }

        /// <summary>
        /// Get the Data Positions for PTA Values To Be Charted 
        /// </summary>
        /// <param name="test">The Pure Tone Test</param>
        /// <param name="earSide">The Ear Side </param>
        /// <param name="overlaidGraph">Indicates the Graph is Overlaid</param>
        /// <returns>List of DataPosition</returns>
        public static List<DataPosition> GetDataPositionsForChartingInSpeechView(PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false)
        {
            var allRelatedPoints = GetAudTonePointRdsOneTestForCharting(test, earSide, overlaidGraph);
            // The ?. keeps a null result null. GetDataPositions then returns an empty list.
            var relatedPoints = allRelatedPoints?.Where(p => p.ConductionType.IsACConduction());
            return GetDataPositions(relatedPoints, overlaidGraph);
        }

        /// <summary>
        /// Get the Data Positions For PTA Value from the Entire Pure Tone Test To Be Charted 
        /// </summary>
        /// <param name="data">The Pure Tone Test</param>
        /// <param name="earSide">The Ear Side </param>
        /// <param name="overlaidGraph">Indicates the Graph is Overlaid</param>
        /// <returns>List of DataPosition</returns>
        public static List<DataPosition> GetDataPositionsAllTestForCharting(PureToneData data, EarSide earSide, bool overlaidGraph = false)
        {
            var relatedPoints = GetAudTonePointRdsAllTestForCharting(data, earSide, overlaidGraph);
            return GetDataPositions(relatedPoints, overlaidGraph);
        }

        /// <summary>
        /// Get the Data Positions By Operation On Frequency
        /// </summary>
        /// <param name="test">The Pure Tone Test</param>
        /// <param name="dataPoint">The Data Point</param>
        /// <param name="addPoint">Whether the Data Point is Added or Remove</param>
        /// <param name="overlaidGraph">Indicates the Graph is Overlaid</param>
        /// <returns>List of DataPosition</returns>
        public static Dictionary<EarSide, List<DataPosition>> GetFrequencyDataPositionsByOperation(PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool overlaidGraph, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            var outData = new Dictionary<EarSide, List<DataPosition>>();
            // A null test has a null TestType, which is not Weber, so it takes this branch.
            // dataPoint must not be null, since its Wrapper is read below in either branch.
            if (test?.TestType != AudTestType.Weber)
            {
                removed = OperationOnFrequency(test, dataPoint, addPoint, allowMaskedUnmaskedCohabit);
                PrepareChartingOnOperation(test, dataPoint, removed, overlaidGraph);
            }
            else
            {
                removed = OperationOnFrequencyForWeber(test, dataPoint, addPoint);
            }

            // Only points at the edited frequency are returned. An ear with no points there gets
            // no key at all, not an empty list.
            var relatedPoints = GetOneSidePointsFromPureToneTest(test, dataPoint.Wrapper.Condition.EarSide, true)?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency);
            if (relatedPoints != null && relatedPoints.Any())
            {
                var sameSideData = GetDataPositions(relatedPoints, overlaidGraph);
                outData[dataPoint.Wrapper.Condition.EarSide] = sameSideData;
            }

            if (overlaidGraph)
            {
                // On an overlaid graph, the other ear's symbols at this frequency may have shifted
                // too, so they are rebuilt as well.
                var relatedPoints2 = GetOneSidePointsFromPureToneTest(test, dataPoint.Wrapper.Condition.OtherSide, true)?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency);
                if (relatedPoints2 != null && relatedPoints2.Any())
                {
                    var otherSideData = GetDataPositions(relatedPoints2, overlaidGraph);
                    outData[dataPoint.Wrapper.Condition.OtherSide] = otherSideData;
                }
            }

            return outData;
        }

        /// <summary>
        /// Get the Data Positions By Operation On Frequency - PureToneData works on a opened Session (from GetSessionRd), which means PureToneData is NOT RECORDED yet
        /// </summary>
        /// <param name="test">The Pure Tone Test</param>
        /// <param name="dataPoint">The Data Point</param>
        /// <param name="addPoint">Whether the Data Point is Added or Remove</param>
        /// <param name="overlaidGraph">Indicates the Graph is Overlaid</param>
        /// <returns>List of DataPosition</returns>
        public static Dictionary<EarSide, List<DataPosition>> GetFrequencyDataPositionsByOperationPureTone(PureToneData data, PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool overlaidGraph, bool allowMaskedUnmaskedCohabit, out AudTonePointRecord removed)
        {
            if (test?.TestType != AudTestType.Weber)
            {
                removed = OperationOnFrequency(test, dataPoint, addPoint, allowMaskedUnmaskedCohabit);
                PrepareChartingOnOperation(test, dataPoint, removed, overlaidGraph);
            }
            else
            {
                removed = OperationOnFrequencyForWeber(test, dataPoint, addPoint);
            }

            var oData = new Dictionary<EarSide, List<DataPosition>>();
            // Points are read from the whole PureToneData rather than from the single test. This
            // covers the open, not yet recorded session.
            var relatedPoints = GetOneSidePointsFromPureToneData(data, dataPoint.Wrapper.Condition.EarSide, true)?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency);
            if (relatedPoints != null && relatedPoints.Any())
            {
                var sameSideData = GetDataPositions(relatedPoints, overlaidGraph);
                oData[dataPoint.Wrapper.Condition.EarSide] = sameSideData;
            }

            if (overlaidGraph)
            {
                var relatedPoints2 = GetOneSidePointsFromPureToneData(data, dataPoint.Wrapper.Condition.OtherSide, true)?.Where(i => i.StimulusFrequency == dataPoint.StimulusFrequency);
                if (relatedPoints2 != null && relatedPoints2.Any())
                {
                    var otherSideData = GetDataPositions(relatedPoints2, overlaidGraph);
                    oData[dataPoint.Wrapper.Condition.OtherSide] = otherSideData;
                }
            }

            return oData;
        }

        /// <summary>
        /// Get the Data Positions To Be Charted 
        /// </summary>
        /// <param name="relatedPoints">The list of AudTonePointRecord</param>
        /// <param name="overlaidGraph">Indicates the Graph is Overlaid</param>
        /// <returns>List of DataPosition</returns>
        public static List<DataPosition> GetDataPositions(IEnumerable<AudTonePointRecord> relatedPoints, bool overlaidGraph)
        {
            var data = new List<DataPosition>();
            if (relatedPoints != null && relatedPoints.Any())
            {
                foreach (var p in relatedPoints)
                {
                    var d = GetDataPositionsFromAPoint(p, overlaidGraph);
                    data.Add(d);
                }

                // Positions are sorted by X (frequency) for drawing. An empty or null input gives
                // an empty list, never null.
                return data.OrderBy(j => j.X).ToList();
            }

            return data;
        }

        /// <summary>
        ///  Get the Data Position from a Point
        /// </summary>
        /// <param name="dataPoint">The AudTonePointRecord</param>
        /// <param name="overlaidGraph">Indicates the Graph is Overlaid</param>
        /// <returns>DataPosition object</returns>
        public static DataPosition GetDataPositionsFromAPoint(this AudTonePointRecord dataPoint, bool overlaidGraph)
        {
            // starting position offset
            // the Israel symbol set puts bone symbols further out
            var xOffsetBoneLeft = SymbolImages.SymbolSet.IsIsraelSet ? 13 : 8;
            var xOffsetBoneRight = SymbolImages.SymbolSet.IsIsraelSet ? -14 : -8;
            const int xOffsetAirRight = -3;
            const int xOffsetAirLeft = 3;
            const int xOffsetAirboneRight = -10;
            const int xOffsetAirboneLeft = 10;
            const int yOffsetBoneTop = -8;
            const int yOffsetBoneBottom = -11;

            var offsetX = 0;
            var offsetY = 0;
            var isVisible = true;

            // The overlap flags are set elsewhere on the wrapper. Here they only choose the shift,
            // so a point with no flags set is drawn unshifted.
            var samePoint = (dataPoint.Wrapper.PointOverlapType).Has(OverlapType.SameSide);
            var otherPoint = (dataPoint.Wrapper.PointOverlapType).Has(OverlapType.OtherSide);
            var sameKindSamePoint = (dataPoint.Wrapper.PointOverlapType).Has(OverlapType.SameKindSameSide);
            var sameKindOtherPoint = (dataPoint.Wrapper.PointOverlapType).Has(OverlapType.SameKindOtherSide);

            if (dataPoint.Wrapper.Condition.TestType == AudTestType.HL)
            {
                if (!overlaidGraph)
                {
                    // Unmasked forehead BC that shares a spot is lifted up 8 pixels, so it does
                    // not cover the symbol beneath.
                    if ((dataPoint.ConductionType == SymbolConductionTypes.BCForehead && !dataPoint.Wrapper.Condition.Masked) &&
                        samePoint)
                    {
                        offsetY = yOffsetBoneTop;
                    }
                    else if (dataPoint.IsBCUnassigned && samePoint)
                    {
                        // BC non-unmasked point
                        offsetY = (dataPoint.TonePointStatus == PointStatus.UnassignedNoResponse)
                            ? yOffsetBoneBottom
                            : yOffsetBoneTop;
                    }
                    else if ((samePoint || sameKindSamePoint) && dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
                    {
                        if ((dataPoint.ConductionType == SymbolConductionTypes.FF))
                        {
                            offsetX = xOffsetAirRight;
                        }
                        else if ((dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                                  dataPoint.ConductionType == SymbolConductionTypes.FFCI))
                        {
                            if (samePoint && !sameKindSamePoint)
                            {
                                offsetX = xOffsetAirboneRight;
                            }
                            else if (!samePoint && sameKindSamePoint)
                            {
                                offsetX = xOffsetAirRight;
                            }
                            else if (samePoint && sameKindSamePoint)
                            {
                                // Both overlap kinds apply here, so the two shifts add up: -10 +
                                // -3 = -13 pixels. This moves the symbol further out than either
                                // shift alone.
                                offsetX = xOffsetAirboneRight + xOffsetAirRight;
                            }
                        }
                        else
                        {
                            // Any other conduction type that shares the spot, such as bone, takes
                            // the bone shift. The Israel symbol set uses a wider shift.
                            offsetX = xOffsetBoneRight;
                        }
                    }
                    else if ((samePoint || sameKindSamePoint) && dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        if ((dataPoint.ConductionType == SymbolConductionTypes.FF))
                        {
                            offsetX = xOffsetAirLeft;
                        }
                        else if ((dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                                  dataPoint.ConductionType == SymbolConductionTypes.FFCI))
                        {
                            if (samePoint && !sameKindSamePoint)
                            {
                                offsetX = xOffsetAirboneLeft;
                            }
                            else if (!samePoint && sameKindSamePoint)
                            {
                                offsetX = xOffsetAirLeft;
                            }
                            else if (samePoint && sameKindSamePoint)
                            {
                                // Mirror of the right-ear case: 10 + 3 = 13 pixels to the right.
                                offsetX = xOffsetAirboneLeft + xOffsetAirLeft;
                            }
                        }
                        else
                        {
                            offsetX = xOffsetBoneLeft;
                        }
                    }
                }
                else
                {
                    // overlaid
                    if (dataPoint.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency &&
                        !dataPoint.Wrapper.HasHigherLevelBiSymbol)
                    {
                        isVisible = false;
                    }

                    // In overlaid mode, a symbol from the other ear at the same spot counts as an
                    // overlap too.
                    if (dataPoint.ConductionType == SymbolConductionTypes.BCForehead &&
                        !dataPoint.Wrapper.Condition.Masked && (otherPoint || samePoint))
                    {
                        offsetY = yOffsetBoneTop;
                    }
                    else if (dataPoint.IsBCUnassigned && (otherPoint || samePoint))
                    {
                        // BC non-unmasked point
                        offsetY = (dataPoint.TonePointStatus == PointStatus.UnassignedNoResponse)
                            ? yOffsetBoneBottom
                            : yOffsetBoneTop;
                    }
                    else if ((otherPoint || sameKindOtherPoint || samePoint || sameKindSamePoint) &&
                             dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
                    {
                        if ((dataPoint.ConductionType == SymbolConductionTypes.FF))
                        {
                            offsetX = xOffsetAirRight;
                        }
                        else if ((dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                                  dataPoint.ConductionType == SymbolConductionTypes.FFCI))
                        {
                            // Overlaps from either ear are merged before choosing among the same
                            // three shifts as in single-ear mode.
                            if ((samePoint || otherPoint) && !sameKindSamePoint && !sameKindOtherPoint)
                            {
                                offsetX = xOffsetAirboneRight;
                            }
                            else if (!samePoint && !otherPoint && (sameKindSamePoint || sameKindOtherPoint))
                            {
                                offsetX = xOffsetAirRight;
                            }
                            else if ((samePoint || otherPoint) &&
                                     (sameKindSamePoint || sameKindOtherPoint))
                            {
                                offsetX = xOffsetAirboneRight + xOffsetAirRight;
                            }
                        }
                        else
                        {
                            offsetX = xOffsetBoneRight;
                        }
                    }
                    else if ((otherPoint || sameKindOtherPoint || samePoint || sameKindSamePoint) &&
                             dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        if ((dataPoint.ConductionType == SymbolConductionTypes.FF))
                        {
                            offsetX = xOffsetAirLeft;
                        }
                        else if ((dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                                  dataPoint.ConductionType == SymbolConductionTypes.FFCI))
                        {
                            if ((samePoint || otherPoint) && !sameKindSamePoint && !sameKindOtherPoint)
                            {
                                offsetX = xOffsetAirboneLeft;
                            }
                            else if (!samePoint && !otherPoint && (sameKindSamePoint || sameKindOtherPoint))
                            {
                                offsetX = xOffsetAirLeft;
                            }
                            else if ((samePoint || otherPoint) &&
                                     (sameKindSamePoint || sameKindOtherPoint))
                            {
                                offsetX = xOffsetAirboneLeft + xOffsetAirLeft;
                            }
                        }
                        else
                        {
                            offsetX = xOffsetBoneLeft;
                        }
                    }
                }
            }
            // xp-381
            else if (dataPoint.Wrapper.Condition.TestType == AudTestType.MCL ||
                     dataPoint.Wrapper.Condition.TestType == AudTestType.UCL ||
                     dataPoint.Wrapper.Condition.TestType == AudTestType.Tinn)
            {
                // MCL, UCL and tinnitus points only get a horizontal shift, and only when they
                // overlap a symbol of the same kind. Any other test type is drawn with no offset.
                if (!overlaidGraph)
                {
                    if ((sameKindSamePoint) && dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
                    {
                        offsetX = xOffsetAirRight;
                    }
                    else if ((sameKindSamePoint) && dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        offsetX = xOffsetAirLeft;
                    }
                }
                else
                {
                    if ((sameKindSamePoint || sameKindOtherPoint) && (dataPoint.Wrapper.Condition.EarSide == EarSide.Right))
                    {
                        offsetX = xOffsetAirRight;
                    }
                    else if ((sameKindSamePoint || sameKindOtherPoint) &&
                             dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        offsetX = xOffsetAirLeft;
                    }
                }
            }

            var bm = GetBitmapForPoint(dataPoint);
            // X and Y are the stimulus frequency and level. The pixel offsets travel separately so
            // the plot keeps its data position.
            var dtPosition = new DataPosition(dataPoint.StimulusFrequency, dataPoint.StimulusLevel, dataPoint.CreationIndex, dataPoint.Tag, offsetX, offsetY, bm);
            dtPosition.Visible = isVisible;
            dtPosition.Tag = dataPoint.Tag;

            return dtPosition;
        }

        private static Bitmap GetBitmapForPoint(AudTonePointRecord dataPoint)
        {
            // The cast only gives both branches of the conditional a single type. The number
            // handed to GetBitmap is still the point's own left or right index, chosen by its ear
            // side.
            var imageIndex =
                (int)(dataPoint.Wrapper.Condition.EarSide == EarSide.Left ? (SymbolImages.TEST_SYMBOL_RightEar)dataPoint.LeftImageIndex : dataPoint.RightImageIndex);
            return SymbolImages.SymbolSet.GetBitmap(dataPoint.Wrapper.Condition.EarSide, imageIndex,
                dataPoint.Wrapper.UsingSecondSymbol);
        }

        /// <summary>
        /// Get the Data Position Dictionary grouped by (X,Y) location
        /// </summary>
        /// <param name="dtPositions">The list of data position</param>
        /// <returns>The Data Position Dictionary</returns>
        public static Dictionary<Point, List<DataPosition>> GetLocationDataPositionDictionary(
            IEnumerable<DataPosition> dtPositions)
        {
            var data = new Dictionary<Point, List<DataPosition>>();
            // Positions are grouped by exact X and Y. Each key then holds every symbol drawn at
            // one chart spot.
            foreach (var igroups in dtPositions.GroupBy(i => i.X))
            {
                foreach (var jgroups in igroups.GroupBy(j => j.Y))
                {
                    var p = new Point(igroups.Key, jgroups.Key);
                    data[p] = jgroups.ToList();
                }
            }
            // Entries are re-inserted sorted by X, then by Y. Callers that walk this dictionary
            // expecting left-to-right, then top-to-bottom order rely on it keeping that insertion
            // order.
            return data.OrderBy(i => i.Key.X).ThenBy(j => j.Key.Y).ToDictionary(p => p.Key, p => p.Value);
        }

        #region PTA

        /// <summary>
        /// Get the PTA value collection
        /// </summary>
        /// <param name="ptData">PureToneData</param>
        /// <returns>The PTA values</returns>
        public static IEnumerable<PtaData> GetPtaDataCollection(PureToneData ptData)
        {
            return ptData?.PTAs;
        }

        /// <summary>
        /// Get the AC PTA value for the test and ear side
        /// </summary>
        /// <param name="ptaDataList">PTA collections</param>
        /// <param name="earSide">Left or Right</param>
        /// <returns>PTA value</returns>
        public static PtaData GetACPta(IEnumerable<PtaData> ptaDataList, EarSide earSide)
        {
            // A null list gives null, the same as no match. AC covers air, insert and free-field
            // outputs, and the first match wins.
            if (ptaDataList == null)
            {
                return null;
            }

            // PTA Air Conduction value              
            return
                ptaDataList.FirstOrDefault(
                    p =>
                        p != null && p.EarSide == earSide &&
                        (p.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                         p.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone ||
                         p.StimulusSignalOutput == SignalOutputTypeDevice.FreeField));
        }

        /// <summary>
        /// Get the BC PTA value for the test and ear side
        /// </summary>
        /// <param name="ptaDataList">PTA collections</param>
        /// <param name="earSide">Left or Right</param>
        /// <param name="isMastoidBC">Whether the PTA value is in conduction in mastoid or fore head</param>
        /// <returns>PTA value</returns>
        public static PtaData GetBCPta(IEnumerable<PtaData> ptaDataList, EarSide earSide, bool isMastoidBC)
        {
            PtaData ptaValue = null;

            // BC lookup splits mastoid from forehead. A null list gives null through ?.
            if (isMastoidBC)
            {
                // PTA Bone Conduction Mastoid value              
                ptaValue =
                    ptaDataList?.FirstOrDefault(
                        p =>
                            p != null && p.EarSide == earSide && p.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor);
            }
            else
            {
                // PTA Bone Conduction forehead 
                ptaValue =
                    ptaDataList?.FirstOrDefault(
                          p =>
                              p != null && p.EarSide == earSide && p.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead);
            }
            return ptaValue;
        }

        /// <summary>
        /// Get the AC PTA value for the test and ear side
        /// </summary>
        /// <param name="ptaDataList">PTA collections</param>
        /// <param name="earSide">Left or Right</param>
        /// <returns>PTA value</returns>
        public static string GetACPtaValue(IEnumerable<PtaData> ptaDataList, EarSide earSide)
        {
            var ptaValue = GetACPta(ptaDataList, earSide);
            if (ptaValue == null)
            {
                return string.Empty;
            }

            // Math.Round uses banker's rounding by default, so 22.5 shows as "22" and 23.5 shows
            // as "24".
            return Math.Round(ptaValue.PtaValue).ToString();
        }

        /// <summary>
        /// Get the BC PTA value for the test and ear side
        /// </summary>
        /// <param name="ptaDataList">PTA collections</param>
        /// <param name="earSide">Left or Right</param>
        /// <param name="isBCMastoid">Whether the PTA value is in conduction in mastoid or fore head</param>
        /// <returns>PTA value</returns>
        public static string GetBCPtaValue(IEnumerable<PtaData> ptaDataList, EarSide earSide, bool isBCMastoid)
        {
            var ptaValue = GetBCPta(ptaDataList, earSide, isBCMastoid);
            if (ptaValue == null)
            {
                return string.Empty;
            }

            // Same rounding as the AC value: midpoints go to the nearest even number.
            return Math.Round(ptaValue.PtaValue).ToString();
        }

        /// <summary>
        /// int.MinValue is the "not calculated" marker. It shows as blank rather than as a large
        /// negative number.
        /// </summary>
        public static string FormatPtaDisplayValue(int ptaValue)
        {
            // int.MinValue is the PTA default value
            if (ptaValue == int.MinValue)
            {
                return string.Empty;
            }

            return ptaValue.ToString();
        }

        /// <summary>
        /// Calculate the PTA AC Value according to the Settings
        /// </summary>
        /// <param name="htlTest">The PTA Test</param>
        /// <param name="earSide">Left or Right</param>
        /// <param name="settings">The PTA Settings</param>
        /// <returns>The PTA value</returns>
        public static double CalculateACPTA(PureToneDataPureToneTest htlTest, EarSide earSide, AudSessionAudSettings settings, bool isBcMastoid = false)
        {
            var acFrequencies = settings.PTAFrequenciesAC;
            var acf = settings.PtaAcFrequencyWeights;
            var bcFrequencies = settings.PTAFrequenciesBC;
            var bcf = settings.PtaBcFrequencyWeights;

            // Both AC and BC frequencies and weights go to the calculator, even though only the AC
            // result is used.
            var calculater = new PTACalculator(htlTest, acFrequencies, acf, bcFrequencies, bcf, isBcMastoid);
            return calculater.CalculateACPTA(earSide);
        }

        /// <summary>
        /// Calculate the PTA BC Value according to the Settings
        /// </summary>
        /// <param name="htlTest">The PTA Test</param>
        /// <param name="earSide">Left or Right</param>
        /// <param name="settings">The PTA Settings</param>
        /// <returns>The PTA value</returns>
        public static double CalculateBCPTA(PureToneDataPureToneTest htlTest, EarSide earSide,
            AudSessionAudSettings settings, bool isBcMastoid)
        {
            var acFrequencies = settings.PTAFrequenciesAC;
            var acf = settings.PtaAcFrequencyWeights;
            var bcFrequencies = settings.PTAFrequenciesBC;
            var bcf = settings.PtaBcFrequencyWeights;

            // Same set of inputs as the AC calculation. isBcMastoid chooses which BC points count.
            var calculater = new PTACalculator(htlTest, acFrequencies, acf, bcFrequencies, bcf, isBcMastoid);
            return calculater.CalculateBCPTA(earSide);
        }

        /// <summary>
        /// Add, update or remove the PTA value of the PT Data
        /// </summary>
        /// <param name="ptData">The PT Data</param>
        /// <param name="earSide">Left or Right</param>
        /// <param name="outputType">AC or BC</param>
        /// <param name="ptaNewVlue">New PTA Value</param>
        /// <param name="addOrUpdate">If the PTA Value Array does not contain the OutputType and EarSide Condition, It will
        /// add the value if this argument set to true.
        /// </param>
        /// <returns>If the addOrUpdate flag is set to true, returns the added Pta object;
        ///         If the addOrUpdate flag is setto false, returns the removed Pta object;
        /// </returns>
        public static PtaData UpdatePtaInData(PureToneData ptData, EarSide earSide, SignalOutputTypeDevice outputType, double ptaNewVlue, bool isAC, bool addOrUpdate)
        {
            PtaData ptaValue = null;
            if (ptData == null)
            {
                return ptaValue;
            }

            if (ptData.PTAs != null)
            {
                if (isAC)
                {
                    ptaValue = GetACPta(ptData.PTAs, earSide);
                }
                else
                {
                    // The mastoid or forehead lookup follows outputType, not a separate flag. A
                    // new entry is then added under the same output, so a later call finds it
                    // again.
                    ptaValue = GetBCPta(ptData.PTAs, earSide, outputType == SignalOutputTypeDevice.BoneConductor);
                }
            }

            // There are three outcomes: add when nothing matches, overwrite the value when one
            // matches, or remove the match when addOrUpdate is false. With no match and
            // addOrUpdate false, nothing changes and null is returned.
            if (ptaValue == null && addOrUpdate)
            {
                ptaValue = new PtaData
                {
                    EarSide = earSide,
                    PtaValue = ptaNewVlue,
                    StimulusSignalOutput = outputType
                };
                if (ptData.PTAs == null)
                {
                    ptData.PTAs = new List<PtaData>();
                }
                ptData.PTAs.Add(ptaValue);
            }
            else if (addOrUpdate)
            {
                // update value
                ptaValue.PtaValue = ptaNewVlue;
            }
            else if (!addOrUpdate && ptaValue != null)
            {
                // Remove value 
                ptData.PTAs.Remove(ptaValue);
                // An emptied list is reset to null, so readers see "no PTAs" the same way as
                // before any were added.
                if (!ptData.PTAs.Any())
                {
                    ptData.PTAs = null;
                }
            }

            return ptaValue;
        }

        #endregion

        #region SII

        /// <summary>
        /// Returns the entry that was added, updated or removed, or null when nothing matched and
        /// addOrUpdate is false.
        /// </summary>
        public static SiiData UpdateSiiInData(ref List<SiiData> siiList, EarSide earSide, double siiNewVlue, bool addOrUpdate)
        {
            SiiData siiValue = null;
            if (siiList != null)
            {
                siiValue = GetSiiData(siiList, earSide);
            }

            if (siiValue == null && addOrUpdate)
            {
                // add to data
                siiValue = new SiiData { EarSide = earSide, SiiValue = siiNewVlue };
                if (siiList == null)
                {
                    siiList = new List<SiiData>();
                }
                siiList.Add(siiValue);
            }
            else if (addOrUpdate)
            {
                siiValue.SiiValue = siiNewVlue;
            }
            else if (!addOrUpdate && siiValue != null)
            {
                // remove from data
                siiList.Remove(siiValue);
                // Same rule as for PTAs: an emptied list becomes null through the ref parameter.
                if (!siiList.Any())
                {
                    siiList = null;
                }
            }
            return siiValue;
        }
        /// <summary>
        /// Get the SII collection
        /// </summary>
        /// <param name="ptData">PureToneData</param>
        /// <returns>The SII values</returns>
        public static IEnumerable<SiiData> GetSiiDataCollection(PureToneData ptData)
        {
            return ptData?.SIIs;
        }

        /// <summary>
        /// Gets the SII Data
        /// </summary>
        /// <param name="siiDataList">SII collections</param>
        /// <param name="earSide">Left or Right</param>
        /// <returns>SII Data object</returns>
        public static SiiData GetSiiData(IEnumerable<SiiData> siiDataList, EarSide earSide)
        {
            if (siiDataList == null)
            {
                return null;
            }

            // SII value              
            return siiDataList.FirstOrDefault(p => p != null && p.EarSide == earSide);
        }

        /// <summary>
        /// Get the SII value for the test and ear side
        /// </summary>
        /// <param name="siiDataList">SII collections</param>
        /// <param name="earSide">Left or Right</param>
        /// <returns>SII value</returns>
        public static string GetSiiValue(IEnumerable<SiiData> siiDataList, EarSide earSide)
        {
            var siiValue = GetSiiData(siiDataList, earSide);
            if (siiValue == null)
            {
                return string.Empty;
            }

            return FormatSiiDisplayValue(siiValue.SiiValue);
        }

        public static string FormatSiiDisplayValue(double value)
        {
            // double.MinValue is the SII default value
            if (value == double.MinValue)
            {
                return string.Empty;
            }

            // The value is a fraction. It is rounded to two places before P0 turns it into a whole
            // percentage, so 0.456 becomes 0.46 and shows as 46 %. The exact spacing and sign
            // depend on the current culture.
            return string.Format("{0:P0}", Math.Round(value, 2));
        }

        public static void UpdatePtaSii(PureToneData ptData, AudSessionAudSettings settings, bool isMastoid)
        {
            if (ptData == null)
            {
                return;
            }

            // Only the first HL test feeds PTA and SII. Without one, nothing stored is changed.
            var htlTest = ptData.PureToneTest.FirstOrDefault(t => t.TestType == AudTestType.HL);
            if (htlTest == null)
            {
                return;
            }

            //Calculate PTA value based on the AudSessionAudSettings
            var ptaValueLeftAc = CalculateACPTA(htlTest, EarSide.Left, settings, isMastoid);
            // double.MinValue means no PTA could be calculated. In that case addOrUpdate is false,
            // so any stored left AC value is removed instead of being overwritten.
            var isNew = ptaValueLeftAc != double.MinValue;
            UpdatePtaInData(ptData, EarSide.Left, SignalOutputTypeDevice.AirConductor, ptaValueLeftAc, true, isNew);

            var ptaValueRightAc = CalculateACPTA(htlTest, EarSide.Right, settings, isMastoid);
            isNew = ptaValueRightAc != double.MinValue;
            UpdatePtaInData(ptData, EarSide.Right, SignalOutputTypeDevice.AirConductor, ptaValueRightAc, true, isNew);

            // Any BC output setting other than BoneConductor is stored as forehead BC.
            var bc = settings.BCSignalOutput == SignalOutputTypeDevice.BoneConductor
                ? SignalOutputTypeDevice.BoneConductor
                : SignalOutputTypeDevice.BoneConductorForehead;

            // BC values are stored under the output chosen above. UpdatePtaInData looks up mastoid
            // or forehead from that same output, so lookup and storage stay on one kind.
            double ptaValueLeftBc = CalculateBCPTA(htlTest, EarSide.Left, settings, isMastoid);
            isNew = ptaValueLeftBc != double.MinValue;
            UpdatePtaInData(ptData, EarSide.Left, bc, ptaValueLeftBc, false, isNew);

            double ptaValueRightBc = CalculateBCPTA(htlTest, EarSide.Right, settings, isMastoid);
            isNew = ptaValueRightBc != double.MinValue;
            UpdatePtaInData(ptData, EarSide.Right, bc, ptaValueRightBc, false, isNew);

            var sc = new SIICalculator(htlTest);
            var siiValueLeft = sc.CalculateSII(EarSide.Left);
            isNew = siiValueLeft != double.MinValue;
            // SII entries are split per ear, updated on their own, then recombined below. The ref
            // parameter lets UpdateSiiInData replace a list with a new one or set it to null.
            var siiValuesLeft = ptData.SIIs?.Where(s => s.EarSide == EarSide.Left).ToList();
            UpdateSiiInData(ref siiValuesLeft, EarSide.Left, siiValueLeft, isNew);

            var siiValuesRight = ptData.SIIs?.Where(s => s.EarSide == EarSide.Right).ToList();
            var siiValueRight = sc.CalculateSII(EarSide.Right);
            isNew = siiValueRight != double.MinValue;
            UpdateSiiInData(ref siiValuesRight, EarSide.Right, siiValueRight, isNew);

            // Only Left and Right entries are rebuilt, left first. SIIs becomes null, not an empty
            // list, when neither ear has a value. Entries with any other ear side are dropped.
            List<SiiData> siiValues = null;
            if (siiValuesLeft != null || siiValuesRight != null)
            {
                siiValues = new List<SiiData>();
                if (siiValuesLeft != null)
                    siiValues.AddRange(siiValuesLeft);
                if (siiValuesRight != null)
                    siiValues.AddRange(siiValuesRight);
            }
            ptData.SIIs = siiValues;
        }

        #endregion

        /// <summary>
        /// Get the PT Conduction Types to the points that belong to the PT Test dictionary
        /// </summary>
        /// <param name="test">PT Test</param>
        /// <param name="earSide">EarSide</param>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>>
            GetConductionTypePointsDictionaryForTest(PureToneDataPureToneTest test, EarSide earSide)
        {
            if (test == null)
            {
                return null;
            }

            // Passing no frequency bounds means no frequency filtering.
            return GetConductionTypePointsDictionaryForTest(test, earSide, null, null);
        }

        /// <summary>
        /// Get the PT Conduction Types to the points that belong to the PT Test dictionary
        /// </summary>
        /// <param name="test">PT Test</param>
        /// <param name="earSide">EarSide</param>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>>
            GetConductionTypePointsDictionaryForTest(PureToneDataPureToneTest test, EarSide earSide, int? startFreq, int? endFreq)
        {
            if (test == null)
            {
                return null;
            }

            // Points are grouped per conduction type, with keys in enum order and each list sorted
            // by frequency. A null point set gives null.
            var points = GetAllPointsByCategory(test, earSide)?.GroupBy(i => i.ConductionType)
                                .OrderBy(j => j.Key)
                                .ToDictionary(g => g.Key, g => g.OrderBy(p => p.StimulusFrequency).ToList());

            // The frequency range is applied only when both bounds are given. One bound alone is
            // ignored.
            if (startFreq.HasValue && endFreq.HasValue)
            {
                GetPointsBetweenTwoFrequencies(startFreq.Value, endFreq.Value, points);
            }

            return points;
        }

    }
}
