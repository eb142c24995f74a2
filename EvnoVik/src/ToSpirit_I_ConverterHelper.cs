/*
 * Turns a session's pure-tone audiogram data into XML "Measured" elements for a converter, and
 * adds helpers for reconciling computer and device timestamps. PreparePureToneDataForConverter
 * builds audiogram points from tone points and applies the cohabit and secondary-symbol rules to
 * each HL test. SaveToneData and SaveHiFreqData walk every test and ear, group its points into
 * named curves, and split them into an up-to-8000 Hz set and a full set. They then write one Tone
 * element per non-empty curve, carrying curve conditions, PTA/SII strings and one TonePoint per
 * point. The only shared state is EnglishCulture, which fixes number formatting.
 */
using EvnoVik.Helper;
using EvnoVik.Queries;
using EvnoVik.ModelData.PureTone;
using static EvnoVik.ModelData.PureTone.PTACalculator;
using EvnoVik.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

namespace EvnoVik
{
    public static class ToSpirit_I_ConverterHelper
    {
        /// <summary>
        /// Taken from Spirit_I_DataWriter when the type initializes, so every number written here
        /// uses the same culture as that writer and the decimal separator does not follow the
        /// machine's culture.
        /// </summary>
        private static CultureInfo EnglishCulture = Spirit_I_DataWriter.EnglishCulture;

        public static void PreparePureToneDataForConverter(AudSession currentClientAudSession)
        {
            // Null-conditional access means a null session, AudData or PureToneData is passed on
            // as null rather than throwing here.
            PureToneData.CreateAudiogramPointFromTonePoint(currentClientAudSession?.AudData?.PureToneData, currentClientAudSession?.DeviceInfo);

            bool isUk = IsUkSymbol(currentClientAudSession);


            // A missing test list falls back to an empty list, so the loop simply does nothing.
            foreach (var t in currentClientAudSession?.AudData?.PureToneData?.PureToneTest ?? new List<PureToneDataPureToneTest>())
            {
                // Only hearing-level tests get the cohabit and secondary-symbol processing, and
                // the left ear is processed before the right one.
                if (t.TestType == AudTestType.HL)
                {
                    QueryComponent.ProcessChangeMaskedUnmaskedCohabitRule(t, currentClientAudSession.AudSettings.AllowMaskedUnmaskedCohabit, isUk);
                    QueryComponent.ProcessSecondarySymbolLogicForConverter(t, EarSide.Left, isUk);
                    QueryComponent.ProcessSecondarySymbolLogicForConverter(t, EarSide.Right, isUk);
                }
            }
        }


        /// <summary>
        /// Writes the up-to-8000 Hz curves (forNormalDB true), so within each test the right-ear
        /// elements come before the left-ear ones in the XML.
        /// </summary>
        public static  void SaveToneData(XmlElement recordedDataElement, AudSession currentClientAudSession)
        {
            foreach (var t in currentClientAudSession?.AudData?.PureToneData?.PureToneTest ?? new List<PureToneDataPureToneTest>())
            {
                ProcessPointsForCreateMeasuredElement(true, recordedDataElement, currentClientAudSession, t, EarSide.Right);
                ProcessPointsForCreateMeasuredElement(true, recordedDataElement, currentClientAudSession, t, EarSide.Left);
            }
        }

        /// <summary>
        /// Writes the full-range curves (forNormalDB false), so these also include every point at
        /// or below 8000 Hz, not only the high-frequency ones.
        /// </summary>
        public static void SaveHiFreqData(XmlElement recordedDataElement, AudSession currentClientAudSession)
        {
            foreach (var t in currentClientAudSession?.AudData?.PureToneData?.PureToneTest ?? new List<PureToneDataPureToneTest>())
            {
                ProcessPointsForCreateMeasuredElement(false, recordedDataElement, currentClientAudSession, t, EarSide.Right);
                ProcessPointsForCreateMeasuredElement(false, recordedDataElement, currentClientAudSession, t, EarSide.Left);
            }
        }

