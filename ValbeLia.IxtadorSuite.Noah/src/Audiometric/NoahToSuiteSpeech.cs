/*
 * Converts the speech results of a HIMSA audiometric session into the suite's Speech model.
 * ExtractSpeech runs four extractors, for reception, discrimination, most comfortable and
 * uncomfortable levels, and each walks its own audiogram list. For every audiogram,
 * CreateSpeechMeasure builds a SpeechMeasure from the measurement conditions and CreateSpeechPoint
 * fills it with points. Each extractor catches its own failures and returns an empty list, so a
 * failure drops only that category. ExtractACTTest is separate: it reads an NCL value from the
 * first supplementary XML node.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    internal static class NoahToSuiteSpeech
    {
        /// <summary>
        /// A point scoring exactly 0 percent at exactly this stimulus level is the only case
        /// GetCompletionStatus reports as NoResponse.
        /// </summary>
        private const int SuiteNoResponseStimulusLevel = 105;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Measures are appended in a fixed order (reception, discrimination, MCL, UCL), and
        /// SpeechMeasures keeps that order. The audiometer and serial number are placeholders
        /// because the session data used here carries neither.
        /// </summary>
        public static Speech ExtractSpeech(HIMSAAudiometricStandard noahSession)
        {
            Speech speech = new Speech()
            {
                OriginatingAudiometer = AudiometerType.Unknown,
                InstrumentSerialNumber = new ShortText(string.Empty)
            };

            speech.Add(ExtractSpeechReceptionTests(noahSession));
            speech.Add(ExtractSpeechDiscriminationTests(noahSession));
            speech.Add(ExtractSpeechMclTests(noahSession));
            speech.Add(ExtractSpeechUclTests(noahSession));

            // Callers get null rather than an empty Speech when no extractor produced a measure,
            // so they must check for null.
            return speech.SpeechMeasures.Any() ? speech : null;
        }

        /// <summary>
        /// Only the first node of Any is searched, and later nodes are ignored. The result is null
        /// when there is no supplementary data, when Any is empty, or when that first node has no
        /// NCL child element.
        /// </summary>
        public static AcousticContrastThresholdTest ExtractACTTest(HIMSAAudiometricStandard noahSession)
        {
            if (noahSession.SupplementaryData == null) return null;

            // Returning on an empty list here keeps the index 0 access below in range.
            if (noahSession.SupplementaryData.Any.ToList().Count <= 0) return null;

            var any = noahSession.SupplementaryData.Any.ToList()[index: 0];

            double ncl = double.NaN;
            bool isNCLpresent = false;

            // The first NCL element wins. Its text is parsed with the invariant culture, and
            // non-numeric text throws out of this method, because nothing here catches it.
            foreach (var e in any as XmlNode)
            {
                // Non-element children, such as text or comment nodes, cast to null and are passed
                // over.
                var element = e as XmlElement;

                // XmlElement.Name is the qualified name and the comparison is exact, so a prefixed
                // or differently cased element does not match.
                if (element != null && Equals(element.Name, "NCL"))
                {
                    isNCLpresent = true;
                    ncl = Convert.ToDouble(element.InnerText, CultureInfo.InvariantCulture);
                    break;
                }
            }

            // The flag decides, not the NaN start value, so an NCL element whose text parses to
            // NaN still yields a test.
            if (!isNCLpresent) return null;

            return new AcousticContrastThresholdTest()
            {
                ACTThreshold = ncl
            };
        }

        /// <summary>
        /// Each audiogram becomes one measure marked SpeechReceptionThreshold, holding all of its
        /// reception points. If any exception escapes the loop, the measures already built are
        /// discarded, so this category comes back either complete or empty.
        /// </summary>
        private static IEnumerable<SpeechMeasure> ExtractSpeechReceptionTests(HIMSAAudiometricStandard noahSession)
        {
            List<SpeechMeasure> retSpeechMeasures = new List<SpeechMeasure>();

            if (noahSession.SpeechReceptionThresholdAudiogram == null) return retSpeechMeasures;

            try
            {
                foreach (HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram speechAudiogram in noahSession.SpeechReceptionThresholdAudiogram)
                {
                    var suiteMeasure = CreateSpeechMeasure(speechAudiogram.AudMeasurementConditions);
                    // CreateSpeechMeasure returns null for an unmapped signal output or after its
                    // own caught failure, and only that audiogram is skipped.
                    if (suiteMeasure == null) continue;
                    suiteMeasure.SpeechMeasurement = SpeechMeasurement.SpeechReceptionThreshold;
                    // A point that fails conversion comes back as a null entry rather than as an
                    // exception, so it does not reach the catch below.
                    suiteMeasure.Add(SpeechScorePoints(speechAudiogram.SpeechReceptionPoints, speechAudiogram.AudMeasurementConditions));
                    retSpeechMeasures.Add(suiteMeasure);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"{MethodBase.GetCurrentMethod()} failed; skipping");
                // Clearing drops the measures from earlier, successful audiograms as well, so a
                // partial list is never returned.
                retSpeechMeasures.Clear();
            }

            return retSpeechMeasures;
        }

        /// <summary>
        /// This follows the same loop and all-or-nothing failure rule as the reception extractor.
        /// The difference is that the measurement kind is chosen for each audiogram from its
        /// threshold type and speech material.
        /// </summary>
        private static IEnumerable<SpeechMeasure> ExtractSpeechDiscriminationTests(HIMSAAudiometricStandard noahSession)
        {
            List<SpeechMeasure> retSpeechMeasures = new List<SpeechMeasure>();

            if (noahSession.SpeechDiscriminationAudiogram == null)
                return retSpeechMeasures;

            try
            {
                foreach (HIMSAAudiometricStandardSpeechDiscriminationAudiogram speechAudiogram in noahSession.SpeechDiscriminationAudiogram)
                {
                    var suiteMeasure = CreateSpeechMeasure(speechAudiogram.AudMeasurementConditions);
                    if (suiteMeasure == null) continue;

                    // Detection is the default. With threshold type SDT it stays
                    // SpeechDetectionThreshold whatever the material. Any other threshold type
                    // gives SentenceRecognitionScore for Sentences and WordRecognitionScore for
                    // Words, and any other material keeps the SpeechDetectionThreshold default.
                    SpeechMeasurement measurement = SpeechMeasurement.SpeechDetectionThreshold;
                    if (!Equals(speechAudiogram.AudMeasurementConditions.SpeechThresholdType, SpeechThreshold_Type.SDT))
                    {
                        if (Equals(suiteMeasure.SpeechMaterialType, SpeechMaterial.Sentences))
                        {
                            measurement = SpeechMeasurement.SentenceRecognitionScore;
                        }
                        else if (Equals(suiteMeasure.SpeechMaterialType, SpeechMaterial.Words))
                        {
                            measurement = SpeechMeasurement.WordRecognitionScore;
                        }
                    }

                    suiteMeasure.SpeechMeasurement = measurement;
                    suiteMeasure.Add(SpeechScorePoints(speechAudiogram.SpeechDiscriminationPoints, speechAudiogram.AudMeasurementConditions));
                    retSpeechMeasures.Add(suiteMeasure);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"{MethodBase.GetCurrentMethod()} failed; skipping");
                retSpeechMeasures.Clear();
            }

            return retSpeechMeasures;
        }

        /// <summary>
        /// Each MCL audiogram holds a single point, so each resulting measure holds one point. The
        /// failure handling matches the other extractors.
        /// </summary>
        private static IEnumerable<SpeechMeasure> ExtractSpeechMclTests(HIMSAAudiometricStandard noahSession)
        {
            List<SpeechMeasure> retSpeechMeasures = new List<SpeechMeasure>();

            if (noahSession.SpeechMostComfortableLevel == null) return retSpeechMeasures;

            try
            {
                foreach (HIMSAAudiometricStandardSpeechMostComfortableLevel mclAudiogram in noahSession.SpeechMostComfortableLevel)
                {
                    var suiteMeasure = CreateSpeechMeasure(mclAudiogram.AudMeasurementConditions);
                    if (suiteMeasure == null) continue;
                    suiteMeasure.SpeechMeasurement = SpeechMeasurement.MostComfortableListening;
                    suiteMeasure.SpeechSubMeasurement = SpeechSubMeasurement.MostComfortableListeningLevel;
                    // This is the single-point Add. The point is null if its conversion failed.
                    suiteMeasure.Add(CreateSpeechPoint(mclAudiogram.SpeechMostComfortablePoint, mclAudiogram.AudMeasurementConditions));
                    retSpeechMeasures.Add(suiteMeasure);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"{MethodBase.GetCurrentMethod()} failed; skipping");
                retSpeechMeasures.Clear();
            }

            return retSpeechMeasures;
        }

        /// <summary>
        /// This mirrors the MCL extractor for uncomfortable levels: one point per audiogram, and
        /// the whole list is cleared on any escaped exception.
        /// </summary>
        private static IEnumerable<SpeechMeasure> ExtractSpeechUclTests(HIMSAAudiometricStandard noahSession)
        {
            List<SpeechMeasure> retSpeechMeasures = new List<SpeechMeasure>();

            if (noahSession.SpeechUncomfortableLevel == null) return retSpeechMeasures;


            try
            {
                foreach (HIMSAAudiometricStandardSpeechUncomfortableLevel uclAudiogram in noahSession.SpeechUncomfortableLevel)
                {
                    var suiteMeasure = CreateSpeechMeasure(uclAudiogram.AudMeasurementConditions);
                    if (suiteMeasure == null) continue;
                    suiteMeasure.SpeechMeasurement = SpeechMeasurement.UncomfortableListening;
                    suiteMeasure.SpeechSubMeasurement = SpeechSubMeasurement.UncomfortableLoudnessLevel;
                    suiteMeasure.Add(CreateSpeechPoint(uclAudiogram.SpeechUncomfortablePoint, uclAudiogram.AudMeasurementConditions));
                    retSpeechMeasures.Add(suiteMeasure);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"{MethodBase.GetCurrentMethod()} failed; skipping");
                retSpeechMeasures.Clear();
            }

            return retSpeechMeasures;

        }

        /// <summary>
        /// Every lookup takes the first matching tuple from an AudiometryDataConverter table. Only
        /// a missing ear or conduction type rejects the test. Assist, signal, masking signal,
        /// material and syllabic type fall back to their default when no tuple matches. A null
        /// conditions object throws inside a lambda, and the catch turns that into a null result.
        /// </summary>
        private static SpeechMeasure CreateSpeechMeasure(AudioMetricMeasurementConditions_Type measurementConditions)
        {
            SpeechMeasure retMeasure;

            try
            {
                Ear ear = AudiometryDataConverter.EarMap.Where(tuple => Equals(tuple.Item1, measurementConditions.StimulusSignalOutput)).Select(tuple => tuple.Item2).FirstOrDefault();

                if (ear == null)
                {
                    Logger.Warn("Unknown SignalOutput_Type, could not determine ear side; skipping test");
                    return null;
                }

                // A binaural output is stored as the right ear with IsBinaural set. The ear lookup
                // runs first, so a binaural output still needs an EarMap entry or the test is
                // skipped.
                var isBinaural = measurementConditions.StimulusSignalOutput.EqualsOneOf(SignalOutput_Type.AirConductorBinaural, SignalOutput_Type.BoneConductorBinaural, SignalOutput_Type.FreeFieldBinaural, SignalOutput_Type.InsertPhoneBinaural);

                if (isBinaural)
                {
                    ear = Ear.Right;
                }

                ConductionType conductionType = AudiometryDataConverter.ConductionTypeMap.Where(tuple => Equals(tuple.Item1, measurementConditions.StimulusSignalOutput)).Select(tuple => tuple.Item2).FirstOrDefault();

                if (conductionType == null)
                {
                    Logger.Warn("Unknown SignalOutput_Type, could not determine conduction type; skipping test");
                    return null;
                }

                Assist hia = AudiometryDataConverter.AssistMap.Where(tuple => Equals(tuple.Item1, measurementConditions.HearingInstrument_1_Condition)).Select(tuple => tuple.Item2).FirstOrDefault();

                Stimulus signal = AudiometryDataConverter.StimulusMap.Where(tuple => Equals(tuple.Item1, measurementConditions.StimulusSignalType)).Select(tuple => tuple.Item2).FirstOrDefault();

                Stimulus maskingSignal = AudiometryDataConverter.StimulusMap.Where(tuple => Equals(tuple.Item1, measurementConditions.MaskingSignalType)).Select(tuple => tuple.Item2).FirstOrDefault();

                // Speech material and syllabic type are both keyed on StimulusAuxiliary, so one
                // auxiliary value drives both.
                SpeechMaterial speechMaterialType = AudiometryDataConverter.SpeechMaterialMapper.Where(tuple => Equals(tuple.Item1, measurementConditions.StimulusAuxiliary)).Select(tuple => tuple.Item2).FirstOrDefault();

                Syllabic syllabic = AudiometryDataConverter.SyllabicMapper.Where(tuple => Equals(tuple.Item1, measurementConditions.StimulusAuxiliary)).Select(tuple => tuple.Item2).FirstOrDefault();

                retMeasure = new SpeechMeasure()
                {
                    Ear = ear,
                    ConductionType = conductionType,
                    Assist = hia,
                    Signal = signal,
                    MaskingSignal = maskingSignal,
                    IsBinaural = isBinaural,
                    SpeechMaterialType = speechMaterialType,
                };

                // The syllabic type is recorded only for word material, and an unmatched syllabic
                // lookup leaves the property untouched.
                if (Equals(retMeasure.SpeechMaterialType, SpeechMaterial.Words) && syllabic != null)
                {
                    retMeasure.SyllabicMaterialType = syllabic;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"{MethodBase.GetCurrentMethod()} failed; skipping");
                retMeasure = null;
            }

            return retMeasure;
        }

        /// <summary>
        /// ToList converts every point immediately, so a conversion runs once. A null point
        /// sequence throws ArgumentNullException here, and the calling extractor then clears its
        /// category.
        /// </summary>
        private static IEnumerable<SpeechPoint> SpeechScorePoints(IEnumerable<SpeechScorePoint_Type> speechPoints, AudioMetricMeasurementConditions_Type measurementConditions)
        {
            return speechPoints.Select(speechPoint => CreateSpeechPoint(speechPoint, measurementConditions)).ToList();
        }

        /// <summary>
        /// Fills level, score, correct-word count, masking, status and word list name. Any
        /// exception makes the whole point null instead of leaving it partly filled.
        /// </summary>
        private static SpeechPoint CreateSpeechPoint(SpeechScorePoint_Type noahSpeechPoint, AudioMetricMeasurementConditions_Type measurementConditions)
        {
            SpeechPoint speechPoint = new SpeechPoint();

            try
            {
                // A word count outside the Int16 range throws OverflowException, and the point
                // becomes null.
                Int16 numberOfWordsInList = Convert.ToInt16(noahSpeechPoint.NumberOfWords);

                speechPoint.IntensityLevel = new Decibel(Convert.ToDouble(noahSpeechPoint.StimulusLevel));
                speechPoint.Score = new Percent((double)noahSpeechPoint.ScorePercent);
                // The score is a percentage of the words in the list. The product goes through
                // Convert.ToInt16, which rounds half to even. For example 25 words at 50 percent
                // gives 12.5, stored as 12.
                speechPoint.TotalWordsRepeatedCorrectly = (int)Convert.ToInt16(numberOfWordsInList * Convert.ToDouble(noahSpeechPoint.ScorePercent) / 100);
                // Masking is read only when its Specified flag is set. Otherwise it stays null,
                // whatever MaskingLevel holds.
                speechPoint.IntensityMaskingLevel = noahSpeechPoint.MaskingLevelSpecified ? new Decibel((double)noahSpeechPoint.MaskingLevel) : null;
                speechPoint.Status = GetCompletionStatus(noahSpeechPoint, measurementConditions);
                speechPoint.WordlistName = new ShortText(measurementConditions.WordListName);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"{MethodBase.GetCurrentMethod()} failed; skipping");
                speechPoint = null;
            }

            return speechPoint;
        }

        /// <summary>
        /// The word count is converted again here, and an overflow propagates to
        /// CreateSpeechPoint's catch. Only a score of exactly 0 at stimulus level 105 counts as no
        /// response. For example, 0 percent at 105 gives NoResponse, while 0 percent at 100, or 4
        /// percent at 105, gives Successful.
        /// </summary>
        private static CompletionStatus GetCompletionStatus(SpeechScorePoint_Type noahSpeechPoint, AudioMetricMeasurementConditions_Type measurementConditions)
        {
            Int16 numberOfWordsInList = Convert.ToInt16(noahSpeechPoint.NumberOfWords);

            //check if patient didnt respond.
            bool isNoRespose = noahSpeechPoint.ScorePercent == 0 && noahSpeechPoint.StimulusLevel == SuiteNoResponseStimulusLevel;
            bool isSrtTest = measurementConditions.SpeechThresholdType == SpeechThreshold_Type.SRT;
            bool otherNoResponse = numberOfWordsInList == 0 && noahSpeechPoint.ScorePercent == 0 && !isSrtTest;


            // The result depends only on isNoRespose, so every other point is Successful.
            if (isNoRespose)
            {
                return CompletionStatus.NoResponse;
            }
            else
            {
                return CompletionStatus.Successful;
            }
        }
    }
}
