/*
 * Converts an automated-audiometry XML element into a list of audiometry entities: tone
 * audiograms, one combined speech entity, the classification and noise monitoring. A first pass
 * over the child elements records each ear's stimulus output type from its ToneThresholdAudiogram
 * conditions. Those output types decide whether an undefined site of lesion in the classification
 * becomes None. A second pass then builds sound audiograms and speech measures from each child
 * that has measurement conditions. The classification supplies pure-tone averages where it can,
 * and every returned entity is marked as coming from this source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    public static partial class AudData2Converter
    {
        /// <summary>
        /// Returns an empty list, not null, when the element is missing. Result order is sound
        /// audiograms in document order, then at most one Speech entity, then the classification,
        /// then noise monitoring.
        /// </summary>
        public static IEnumerable<ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry> ExtractAutomatedAudiometry(XElement automatedAudiometryElement)
        {
            var audiometryStack = new List<ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry>();

            if (automatedAudiometryElement == null)
            {
                return audiometryStack;
            }

            // Per-ear output type text and presence flags, filled only from ToneThresholdAudiogram
            // children. If two such children name the same ear, the later one overwrites the
            // earlier.
            var leftEarSignalOutputType = string.Empty;
            var rightEarSignalOutputType = string.Empty;
            var isLeftEarBoneConductorPresent = false;
            var isRightEarBoneConductorPresent = false;

            foreach (var audAutomatedElement in automatedAudiometryElement.Elements())
            {
                if (Equals(audAutomatedElement.Name.LocalName, "ToneThresholdAudiogram"))
                {
                    var conditionElement = FindAutomatedAudiometryElement(audAutomatedElement, "AudMeasurementConditions");
                    if (conditionElement != null)
                    {
                        var earSideElement = FindAutomatedAudiometryElement(conditionElement, "EarSide");
                        var stimulusSignalOutputElement = FindAutomatedAudiometryElement(conditionElement, "StimulusSignalOutput");
                        // Without a StimulusSignalOutput element neither ear is recorded, even
                        // when EarSide is present. An EarSide matching neither ear moniker is
                        // ignored.
                        if (stimulusSignalOutputElement != null)
                        {
                            if (Equals(earSideElement?.Value, Ear.Left.Moniker))
                            {
                                leftEarSignalOutputType = stimulusSignalOutputElement.Value;
                                isLeftEarBoneConductorPresent = true;
                            }

                            if (Equals(earSideElement?.Value, Ear.Right.Moniker))
                            {
                                rightEarSignalOutputType = stimulusSignalOutputElement.Value;
                                isRightEarBoneConductorPresent = true;
                            }
                        }
                    }
                }
            }

            // An ear stays Unknown unless it was recorded with non-empty text. The empty check
            // covers a StimulusSignalOutput element whose value is an empty string.
            var amtasLeftSignalOutputType = SignalOutputType.Unknown;
            var amtasRightSignalOutputType = SignalOutputType.Unknown;
            if (!string.IsNullOrEmpty(leftEarSignalOutputType) && isLeftEarBoneConductorPresent)
            {
                amtasLeftSignalOutputType = ToSignalOutputType(leftEarSignalOutputType);
            }

            if (!string.IsNullOrEmpty(rightEarSignalOutputType) && isRightEarBoneConductorPresent)
            {
                amtasRightSignalOutputType = ToSignalOutputType(rightEarSignalOutputType);
            }

            // The classification is looked up once and used three ways: to normalise site of
            // lesion here, to supply PTA values below, and to be returned as an entity itself.
            var amClass = FindAudiometryClassification(automatedAudiometryElement);
            var amtasLeftSeverity = AmtasSeverity.Undetermined;
            var amtasRightSeverity = AmtasSeverity.Undetermined;
            // A null classification or a null or empty classification list leaves both severities
            // Undetermined and skips the loop.
            var amClassAudiogramClassification = amClass?.AmclassAudiogramClassifications?.ToList();
            if (amClassAudiogramClassification?.Count > 0)
            {
                foreach (var ampended in amClassAudiogramClassification)
                {
                    // Entries for both ears are skipped. For a repeated ear the last entry's
                    // severity wins.
                    if (!Equals(ampended.EarSide, Ear.Both))
                    {
                        if (Equals(ampended.EarSide, Ear.Left))
                        {
                            amtasLeftSeverity = ampended.Severity;

                            // Changes the classification object in place, and that same object is
                            // returned later. For example, a left entry with Normal severity,
                            // Undefined site and a left output of BoneConductor gets site None.
                            // With a left output of Unknown it stays Undefined.
                            if (Equals(ampended.SiteOfLesion, AmtasSiteOfLesion.Undefined) &&
                                (Equals(amtasLeftSignalOutputType, SignalOutputType.BoneConductor) ||
                                 Equals(amtasLeftSignalOutputType, SignalOutputType.BoneMastoidConductor) ||
                                 Equals(amtasLeftSignalOutputType, SignalOutputType.AirConductor)) &&
                                Equals(amtasLeftSeverity, AmtasSeverity.Normal))
                            {
                                ampended.SiteOfLesion = AmtasSiteOfLesion.None;
                            }
                        }
                        else if (Equals(ampended.EarSide, Ear.Right))
                        {
                            amtasRightSeverity = ampended.Severity;

                            if (Equals(ampended.SiteOfLesion, AmtasSiteOfLesion.Undefined) &&
                                (Equals(amtasRightSignalOutputType, SignalOutputType.BoneConductor) ||
                                 Equals(amtasRightSignalOutputType, SignalOutputType.BoneMastoidConductor) ||
                                 Equals(amtasRightSignalOutputType, SignalOutputType.AirConductor)) &&
                                Equals(amtasRightSeverity, AmtasSeverity.Normal))
                            {
                                ampended.SiteOfLesion = AmtasSiteOfLesion.None;
                            }
                        }
                    }
                }
            }

            var amtasNoiseMonitoring = FindAmtasNoiseMonitoring(automatedAudiometryElement);
            // The test type is derived once from the tone points of all children together. Every
            // sound audiogram and tone detail built below then shares it.
            var testType = ExtractPureToneTestType(FindAllAudTonePoints(automatedAudiometryElement.Elements()));
            var amtasSpeechMeasures = new List<ValbeLia.GaldaLin.Domain.ModelEntities.SpeechMeasure>();
            // Second pass: a child whose AudMeasurementConditions cannot be converted is skipped
            // entirely. A child whose name is not one of the five handled names is skipped as
            // well.
            foreach (var audAutomatedElement in automatedAudiometryElement.Elements())
            {
                var audMeasurementConditions = ToAudMeasurementConditions(FindAutomatedAudiometryElement(audAutomatedElement, "AudMeasurementConditions"));
                if (audMeasurementConditions != null)
                {
                    var earSide = audMeasurementConditions.EarSide;
                    var name = audAutomatedElement.Name;
                    if (name.LocalName.EqualsOneOf("ToneThresholdAudiogram", "MostComfortableLevel", "UncomfortableLevel"))
                    {
                        // Each lookup picks the first map entry whose key equals the condition
                        // value. When nothing matches, FirstOrDefault yields the default of the
                        // mapped type. Masked and unmasked points are not allowed to cohabit in
                        // one audiogram.
                        var amtasSoundAudiogram = new ValbeLia.GaldaLin.Domain.ModelEntities.SoundAudiometry(testType)
                        {
                            Ear = earSide,
                            Purpose = ExtractMeasurementType(name, earSide),
                            SignalType = SignalTypeMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.StimulusSignalType)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            MaskingSignalType = SignalTypeMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.MaskingSignalType)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            TransmissionMedium = SignalOutputTypeMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.StimulusOutputType)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            Assist = HearingConditionMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.HearingCondition)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            AllowMaskedUnmaskedCohabit = false,
                        };

                        // Bone conduction is calibrated for mastoid placement and forehead
                        // conduction for forehead placement. Other media leave the calibration
                        // unset.
                        if (Equals(amtasSoundAudiogram.TransmissionMedium, GaldaLin.Domain.Model.ConductionType.Bone))
                        {
                            amtasSoundAudiogram.BoneVibratorCalibration = BoneVibrator.Mastoid;
                        }
                        else if (Equals(amtasSoundAudiogram.TransmissionMedium, GaldaLin.Domain.Model.ConductionType.Forehead))
                        {
                            amtasSoundAudiogram.BoneVibratorCalibration = BoneVibrator.Forehead;
                        }

                        // Tone points are converted using this audiogram's ear, medium and the
                        // shared test type. Points whose conversion returns null are dropped
                        // rather than added.
                        var amTonePoints = ToAudTonePoints(FindAutomatedAudiometryElement(audAutomatedElement, "AudTonePoints")).ToList();
                        foreach (var amTonePoint in amTonePoints)
                        {
                            var amtasSoundAudiometryDetail = ToSoundAudiometryDetail(amTonePoint, earSide, amtasSoundAudiogram.TransmissionMedium, testType);
                            if (amtasSoundAudiometryDetail != null)
                            {
                                amtasSoundAudiogram.Add(amtasSoundAudiometryDetail);
                            }
                        }

                        // Audiograms with a hearing-aid or cochlear-implant assist get neither PTA
                        // nor SII values.
                        if (!Equals(amtasSoundAudiogram.Assist, Assist.HearingAid) && !Equals(amtasSoundAudiogram.Assist, Assist.CochlearImplant))
                        {
                            // The classification's PTA for this audiogram is preferred. The PTA
                            // value from the measurement conditions is the fallback only when that
                            // lookup returns null or there is no classification.
                            double? amtasPta = null;
                            if (amClass != null)
                            {
                                amtasPta = GetAmtasPta(amClass, amtasSoundAudiogram);
                            }

                            if (amtasPta == null)
                            {
                                amtasPta = audMeasurementConditions.PtaValue;
                            }

                            // The static Equals boxes the double, and double.Equals treats NaN as
                            // equal to NaN, so this comparison catches NaN where == would not. NaN
                            // or the undefined marker both leave the PTA null.
                            if (Equals(amtasPta.Value, double.NaN) || Equals(amtasPta.Value, UndefinedValue))
                            {
                                amtasSoundAudiogram.PureToneAverage = null;
                            }
                            else
                            {
                                amtasSoundAudiogram.PureToneAverage = ToDecibel(amtasPta.Value);
                            }

                            // SII is reset to null first, so the undefined marker yields null and
                            // any other value is copied unchanged.
                            var amtasSii = audMeasurementConditions.SiiValue;
                            amtasSoundAudiogram.SII = null;
                            if (!Equals(amtasSii, UndefinedValue))
                            {
                                amtasSoundAudiogram.SII = amtasSii;
                            }
                        }

                        audiometryStack.Add(amtasSoundAudiogram);
                    }
                    else if (name.LocalName.EqualsOneOf("SpeechDiscriminationAudiogram", "SpeechReceptionThresholdAudiogram"))
                    {
                        // A measure is binaural only when its ear side is Both. The
                        // sub-measurement is always HearingLevel, and the lookups behave like
                        // those of the sound audiogram.
                        var amtasSpeechMeasure = new ValbeLia.GaldaLin.Domain.ModelEntities.SpeechMeasure()
                        {
                            Ear = earSide,
                            IsBinaural = Equals(earSide, Ear.Both),
                            Assist = HearingConditionMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.HearingCondition)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            ConductionType = SignalOutputTypeMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.StimulusOutputType)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            Signal = SignalTypeMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.StimulusSignalType)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            MaskingSignal = SignalTypeMap.Where(tuple => Equals(tuple.Item1, audMeasurementConditions.MaskingSignalType)).Select(tuple => tuple.Item2).FirstOrDefault(),
                            SpeechSubMeasurement = ValbeLia.GaldaLin.Domain.Model.SpeechSubMeasurement.HearingLevel,
                        };

                        if (Equals(name.LocalName, "SpeechDiscriminationAudiogram"))
                        {
                            amtasSpeechMeasure.SpeechMeasurement = ValbeLia.GaldaLin.Domain.Model.SpeechMeasurement.WordRecognitionScore;
                        }
                        else if (Equals(name.LocalName, "SpeechReceptionThresholdAudiogram"))
                        {
                            amtasSpeechMeasure.SpeechMeasurement = ValbeLia.GaldaLin.Domain.Model.SpeechMeasurement.SpeechReceptionThreshold;
                        }

                        // Unknown speech type, or any type not listed, leaves the material and
                        // syllabic properties at their defaults. Only word material sets a
                        // syllabic count.
                        if (!Equals(audMeasurementConditions.SpeechType, SpeechType.Unknown))
                        {
                            if (Equals(audMeasurementConditions.SpeechType, SpeechType.Numbers))
                            {
                                amtasSpeechMeasure.SpeechMaterialType = ValbeLia.GaldaLin.Domain.Model.SpeechMaterial.Numbers;
                            }
                            else if (Equals(audMeasurementConditions.SpeechType, SpeechType.Sentences))
                            {
                                amtasSpeechMeasure.SpeechMaterialType = ValbeLia.GaldaLin.Domain.Model.SpeechMaterial.Sentences;
                            }
                            else if (Equals(audMeasurementConditions.SpeechType, SpeechType.MonoSyllabicWords))
                            {
                                amtasSpeechMeasure.SpeechMaterialType = ValbeLia.GaldaLin.Domain.Model.SpeechMaterial.Words;
                                amtasSpeechMeasure.SyllabicMaterialType = ValbeLia.GaldaLin.Domain.Model.Syllabic.Single;
                            }
                            else if (Equals(audMeasurementConditions.SpeechType, SpeechType.MultiSyllabicWords))
                            {
                                amtasSpeechMeasure.SpeechMaterialType = ValbeLia.GaldaLin.Domain.Model.SpeechMaterial.Words;
                                amtasSpeechMeasure.SyllabicMaterialType = ValbeLia.GaldaLin.Domain.Model.Syllabic.Multiple;
                            }
                        }

                        // The points element is chosen by the audiogram's name, and each point is
                        // converted and added without a null check.
                        var speechResultPoints = Equals(name.LocalName, "SpeechDiscriminationAudiogram")
                            ? ToSpeechResultPoints(FindAutomatedAudiometryElement(audAutomatedElement, "SpeechDiscriminationPoints")).ToList()
                            : ToSpeechResultPoints(FindAutomatedAudiometryElement(audAutomatedElement, "SpeechReceptionPoints")).ToList();
                        foreach (var speechResultPoint in speechResultPoints)
                        {
                            var amtasSpeechPoint = ToSpeechPoint(speechResultPoint);
                            amtasSpeechMeasure.Add(amtasSpeechPoint);
                        }

                        amtasSpeechMeasures.Add(amtasSpeechMeasure);
                    }
                }
            }

            // All speech measures from every child are gathered into a single Speech entity. It is
            // added only when at least one measure was built.
            if (amtasSpeechMeasures.Any())
            {
                var amtasSpeechAudiometry = new ValbeLia.GaldaLin.Domain.ModelEntities.Speech();
                amtasSpeechAudiometry.Add(amtasSpeechMeasures);
                audiometryStack.Add(amtasSpeechAudiometry);
            }

            if (amClass != null)
            {
                audiometryStack.Add(amClass);
            }

            if (amtasNoiseMonitoring != null)
            {
                audiometryStack.Add(amtasNoiseMonitoring);
            }

            // Marks every entity, including the classification and noise monitoring objects, as
            // coming from this source.
            foreach (var audiometry in audiometryStack)
            {
                audiometry.IsFromAmtas = true;
            }

            return audiometryStack;
        }
    }
}