        /// <summary>
        /// Builds the curve dictionary for one test and ear, splits it, and writes only the half
        /// chosen by forNormalDB.
        /// </summary>
        private static void ProcessPointsForCreateMeasuredElement(bool forNormalDB, XmlElement recordedDataElement, AudSession currentClientAudSession, PureToneDataPureToneTest t, EarSide earSide)
        {
            //Dictionary<string, List<PointData>> Grouped to earside and condution types
            Dictionary<string, List<AudTonePointRecord>> pointsDicByEarSideConductionType = new Dictionary<string, List<AudTonePointRecord>>();

            Dictionary<string, List<AudTonePointRecord>> normalDBPointsDicByEarSideConductionType = new Dictionary<string, List<AudTonePointRecord>>();
            Dictionary<string, List<AudTonePointRecord>> hFDBPointsDicByEarSideConductionType = new Dictionary<string, List<AudTonePointRecord>>();

            var allowMaskedUnmaskedCohabit = currentClientAudSession.AudSettings.AllowMaskedUnmaskedCohabit;
            var isUk = IsUkSymbol(currentClientAudSession);
            Frequencies frequencies = new Frequencies();

            // The frequency window passed in is the lowest and highest value of the standard full
            // range from Frequencies.
            pointsDicByEarSideConductionType = t.GetNamedCurveDictionaryForTestForConverter(earSide, frequencies.FullRange.Min(), frequencies.FullRange.Max(), isUk, allowMaskedUnmaskedCohabit);

            if (pointsDicByEarSideConductionType != null && pointsDicByEarSideConductionType.Any())
            {
                // The split is computed on every call even though only one half is used
                // afterwards.
                SeparatePointToStandardDbAndHFDb(pointsDicByEarSideConductionType, normalDBPointsDicByEarSideConductionType, hFDBPointsDicByEarSideConductionType);

                // With recalPtaSii false these -1 values are never written; GetPtaValue and
                // GetSiiValue fall back to the PTAs and SIIs stored in the session.
                double pta = -1;
                double sii = -1;
                var pointDictToUse = forNormalDB ? normalDBPointsDicByEarSideConductionType : hFDBPointsDicByEarSideConductionType;
                CreateMeasuredElements(recordedDataElement, currentClientAudSession, pointDictToUse, false, pta, sii);
            }
        }

        /// <summary>
        /// Every curve goes unchanged into the high-frequency dictionary (the same list instance).
        /// The standard dictionary gets a filtered copy holding only points at or below 8000 Hz.
        /// Example: a curve with points at 4000, 8000 and 10000 Hz yields [4000, 8000] in the
        /// standard dictionary and all three in the high-frequency one. A curve with only a 12000
        /// Hz point is left out of the standard dictionary entirely.
        /// </summary>
        private static void SeparatePointToStandardDbAndHFDb(Dictionary<string, List<AudTonePointRecord>> pointsDicByEarSideConductionType, Dictionary<string, List<AudTonePointRecord>> normalDBPointsDicByEarSideConductionType,
            Dictionary<string, List<AudTonePointRecord>> hFDBPointsDicByEarSideConductionType)
        {
            foreach (var key in pointsDicByEarSideConductionType.Keys)
            {
                var value = pointsDicByEarSideConductionType[key];

                var ptsWithFreqsMTEq8000AndLt8000 = value.Where(p => p.StimulusFrequency <= 8000);
                hFDBPointsDicByEarSideConductionType[key] = value;

                if (ptsWithFreqsMTEq8000AndLt8000.Any())
                {
                    normalDBPointsDicByEarSideConductionType[key] = ptsWithFreqsMTEq8000AndLt8000.ToList();
                }
            }
        }

