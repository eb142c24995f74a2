/*
 * Reads the automated-audiometry results of a version 2.0 audiometry XML document into one
 * AudiometryClassification, and looks up the stored pure tone average for an ear.
 * FindAudiometryClassification finds the AMTASResults element under the given root element. It
 * then builds each section only when that section's element is present: QC summary, QC indicators,
 * QC prediction, pure tone averages, audiogram classifications and screening. Sections with no
 * element are left as the new object holds them. Elements are located and their text converted
 * through shared helpers of this partial class. The two GetAmtasPta overloads read from a
 * classification that has already been built this way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ConductionType = ValbeLia.GaldaLin.Domain.Model.ConductionType;
using TestType = ValbeLia.GaldaLin.Domain.Model.TestType;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    /// <summary>
    /// Helper to deserialize older version (2.0) of audiometry files
    /// </summary>
    public static partial class AudData2Converter
    {
        /// <summary>
        /// Obtains the AudiometryClassification from the given element
        /// </summary>
        /// <param name="automatedAudiometryElement">The root element that is the root of all the AudiometryClassification elements</param>
        /// <returns>A populated AudiometryClassification or null if not found</returns>
        private static AudiometryClassification FindAudiometryClassification(XElement automatedAudiometryElement)
        {
            // Returns null when the root is null or has no AMTASResults child. A caller can
            // therefore tell a document with no automated results apart from one whose result
            // sections are merely empty.
            var amtasResultsElem = automatedAudiometryElement != null ? FindAutomatedAudiometryElement(automatedAudiometryElement, "AMTASResults") : null;
            if (amtasResultsElem is null) return null;

            var audiometryClassification = new AudiometryClassification();

            // Comments is searched under the root element passed in, not under AMTASResults as
            // every other section is.
            var commentsElement = FindAutomatedAudiometryElement(automatedAudiometryElement, "Comments");
            if (commentsElement != null) { audiometryClassification.AmtasComments = commentsElement.Value; }

            // QC Summary
            var qcSummaryElement = FindAutomatedAudiometryElement(amtasResultsElem,"QualityControlSummary");
            // Each summary field is looked up on its own, and the result is passed to
            // GetDoubleElementValue even when it is null. That helper therefore decides what value
            // a missing child such as TZTime gets.
            if (qcSummaryElement != null)
            {
                var qcSummary = new AmtasQcSummary();
                var totalCatchTrialsElement = FindAutomatedAudiometryElement(qcSummaryElement,"TotalCatchTrials");
                qcSummary.TotalCatchTrials = GetDoubleElementValue(totalCatchTrialsElement);
                var thresholdsElement = FindAutomatedAudiometryElement(qcSummaryElement,"Thresholds");
                qcSummary.Thresholds = GetDoubleElementValue(thresholdsElement);
                var qcFailsElement = FindAutomatedAudiometryElement(qcSummaryElement,"QCFails");
                qcSummary.QcFails = GetDoubleElementValue(qcFailsElement);
                var trialsElement = FindAutomatedAudiometryElement(qcSummaryElement,"Trials");
                qcSummary.Trials = GetDoubleElementValue(trialsElement);
                var tzTimeElement = FindAutomatedAudiometryElement(qcSummaryElement,"TZTime");
                qcSummary.TzTime = GetDoubleElementValue(tzTimeElement);
                var testRetestElement = FindAutomatedAudiometryElement(qcSummaryElement,"TestRetest");
                qcSummary.TestRetest = GetDoubleElementValue(testRetestElement);
                var maskerAlertsElement = FindAutomatedAudiometryElement(qcSummaryElement,"MaskerAlerts");
                qcSummary.MaskerAlerts = GetDoubleElementValue(maskerAlertsElement);

                audiometryClassification.AmtasQcSummary = qcSummary;
            }

            // QC Indicators
            var qcIndicatorsElement = FindAutomatedAudiometryElement(amtasResultsElem,"QualityControlIndicators");
            if (qcIndicatorsElement != null)
            {
                var qcIndicators = new AmtasQcIndicators();
                var falseAlarmRatesElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"FalseAlarmRates");
                if (falseAlarmRatesElement != null)
                {
                    var falseAlarmRates = GetAutomatedAudiometryElements(falseAlarmRatesElement,"FalseAlarmRate");
                    // Select is deferred LINQ, so each FalseAlarmRate element's text is converted
                    // by ElementValueToDouble only as the assigned sequence is enumerated. The
                    // same holds for every other list built with Select in this method.
                    qcIndicators.FalseAlarmRates = falseAlarmRates.Select(rate => new QcFalseAlarmRate
                    {
                        Value = ElementValueToDouble(rate.Value)
                    });
                }
                var airBoneGapElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"AirBoneGap");
                if (airBoneGapElement != null)
                {
                    var airBoneGaps = GetAutomatedAudiometryElements(airBoneGapElement,"AirBoneGapValue");
                    qcIndicators.AirBoneGaps = airBoneGaps.Select(abGap => new QcAirBoneGap
                    {
                        Value = ElementValueToDouble(abGap.Value)
                    });
                }
                var boneAirGapElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"BoneAirGap");
                if (boneAirGapElement != null)
                {
                    var boneAirGaps = GetAutomatedAudiometryElements(boneAirGapElement,"BoneAirGapValue");
                    qcIndicators.BoneAirGaps = boneAirGaps.Select(abGap => new QcBoneAirGap
                    {
                        Value = ElementValueToDouble(abGap.Value)
                    });
                }
                var qcFailRatesElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"QCFailRates");
                if (qcFailRatesElement != null)
                {
                    var qcFailRates = GetAutomatedAudiometryElements(qcFailRatesElement,"FailRate");
                    qcIndicators.QcFailRates = qcFailRates.Select(failRate => new QcFailRate
                    {
                        Value = ElementValueToDouble(failRate.Value)
                    });
                }
                var avgACTRDiffsElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"AverageACTestRetestDiffs");
                if (avgACTRDiffsElement != null)
                {
                    var avgACTRDiffs = GetAutomatedAudiometryElements(avgACTRDiffsElement,"RetestDiff");
                    qcIndicators.AverageAcTestRetestDiffs = avgACTRDiffs.Select(retestDiff => new QcRetestDiff
                    {
                        Value = ElementValueToDouble(retestDiff.Value)
                    });
                }
                var timesPerTrialElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"TimesPerTrial");
                if (timesPerTrialElement != null)
                {
                    var timesPerTrial = GetAutomatedAudiometryElements(timesPerTrialElement,"TimePerTrial");
                    qcIndicators.TimesPerTrial = timesPerTrial.Select(timePerTrial => new QcTimePerTrial
                    {
                        Value = ElementValueToDouble(timePerTrial.Value)
                    });
                }
                // The container and its children share the name MaskerAlertRate, so the values are
                // MaskerAlertRate elements nested inside a MaskerAlertRate element.
                var maskerAlertRateElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"MaskerAlertRate");
                if (maskerAlertRateElement != null)
                {
                    var maskerAlertRates = GetAutomatedAudiometryElements(maskerAlertRateElement,"MaskerAlertRate");
                    qcIndicators.MaskerAlertRates = maskerAlertRates.Select(maskerAlertRate => new QcMaskerAlertRate
                    {
                        Value = ElementValueToDouble(maskerAlertRate.Value)
                    });
                }
                // Response is a nested block holding three single values rather than a list, so it
                // gets its own object instead of a Select.
                var qcResponseElement = FindAutomatedAudiometryElement(qcIndicatorsElement,"Response");
                if (qcResponseElement != null)
                {
                    var qcResponse = new AmtasQcResponse();
                    var responseTimePerTrialElement = FindAutomatedAudiometryElement(qcResponseElement,"ResponseTimePerTrial");
                    qcResponse.ResponseTimePerTrial = GetDoubleElementValue(responseTimePerTrialElement);
                    var globalResponseTimeElement = FindAutomatedAudiometryElement(qcResponseElement,"GlobalResponseTime");
                    qcResponse.GlobalResponseTime = GetDoubleElementValue(globalResponseTimeElement);
                    var globalResponseTrialsElement = FindAutomatedAudiometryElement(qcResponseElement,"GlobalResponseTrials");
                    qcResponse.GlobalResponseTrials = GetDoubleElementValue(globalResponseTrialsElement);
                    qcIndicators.Response = qcResponse;
                }

                audiometryClassification.AmtasQcIndicators = qcIndicators;
            }

            // QC Prediction
            var qcPredictionElement = FindAutomatedAudiometryElement(amtasResultsElem,"QualityControlPrediction");
            if (qcPredictionElement != null)
            {
                var qcPrediction = new AmtasQcPrediction();
                var interceptElement = FindAutomatedAudiometryElement(qcPredictionElement,"Intercept");
                qcPrediction.Intercept = GetDoubleElementValue(interceptElement);
                var predictionValuesElement = FindAutomatedAudiometryElement(qcPredictionElement,"PredictionValues");
                if (predictionValuesElement != null)
                {
                    var predictionValues = GetAutomatedAudiometryElements(predictionValuesElement,"Value");
                    qcPrediction.PredictionValues = predictionValues.Select(value => new QcPredictionValue
                    {
                        Value = ElementValueToDouble(value.Value)
                    });
                }
                var predictionStatusElement = FindAutomatedAudiometryElement(qcPredictionElement,"PredictionStatus");
                // A status read from PredictionStatus takes precedence.
                // HFPredictionStatusFromCustomData, which reads from the root element rather than
                // the prediction block, is used only when ToPredictionStatus yields null.
                // ToPredictionStatus receives the element even when it is missing.
                qcPrediction.PredictionStatus = ToPredictionStatus(predictionStatusElement) ??
                                               HFPredictionStatusFromCustomData(automatedAudiometryElement);

                audiometryClassification.AmtasQcPrediction = qcPrediction;
            }

            // Pure Tone Averages
            var ptaElements = GetAutomatedAudiometryElements(amtasResultsElem, "PureToneAverages").ToList();
            if (ptaElements.Any())
            {
                var amtasPtas = new List<AmtasPTA>();
                foreach (var ptaElement in ptaElements)
                {
                    var amtasPta = new AmtasPTA();
                    var earSideElement = FindAutomatedAudiometryElement(ptaElement,"EarSide");
                    // A block without EarSide gets Ear.DefaultValue. If two blocks both lack it,
                    // they share the same ear, and GetAmtasPta returns whichever comes first in
                    // document order.
                    amtasPta.EarSide = earSideElement != null ? ToEar(earSideElement) : Ear.DefaultValue;
                    var ptaValues = GetAutomatedAudiometryElements(ptaElement,"PureToneAverage");
                    amtasPta.PureToneAverages = ptaValues.Select(val => new PtaValue
                    {
                        Value = ElementValueToDouble(val.Value)
                    });
                    amtasPtas.Add(amtasPta);
                }
                audiometryClassification.AmtasPTAs = amtasPtas;
            }

            // Audiogram Classification
            var classificationAudiogramElements = GetAutomatedAudiometryElements(amtasResultsElem, "AMCLASSAudiogramClassification").ToList();
            if (classificationAudiogramElements.Any())
            {
                var amclassClassifications = new List<AmclassAudiogramClassification>();
                foreach (var classificationElement in classificationAudiogramElements)
                {
                    var amclassClassificationAudiogram = new AmclassAudiogramClassification();
                    var earSideElement = FindAutomatedAudiometryElement(classificationElement,"EarSide");
                    amclassClassificationAudiogram.EarSide = earSideElement != null ? ToEar(earSideElement) : Ear.DefaultValue;
                    var classificationElem = FindAutomatedAudiometryElement(classificationElement, "Classification");
                    // Classification and BilateralSymmetry are both parsed from the text of the
                    // same Classification element. If that element is present but its text matches
                    // no moniker, the lookup returns null rather than DefaultValue.
                    amclassClassificationAudiogram.Classification = classificationElem != null ? ToClassification(classificationElem) : AmtasHearingClassification.DefaultValue;
                    amclassClassificationAudiogram.BilateralSymmetry = classificationElem != null ? ToBilateralSymmetry(classificationElem) : AmtasBilateralSymmetry.DefaultValue;
                    var severityElements = FindAutomatedAudiometryElement(classificationElement,"Severity");
                    amclassClassificationAudiogram.Severity = severityElements != null ? ToSeverity(severityElements) : AmtasSeverity.DefaultValue;
                    var siteOfLesionElements = FindAutomatedAudiometryElement(classificationElement,"SiteOfLesion");
                    amclassClassificationAudiogram.SiteOfLesion = siteOfLesionElements != null ? ToSiteOfLesion(siteOfLesionElements) : AmtasSiteOfLesion.DefaultValue;

                    amclassClassifications.Add(amclassClassificationAudiogram);
                }
                audiometryClassification.AmclassAudiogramClassifications = amclassClassifications;
            }

            // AMTAS Screening
            var amtasScreeningElement = FindAutomatedAudiometryElement(amtasResultsElem, "AmtasScreening");
            if (amtasScreeningElement != null)
            {
                // Top Node
                var amtasScreening = new AmtasScreening();
                var screeningDateElement = FindAutomatedAudiometryElement(amtasScreeningElement,"ScreeningDateTime");
                // A missing ScreeningDateTime is stored as UndefinedDateTime, not as null.
                amtasScreening.ScreeningDateTime = screeningDateElement != null ? ToScreeningDateTime(screeningDateElement) : UndefinedDateTime;
                var versionElement = FindAutomatedAudiometryElement(amtasScreeningElement,"Version");
                amtasScreening.Version = versionElement != null ? versionElement.Value : string.Empty;
                var screeningLevelElement = FindAutomatedAudiometryElement(amtasScreeningElement,"ScreeningLevel");
                // Level and pass criterion are converted from the raw element text with each
                // type's Convert. When the element is absent, the Value of that type's
                // DefaultValue is used instead.
                amtasScreening.ScreeningLevel = screeningLevelElement != null ? ScreeningLevel.Convert(screeningLevelElement.Value) : ScreeningLevel.DefaultValue.Value;
                var passCriterionElement = FindAutomatedAudiometryElement(amtasScreeningElement,"PassCriterion");
                amtasScreening.PassCriterion = passCriterionElement != null ? ScreeningPassCriteria.Convert(passCriterionElement.Value) : ScreeningPassCriteria.DefaultValue.Value;
                var predictedAccuracyElement = FindAutomatedAudiometryElement(amtasScreeningElement,"PredictedAccuracy");
                // With no PredictedAccuracy element, the result is PredictedAccuracy.Unknown.
                amtasScreening.PredictedAccuracy = predictedAccuracyElement != null ? ToPredictedAccuracy(predictedAccuracyElement) : PredictedAccuracy.Unknown;

                // Screening Results
                const string screeningResultElementName = "ScreeningResult";
                
                // The element name is held in a constant used only for this lookup. The results
                // are materialised once so they can be tested with Any and then iterated.
                var screeningResultElements = GetAutomatedAudiometryElements(amtasScreeningElement,screeningResultElementName).ToList();
                if (screeningResultElements.Any())
                {
                    var amtasScreeningResults = new List<AmtasScreeningResult>();

                    // Screening Result
                    foreach (var screeningResultElement in screeningResultElements)
                    {
                        var amtasScreeningResult = new AmtasScreeningResult();
                        var earSideElement = FindAutomatedAudiometryElement(screeningResultElement,"EarSide");
                        amtasScreeningResult.EarSide = earSideElement != null ? ToEar(earSideElement) : Ear.DefaultValue;
                        var totalElement = FindAutomatedAudiometryElement(screeningResultElement,"Total");
                        amtasScreeningResult.Total = totalElement != null ? ScreeningResultTotal.Convert(totalElement.Value) : ScreeningResultTotal.DefaultValue.Value;
                        var percentElement = FindAutomatedAudiometryElement(screeningResultElement,"Percent");
                        amtasScreeningResult.Percent = percentElement != null ? ScreeningResultPercent.Convert(percentElement.Value) : ScreeningResultPercent.DefaultValue.Value;
                        var scoreElement = FindAutomatedAudiometryElement(screeningResultElement,"Score");
                        // Score and ScreeningReport are stored as the Moniker of the parsed value,
                        // not as the typed value itself. A default is stored the same way, as the
                        // Moniker of DefaultValue.
                        amtasScreeningResult.Score = scoreElement != null ? ToScore(scoreElement).Moniker : ScreeningResultScore.DefaultValue.Moniker;
                        var screeningReportElement = FindAutomatedAudiometryElement(screeningResultElement,"ScreeningReport");
                        amtasScreeningResult.ScreeningReport = screeningReportElement != null ? ToScreeningReport(screeningReportElement).Moniker : ScreeningResultScreeningReport.DefaultValue.Moniker;

                        // Screening.. wordlist data
                        var screeningDataElements = GetAutomatedAudiometryElements(screeningResultElement,"ScreeningData").ToList();
                        // ScreeningDataList is assigned only when at least one ScreeningData child
                        // exists. A result with none keeps whatever the new AmtasScreeningResult
                        // holds.
                        if (screeningDataElements.Any())
                        {
                            // Screening Wordlist Data
                            var screeningWordlistDataList = new List<AmtasScreeningData>();
                            foreach (var screeningData in screeningDataElements)
                            {
                                var amtasScreeningData = new AmtasScreeningData();
                                var freqElement = FindAutomatedAudiometryElement(screeningData, "Frequency");
                                // Frequency is converted from text with
                                // ScreeningDataFrequency.Convert. Response, like Score, is kept as
                                // a Moniker string.
                                amtasScreeningData.Frequency = freqElement != null ? ScreeningDataFrequency.Convert(freqElement.Value) : ScreeningDataFrequency.DefaultValue.Value;
                                var response = FindAutomatedAudiometryElement(screeningData, "Response");
                                amtasScreeningData.Response = response != null ? ToResponse(response).Moniker : ScreeningDataResponse.DefaultValue.Moniker;
                                screeningWordlistDataList.Add(amtasScreeningData);
                            }
                            amtasScreeningResult.ScreeningDataList = screeningWordlistDataList;
                        }

                        amtasScreeningResults.Add(amtasScreeningResult);
                    } // foreach
                    amtasScreening.ScreeningResults = amtasScreeningResults;
                }

                audiometryClassification.AmtasScreening = amtasScreening;
            }

            // Sections whose elements were absent keep the values they had in the freshly
            // constructed AudiometryClassification.
            return audiometryClassification;
        }

        /// <summary>
        /// Gets the Amtas PTA value associated with the audiometry for the specified ear
        /// </summary>
        /// <param name="audClassification">The audiometry classification</param>
        /// <param name="soundAud"><see cref="SoundAudiometry"/></param>
        /// <returns>A double value that represents the PTA or null</returns>
        public static double? GetAmtasPta(AudiometryClassification audClassification, SoundAudiometry soundAud)
        {
            double? ptaValue = null;
            // A PTA is looked up only for air-conduction audiometry. Bone-conduction audiometry,
            // or a null classification, returns null.
            if(!(audClassification is null) && soundAud.TransmissionMedium.Equals(ValbeLia.GaldaLin.Domain.Model.ConductionType.Air))
            {
                // The first PTA block whose EarSide equals the audiometry's ear is used, and only
                // its first value. Example: blocks Right [20, 25] and Left [30, 35] with a Left
                // ear give 30. If there is no block for that ear, or the block has no values, the
                // result is null.
                var pta = audClassification.AmtasPTAs.FirstOrDefault(x => x.EarSide.Equals(soundAud.Ear))?.PureToneAverages.FirstOrDefault();
                if (!(pta is null)) ptaValue = pta.Value;
            }
            return ptaValue;
        }

        /// <summary>
        /// Gets the Amtas PTA value associated with the audiometry for the specified ear
        /// </summary>
        /// <param name="audClassification">The audiometry classification</param>
        /// <param name="ear"><see cref="Ear"/></param>
        /// <returns>A double value that represents the PTA or null</returns>
        public static double? GetAmtasPta(AudiometryClassification audClassification, Ear ear)
        {
            double? ptaValue = null;
            // Unlike the SoundAudiometry overload, this one does not check the conduction type. It
            // returns the first PTA value for the ear whatever the test, and null when the
            // classification is null or no value matches.
            var pta = audClassification?.AmtasPTAs.FirstOrDefault(x => x.EarSide.Equals(ear))?.PureToneAverages.FirstOrDefault();
            if (!(pta is null)) ptaValue = pta.Value;
            return ptaValue;
        }

        /// <summary>
        /// Maps a speech result point to a SpeechPoint, and returns null for null input. Levels and
        /// status go through the ToDecibel and ToCompletionStatus helpers, while the score and
        /// word-list name are wrapped in Percent and ShortText.
        /// </summary>
        private static SpeechPoint ToSpeechPoint(SpeechResultPoint speechResult)
        {
            if (speechResult == null) return null;
            return new SpeechPoint
                       {
                           Score = new Percent(speechResult.ScorePercent),
                           IntensityLevel = ToDecibel(speechResult.StimulusLevel),
                           IntensityMaskingLevel = ToDecibel(speechResult.MaskingLevel),
                           Status = ToCompletionStatus(speechResult.SpeechPointStatus),
                           TotalWordsRepeatedCorrectly = Convert.ToInt32(speechResult.NumberOfWords),
                           WordlistName = new ShortText(speechResult.WordListName)
                       };
        }

        /// <summary>
        /// Returns the first entry of AmtasHearingClassification.Values whose Moniker equals the
        /// element's whole text, following the order of Values. It returns null when the element is
        /// null or nothing matches.
        /// </summary>
        private static AmtasHearingClassification ToClassification(XElement element)
        {
            if (element == null) return null;
            return AmtasHearingClassification.Values.Where(
                classification => classification.Moniker.Equals(element.Value)).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same moniker lookup against the AmtasBilateralSymmetry values. Because the
        /// caller passes the same Classification element here as to ToClassification, both fields
        /// are filled only when that text is a moniker in both sets.
        /// </summary>
        private static AmtasBilateralSymmetry ToBilateralSymmetry(XElement element)
        {
            if (element == null) return null;
            return AmtasBilateralSymmetry.Values.Where(
                symmetry => symmetry.Moniker.Equals(element.Value)).FirstOrDefault();
        }
    }
}