        /// <summary>
        /// Splits by transducer instead of by a fixed frequency cut. Keys starting with "AC" are
        /// divided point by point using IsHFPhone. Keys starting with "FF" move as a whole, to the
        /// high-frequency side if any point is above 8000 Hz. All other keys stay in the standard
        /// dictionary.
        /// </summary>
        private static void SeparateHFTransducerPoints(Dictionary<string, List<AudTonePointRecord>> pointsDicByEarSideConductionType, Dictionary<string, List<AudTonePointRecord>> normalDBPointsDicByEarSideConductionType,
            Dictionary<string, List<AudTonePointRecord>> hFDBPointsDicByEarSideConductionType)
        {
            foreach (var key in pointsDicByEarSideConductionType.Keys)
            {
                var value = pointsDicByEarSideConductionType[key];

                if(key.StartsWith("AC"))
                {
                    var hfPoints = value.Where(p => p.IsHFPhone);
                    if (hfPoints !=null && hfPoints.Any())
                    {
                        // This filter is lazy and re-runs the hfPoints filter for each point it
                        // tests.
                        var otherPoints = value.Where(p => !hfPoints.Contains(p));
                        if (otherPoints != null && otherPoints.Any())
                        {
                            // A standard entry is written only when non-HF points remain, so an AC
                            // curve made only of HF-phone points appears in the high-frequency
                            // dictionary alone.
                            normalDBPointsDicByEarSideConductionType[key] = value.Where(p => !hfPoints.Contains(p)).ToList();
                        }
                        hFDBPointsDicByEarSideConductionType[key] = hfPoints.ToList();
                    }
                    else
                    {
                        normalDBPointsDicByEarSideConductionType[key] = pointsDicByEarSideConductionType[key];
                    }
                }
                else if(key.StartsWith("FF"))
                {
                    // Despite its name, this sequence holds the points above 8000 Hz.
                    var ptsWithFreqsMTEq8000AndLt8000 = value.Where(p => p.StimulusFrequency > 8000);

                    if (ptsWithFreqsMTEq8000AndLt8000 !=null && ptsWithFreqsMTEq8000AndLt8000.Any())
                    {
                        hFDBPointsDicByEarSideConductionType[key] = pointsDicByEarSideConductionType[key];
                    }
                    else
                    {
                        normalDBPointsDicByEarSideConductionType[key] = pointsDicByEarSideConductionType[key];
                    }
                }
                else
                {
                    normalDBPointsDicByEarSideConductionType[key] = pointsDicByEarSideConductionType[key];
                }

            }
        }

        /// <summary>
        /// Writes one Measured element per dictionary key, in the dictionary's enumeration order.
        /// Keys whose list is empty are skipped, and a null or empty dictionary writes nothing.
        /// </summary>
        public static void CreateMeasuredElements(XmlElement recordedDataElement, AudSession currentClientAudSession, Dictionary<string, List<AudTonePointRecord>> pointsDicByEarSideConductionType,
          bool recalPtaSii, double newPta, double newSii)
        {
            if (pointsDicByEarSideConductionType == null || !pointsDicByEarSideConductionType.Any())
                return;

            foreach (var key in pointsDicByEarSideConductionType.Keys)
            {
                if (pointsDicByEarSideConductionType[key].Any())
                {
                    var measuredElement = recordedDataElement.AddElement("Measured");
                    var points = pointsDicByEarSideConductionType[key];
                    // Picks the point with the highest CreationIndex. On ties the stable sort
                    // keeps list order, so the later one wins. That point's measurement conditions
                    // then describe the whole curve.
                    var rd = points.ToList().OrderBy(r => r.CreationIndex).ToList().LastOrDefault();

                    SaveToneMeasuredElementData(measuredElement, rd.Wrapper.Condition, currentClientAudSession?.DeviceInfo, currentClientAudSession?.AudSettings, currentClientAudSession.AudData.PureToneData, points, recalPtaSii, newPta, newSii);
                }
            }
        }

        /// <summary>
        /// Writes one Tone element under measuredElement. The curve-level fields come from
        /// measRecord, the PTA and SII come from GetPtaValue and GetSiiValue, and one TonePoint
        /// child is added per point in the order given.
        /// </summary>
        public static XmlElement SaveToneMeasuredElementData(XmlElement measuredElement, AudMeasConditionsRecord measRecord, DeviceInfoType deviceInfo, AudSessionAudSettings settings, 
            PureToneData ptData, IEnumerable<AudTonePointRecord> points, bool recalPtaSii, double newPta, double newSii)
        {
            XmlElement tone = measuredElement.AddElement("Tone");
            tone.AddElement("Earside", measRecord.EarSide.ToString()); // out as string
            tone.AddElement("THCondidtion", measRecord.HearingCondition.ToThCondition().ToString()); // out as string

            // This is the first point in list order, not the newest one chosen by the caller, and
            // it only feeds the cohabit rule below.
            var rd = points.FirstOrDefault();

            tone.AddElement("ConductionTypes", measRecord.StimulusSignalOutput.ToConductionTypes(true).ToString());// out as string
            tone.AddElement("MeasurementType", measRecord.TestType.ToToneMeasurementTypes().ToString());// out as string
            tone.AddElement("SubMeasurementType", measRecord.TestType.ToSubMeasurementTypes(measRecord.ApplyBilateralLogic).ToString());// out as string

            tone.AddElement("SignalType", measRecord.StimulusSignalType.ToInputTypes(measRecord.StimulusSignalPresentationType.IsWarbleTone(), true).ToString());// out as string
            tone.AddElement("SignalTypeMasking", measRecord.MaskingSignalType.ToInputTypes(measRecord.StimulusSignalPresentationType.IsWarbleTone(), true).ToString());// out as string
            tone.AddElement("PresentationType", measRecord.StimulusSignalPresentationType.ToPulseType().ToString());// out as string
            tone.AddElement("CohabitRules", GetCohabitRulesOnCurve(settings.SymbolSet, settings.AllowMaskedUnmaskedCohabit, rd).ToString()); // out as string

            // Lowercased so the value reads "true" or "false", unlike the capitalized bool text
            // written for IsStandardFineHzFreq.
            tone.AddElement("HasSecondaryACSymbols", HasSecondaryACSymbols(settings.SymbolSet).ToString().ToLower());

            // Both values are strings and may be empty when no matching stored or recalculated
            // value applies.
            var ptaValue = GetPtaValue(measRecord, ptData, recalPtaSii, newPta);
            var siiValue = GetSiiValue(measRecord, ptData, recalPtaSii, newSii);
            tone.AddElement("PTAValue", ptaValue);
            tone.AddElement("SIIValue", siiValue);

            Frequencies frequencyLevels = new Frequencies();

            // int.MinValue marks the intensity fields that do not apply to a point's masked state,
            // and is written as "-2147483648".
            int fixedInvalidIntensityValue = int.MinValue;
            foreach (var rd2 in points)
            {
                var tonePoint = tone.AddElement("TonePoint");
                tonePoint.AddElement("Frequency", rd2.StimulusFrequency.ToString(EnglishCulture));

                //IsStandardFineHzFreq : yes - is standard fine Hz freq/ no - is a custom freq 

                tonePoint.AddElement("IsStandardFineHzFreq", frequencyLevels.FullRange.Contains(rd2.StimulusFrequency).ToString());

                // A masked point fills the MT fields and gets the sentinel in IntensityUT with
                // StatusUT Undefined; an unmasked point is the reverse. Example: an unmasked point
                // at 30 writes IntensityUT "30", and both IntensityMT and IntensityMTMasked hold
                // "-2147483648".
                tonePoint.AddElement("IntensityMT", IsMaskedPoint(rd2) ? rd2.StimulusLevel.ToString(EnglishCulture) : fixedInvalidIntensityValue.ToString(EnglishCulture));
                tonePoint.AddElement("IntensityMTMasked", IsMaskedPoint(rd2) ? rd2.MaskingLevel.ToString(EnglishCulture) : fixedInvalidIntensityValue.ToString(EnglishCulture));
                tonePoint.AddElement("StatusMT", IsMaskedPoint(rd2) ? rd2.TonePointStatus.ToThresholdStatus().ToString() : ThresholdStatus.Undefined.ToString());

                tonePoint.AddElement("IntensityUT", !IsMaskedPoint(rd2) ? rd2.StimulusLevel.ToString(EnglishCulture) : fixedInvalidIntensityValue.ToString(EnglishCulture));
                tonePoint.AddElement("StatusUT", !IsMaskedPoint(rd2) ? rd2.TonePointStatus.ToThresholdStatus().ToString() : ThresholdStatus.Undefined.ToString()); 

                // The enum name is lowercased before it is written.
                tonePoint.AddElement("UseSecondarySymbol", CheckSecondarySymbolUsage(rd2).ToString().ToLower()); 

                tonePoint.AddElement("Comment", string.Empty); 
                
                // The session's transducer list is matched against the point's own TransducerGuid,
                // so each TonePoint names its own transducer.
                AddTransducer(tonePoint, deviceInfo?.Transducers?.Transducer, rd2.TransducerGuid);
            }

            return measuredElement;
        }
        /// <summary>
        /// Uses the first transducer whose GUID equals transducerGuid. It writes an empty
        /// Transducer element when the list is null or nothing matches.
        /// </summary>
        public static void AddTransducer(XmlElement measuredElement, List<TransducerListTypeTransducer> transducers, string transducerGuid)
        {
            var transducer = transducers?.FirstOrDefault(t => t.GUID == transducerGuid);

            measuredElement.AddElement("Transducer", transducer == null ? string.Empty : transducer.Name);// out as string
        }
        /// <summary>
        /// A point counts as masked if either the Masked flag or the MclUclTinnTenMasked flag is
        /// set on its condition.
        /// </summary>
        private static bool IsMaskedPoint(AudTonePointRecord point)
        {
            return point.Wrapper.Condition.Masked || point.Wrapper.Condition.MclUclTinnTenMasked;
        }

        /// <summary>
        /// With the UK symbol set, masked and unmasked points share a curve only when the setting
        /// allows it and the point is not air conduction, so AC points always fall back to the
        /// per-point rule. With any other symbol set, the setting alone decides. The initial value
        /// is overwritten on every path.
        /// </summary>
        public static CohabitRulesOnCurve GetCohabitRulesOnCurve(AudSessionAudSettingsSymbolSet symbolset, bool maskedUnmaskedCohabitInOneCurve, AudTonePointRecord rd)
        {
            var cohabitRule = CohabitRulesOnCurve.CohabitMaskedAndUnmasked;
            if (symbolset == AudSessionAudSettingsSymbolSet.UK)
            {
                if (maskedUnmaskedCohabitInOneCurve && !rd.IsACConduction)
                {
                    cohabitRule = CohabitRulesOnCurve.CohabitMaskedAndUnmasked;
                }
                else
                {
                    cohabitRule = CohabitRulesOnCurveForMaskedUnmaskedInSameFrequency(rd);
                }
            }
            else
            {
                if (maskedUnmaskedCohabitInOneCurve)
                {
                    cohabitRule = CohabitRulesOnCurve.CohabitMaskedAndUnmasked;
                }
                else
                {
                    cohabitRule = CohabitRulesOnCurveForMaskedUnmaskedInSameFrequency(rd);
                }
            }
            return cohabitRule;
        }

        /// <summary>
        /// Free-field aided and cochlear-implant points always allow both kinds on one curve.
        /// Otherwise the point's own masked state decides between MaskedOnly and UnmaskedOnly.
        /// </summary>
        private static CohabitRulesOnCurve CohabitRulesOnCurveForMaskedUnmaskedInSameFrequency(AudTonePointRecord rd)
        {
            CohabitRulesOnCurve cohabitRule;
            if (rd.ConductionType == SymbolConductionTypes.FFAided || rd.ConductionType == SymbolConductionTypes.FFCI)
            {
                cohabitRule = CohabitRulesOnCurve.CohabitMaskedAndUnmasked;
            }
            else if (IsMaskedPoint(rd))
            {
                cohabitRule = CohabitRulesOnCurve.MaskedOnly;
            }
            else
            {
                cohabitRule = CohabitRulesOnCurve.UnmaskedOnly;
            }

            return cohabitRule;
        }
       
        /// <summary>
        /// Returns false when the session or its settings are null, because the null comparison
        /// does not match UK.
        /// </summary>
        private static bool IsUkSymbol(AudSession currentClientAudSession)
        {
            return currentClientAudSession?.AudSettings?.SymbolSet == AudSessionAudSettingsSymbolSet.UK;
        }
        /// <summary>
        /// Only the UK symbol set reports secondary AC symbols.
        /// </summary>
        public static bool HasSecondaryACSymbols(AudSessionAudSettingsSymbolSet symbolType)
        {
            if (symbolType == AudSessionAudSettingsSymbolSet.UK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// ShowSecondSymbol matters only when UsingSecondSymbol is set. Without it the result is
        /// DontUseSecondary whatever the show flag is.
        /// </summary>
        public static SecondarySymbolUsage CheckSecondarySymbolUsage(AudTonePointRecord rd)
        {
            SecondarySymbolUsage secondarySymbolUsage = SecondarySymbolUsage.DontUseSecondary;

            if (rd.Wrapper.UsingSecondSymbol && rd.Wrapper.ShowSecondSymbol)
            {
                secondarySymbolUsage = SecondarySymbolUsage.UseSecondary;
            }
            else if (rd.Wrapper.UsingSecondSymbol && !rd.Wrapper.ShowSecondSymbol)
            {
                secondarySymbolUsage = SecondarySymbolUsage.UsingSecondaryButHideIt;
            }
            else
            {
                secondarySymbolUsage = SecondarySymbolUsage.DontUseSecondary;
            }

            return secondarySymbolUsage;
        }

        /// <summary>
        /// The -1 defaults are overwritten by the two calculators. The results have the same shape
        /// as CreateMeasuredElements' newPta and newSii arguments, which are used when recalPtaSii
        /// is true.
        /// </summary>
        public static void RecalcaulatePtaSii(List<int> ptsFreqList, List<double> ptsFreqWeights, PureToneDataPureToneTest htlTest, EarSide earSide, bool forNormalDB, out double pta, out double sii)
        {
            pta = -1;
            sii = -1;
            ACPTACalculatorForConverter ptacalculator = new ACPTACalculatorForConverter(htlTest, ptsFreqList, ptsFreqWeights);
            pta = ptacalculator.CalculateACPTA(earSide, forNormalDB);

            SIICalculatorForConverter siiCalc = new SIICalculatorForConverter(htlTest);
            sii = siiCalc.CalculateSII(earSide, forNormalDB);

        }
        /// <summary>
        /// Resolves in this order. A recalculated value wins for an HL air-conduction curve. Next,
        /// the stored SII for the ear is used for air conduction, or for unaided free field only
        /// when the HL test has no visible AC points. Every other case returns an empty string.
        /// </summary>
        public static string GetSiiValue(AudMeasConditionsRecord measRecord, PureToneData ptData, bool recalculateSii, double newSii)
        {
            string siiValue = "";

            var conductionType = measRecord.StimulusSignalOutput.ToConductionTypes(true);
            //if user use create screen to create new session
            if (measRecord.TestType == AudTestType.HL && recalculateSii && conductionType == ConductionTypes.AC)
            {
                siiValue = newSii.ToString(EnglishCulture);
                return siiValue;
            }

            if (ptData.SIIs != null && ptData.SIIs.Any() && measRecord.TestType == AudTestType.HL)
            {
                if (conductionType == ConductionTypes.AC)
                {
                    var sii = ptData.SIIs.FirstOrDefault(s => s.EarSide == measRecord.EarSide);
                    if (sii != null)
                    {
                        siiValue = sii.SiiValue.ToString(EnglishCulture);
                    }
                }
                else if (conductionType == ConductionTypes.FF && measRecord.HearingCondition == HearingConditionDevice.Unaided)
                {
                    // use AC's value if has AC data
                    var htlPts = ptData.GetPureToneTest(AudTestType.HL).GetAllVisiblePointsFromPureToneTest();
                    // If the HL test has any visible AC point, an unaided free-field curve gets no
                    // SII, which leaves that value to the AC curve.
                    var htl_ACPts = htlPts?.Where(p => p.IsACConduction);
                    if (htl_ACPts == null || !htl_ACPts.Any()) // has no AC conduction
                    {
                        var sii = ptData.SIIs.FirstOrDefault(s => s.EarSide == measRecord.EarSide);
                        if (sii != null)
                        {
                            siiValue = sii.SiiValue.ToString(EnglishCulture);
                        }
                    }
                }
            }
            return siiValue;
        }

        /// <summary>
        /// Follows the same order as GetSiiValue, but reads air-conduction PTAs through
        /// QueryComponent.GetACPta. It also covers bone conduction (mastoid and forehead), each
        /// matched by ear and by its own signal output. All other cases return an empty string.
        /// </summary>
        public static string GetPtaValue(AudMeasConditionsRecord measRecord, PureToneData ptData, bool recalculatePta, double newPta)
        {
            string ptaValue = "";

            var conductionType = measRecord.StimulusSignalOutput.ToConductionTypes(true);
            //if user use create screen to create new session
            if (measRecord.TestType == AudTestType.HL && recalculatePta && conductionType == ConductionTypes.AC)
            {
                ptaValue = newPta.ToString(EnglishCulture);
                return ptaValue;
            }

            if (ptData.PTAs != null && ptData.PTAs.Any() && measRecord.TestType == AudTestType.HL)
            {
                if (conductionType == ConductionTypes.AC)
                {
                    var pta = QueryComponent.GetACPta(ptData.PTAs, measRecord.EarSide);
                    if (pta != null)
                    {
                        ptaValue = pta.PtaValue.ToString(EnglishCulture);
                    }
                }
                else if (conductionType == ConductionTypes.FF && measRecord.HearingCondition == HearingConditionDevice.Unaided)
                {
                    // use AC's value if has AC data
                    var htlPts = ptData.GetPureToneTest(AudTestType.HL).GetAllVisiblePointsFromPureToneTest();
                    // As in GetSiiValue, any visible AC point in the HL test suppresses the PTA
                    // for an unaided free-field curve.
                    var htl_ACPts = htlPts?.Where(p => p.IsACConduction);
                    if (htl_ACPts == null || !htl_ACPts.Any()) // has no AC conduction
                    {
                        var pta = QueryComponent.GetACPta(ptData.PTAs, measRecord.EarSide);
                        if (pta != null)
                        {
                            ptaValue = pta.PtaValue.ToString(EnglishCulture);
                        }
                    }
                }
                else if (conductionType == ConductionTypes.BC)
                {
                    var pta = ptData.PTAs.FirstOrDefault(p => p.EarSide == measRecord.EarSide && p.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor);
                    if (pta != null)
                    {
                        ptaValue = pta.PtaValue.ToString(EnglishCulture);
                    }
                }
                else if (conductionType == ConductionTypes.BCForeHead)
                {
                    var pta = ptData.PTAs.FirstOrDefault(p => p.EarSide == measRecord.EarSide && p.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead);
                    if (pta != null)
                    {
                        ptaValue = pta.PtaValue.ToString(EnglishCulture);
                    }
                }
            }

            return ptaValue;
        }

        /// <summary>
        /// Searches the whole parsed document, root element included, for the first element named
        /// AudSession. Returns null when there is no such element or it has no CreatedDate
        /// attribute. XDocument.Load throws on malformed XML.
        /// </summary>
        public static string GetSessionCreatedDateFromXmlString(this string xmlString)
        {
            string result;
            using (var reader = new StringReader(xmlString))
            {
                result = XDocument.Load(reader).Descendants().Where(e => e.Name == "AudSession").FirstOrDefault()?.Attribute("CreatedDate")?.Value;

            }
            return result;
        }
        /// <summary>
        /// Treats the input as local wall-clock time whatever its Kind, attaches the local UTC
        /// offset for that moment, and converts to the system's "Mountain Standard Time" zone.
        /// FindSystemTimeZoneById throws when that zone id is not found on the machine.
        /// </summary>
        public static DateTimeOffset ConvertDateTimeToMST(DateTime localTime)
        {

            DateTime useTime = localTime;

            DateTimeOffset useDTO = new DateTimeOffset(useTime, TimeZoneInfo.Local.GetUtcOffset(useTime));
            string timeZoneId = "Mountain Standard Time";
            TimeZoneInfo MST = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            return TimeZoneInfo.ConvertTime(useDTO, MST);
        }

        /// <summary>
        /// Compares the two values as text down to whole milliseconds, so Kind and any
        /// sub-millisecond ticks are ignored.
        /// </summary>
        public static bool IsSameDateTimeIgnoreTimeZone(DateTime dtSource, DateTime dtTarget)
        {
            string format = "yyyy-MM-ddTHH:mm:ss.fff";
            string str1 = dtSource.ToString(format);
            string str2 = dtTarget.ToString(format);

            return string.Compare(str1, str2) == 0;
        }

        /// <summary>
        /// Removes only the literal "-07:00" text; any other offset in the string is left as it is.
        /// </summary>
        public static string RemoveMSTTimeZoneIndication(string strDeviceDateTime)
        {
            var ischarOffset = "-07:00";

            strDeviceDateTime = strDeviceDateTime.Replace(ischarOffset, string.Empty);
            return strDeviceDateTime;
        }

        /// <summary>
        /// Defaults to the computer time expressed in Mountain time, with the offset dropped. When
        /// a device string is given and its parsed value differs from that default at millisecond
        /// precision, the device value is returned instead. Example: a device string ending in
        /// "06:00:00.000-07:00" is parsed as 06:00 after stripping the offset, and matches a
        /// computer time that converts to 06:00:00.000, so the computer value is kept.
        /// </summary>
        public static DateTime CheckDateTimeValue(DateTime dtToCheck, string strDtDevice)
        {
            DateTimeOffset dtComputer = ConvertDateTimeToMST(dtToCheck);
            DateTime result = dtComputer.DateTime;
            if (!string.IsNullOrEmpty(strDtDevice))
            {
                // the device uses MST, so remove the MST offset to let DateTime.Parse use local timezone
                strDtDevice = RemoveMSTTimeZoneIndication(strDtDevice);

                // DateTime.Parse uses the current culture and throws FormatException when the
                // stripped string cannot be parsed.
                var dtDevice = DateTime.Parse(strDtDevice);

                if (!IsSameDateTimeIgnoreTimeZone(dtComputer.DateTime, dtDevice))
                {
                    result = dtDevice;
                }
            }

            return result;
        }
    }
}
