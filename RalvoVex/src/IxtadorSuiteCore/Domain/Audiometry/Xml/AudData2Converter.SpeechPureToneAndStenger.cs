/*
 * Reads one session element of an XML audiometry export and turns it into domain audiometry
 * records: speech tests, low- and high-frequency pure-tone tests, and a Stenger result.
 * ExtractSpeechAudiometry builds a single Speech from the first RecordedData under SpeechData.
 * That Speech has one SpeechMeasure per Speech element and one SpeechPoint per SpeechPoint
 * element. ExtractPureToneAudiometry walks the PureTone and HighFrequency sections in that order
 * and produces one SoundAudiometry per Tone that yields at least one detail point. When it finds
 * none, it calls ExtractStengerAudiometry and, for a Positive or Negative Stenger, returns an
 * empty low-frequency SoundAudiometry instead. Enum fields whose text fails to parse are left
 * unset rather than raising an error.
 */
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    using Audiometry = ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry;

    public static partial class AudData2Converter
    {
        #region Members

        #region Speech

        /// <summary>
        /// Returns an empty list unless SpeechData, its direct Data child and at least one
        /// RecordedData descendant all exist; otherwise returns zero or one Speech.
        /// </summary>
        private static IEnumerable<Audiometry> ExtractSpeechAudiometry(XContainer sessionElement)
        {
            var audiometries = new List<Audiometry>();

            var speechData = sessionElement.Element(AudiostarXmlNamespace + "SpeechData");

            if (speechData == null)
            {
                return audiometries;
            }

            if (speechData.Element(AudiostarXmlNamespace + "Data") == null)
            {
                return audiometries;
            }

            // RecordedData is searched at any depth below SpeechData, not only under the Data
            // child checked above; only the first match is used below, and any later RecordedData
            // elements are ignored.
            var recordedDataForSpeech = speechData.Descendants(AudiostarXmlNamespace + "RecordedData").ToList();

            if (!recordedDataForSpeech.Any())
            {
                return audiometries;
            }

            var speechAudiometry = new Speech();

            var firstRecordedDataForSpeech = recordedDataForSpeech.First();

            // The Stenger result is read from the first RecordedData only and applies to the whole
            // Speech; it later decides whether a Speech with no measures is still returned.
            speechAudiometry.Stenger = ToStenger(ObjectUtil.GetValue(firstRecordedDataForSpeech.Element(AudiostarXmlNamespace + StengerMoniker), x => x.Value));

            // Each Speech element at any depth below the first RecordedData becomes one
            // SpeechMeasure.
            foreach (var speech in firstRecordedDataForSpeech.Descendants(AudiostarXmlNamespace + "Speech"))
            {
                var speechMeasure = new SpeechMeasure();

                // The measure is attached to the Speech first and filled in field by field
                // afterwards.
                speechAudiometry.Add(speechMeasure);

                THCondidtionType assist;

                // Every enum field below follows the same pattern: TryParse matches the element
                // text to a member name or numeric value, and on failure the property keeps
                // whatever the new measure already held.
                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "THCondidtion"), x => x.Value), out assist))
                {
                    speechMeasure.Assist = ToAssist(assist);
                }

                ConductionType conductionType;

                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "ConductionTypes"), x => x.Value), out conductionType))
                {
                    speechMeasure.ConductionType = ToConductionType(conductionType);
                }

                EarSide earSide;

                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "Earside"), x => x.Value), out earSide))
                {
                    speechMeasure.Ear = ToEar(earSide);

                    // A Both result is refined by EarSideCH1. If EarSideCH1 maps to a single ear,
                    // Ear becomes that ear and IsBinaural is set to true. If it maps to Both, Ear
                    // stays Both and IsBinaural is false. If it fails to parse, Ear stays Both and
                    // IsBinaural is not touched.
                    if (speechMeasure.Ear.Equals(Ear.Both))
                    {
                        if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "EarSideCH1"), x => x.Value), out earSide))
                        {
                            speechMeasure.Ear = ToEar(earSide);

                            speechMeasure.IsBinaural = !speechMeasure.Ear.Equals(Ear.Both);
                        }
                    }
                }

                AudiostarSpeechMeasurementType speechMeasurementType;

                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "MeasurementType"), x => x.Value), out speechMeasurementType))
                {
                    speechMeasure.SpeechMeasurement = ToSpeechMeasurement(speechMeasurementType);
                }

                SubMeasurementType subMeasurementType;

                if (Enum.TryParse(
                        ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "MeasurementSubtype"), x => x.Value),
                        out subMeasurementType))
                {
                    speechMeasure.SpeechSubMeasurement = ToSpeechSubMeasurement(subMeasurementType);
                }

                InputType signalType;

                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "SignalType"), x => x.Value), out signalType))
                {
                    speechMeasure.Signal = ToStimulus(signalType);
                }

                InputType signalTypeMasking;

                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "SignalTypeMasking"), x => x.Value), out signalTypeMasking))
                {
                    speechMeasure.MaskingSignal = ToStimulus(signalTypeMasking);
                }

                // The transducer is copied as raw text, with no parsing.
                var transducerType = ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "TransducerType"), x => x.Value);

                speechMeasure.Transducer = transducerType;

                SpeechMaterialType speechMaterialType;

                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "MaterialType1"), x => x.Value), out speechMaterialType))
                {
                    speechMeasure.SpeechMaterialType = ToSpeechMaterial(speechMaterialType);
                }

                SyllabicType syllabicSpeechMaterialType;

                // The suffix "Syllabic" is appended before parsing, so element text "X" must match
                // an enum member named "XSyllabic"; when the lookup yields null, the string parsed
                // is just "Syllabic".
                if (Enum.TryParse(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "MaterialType2"), x => x.Value) + "Syllabic", out syllabicSpeechMaterialType))
                {
                    speechMeasure.SyllabicMaterialType = ToSyllabic(syllabicSpeechMaterialType);
                }

                speechMeasure.RolloverIndex =
                    ToPercent(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "RollOverIndex"), x => x.Value));

                speechMeasure.MaximumIntensityLevel =
                    ToPercent(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "PbMax"), x => x.Value));

                speechMeasure.MinimumIntensityLevel =
                    ToPercent(ObjectUtil.GetValue(speech.Element(AudiostarXmlNamespace + "PbMin"), x => x.Value));

                // Points are gathered into a separate list and handed to the measure in one call
                // after the loop.
                var measuredPoints = new List<SpeechPoint>();

                foreach (var speechPoint in speech.Descendants(AudiostarXmlNamespace + "SpeechPoint"))
                {
                    var point = new SpeechPoint();

                    measuredPoints.Add(point);

                    point.Score = ToPercent(ObjectUtil.GetValue(speechPoint.Element(AudiostarXmlNamespace + "Score"), x => x.Value));

                    point.IntensityLevel = ToDecibel(ObjectUtil.GetValue(speechPoint.Element(AudiostarXmlNamespace + "Intensity1"), x => x.Value));

                    point.IntensityMaskingLevel = ToDecibel(ObjectUtil.GetValue(speechPoint.Element(AudiostarXmlNamespace + "Intensity1Masked"), x => x.Value));

                    point.WordlistName =
                        IxtadorCore.Domain.ModelProperties.ShortText.CreateShortText(ObjectUtil.GetValue(speechPoint.Element(AudiostarXmlNamespace + "Wordlist"), x => x.Value));

                    ThresholdStatusType statusType;

                    if (Enum.TryParse(ObjectUtil.GetValue(speechPoint.Element(AudiostarXmlNamespace + "Status1"), x => x.Value), out statusType))
                    {
                        point.Status = ToCompletionStatus(statusType);
                    }

                    // int.TryParse writes 0 to its out argument on failure, so a missing or
                    // non-numeric WordsRepeatedCorrect gives a total of 0.
                    var repeatedCorrect = 0;

                    int.TryParse(ObjectUtil.GetValue(speechPoint.Element(AudiostarXmlNamespace + "WordsRepeatedCorrect"), x => x.Value), out repeatedCorrect);

                    point.TotalWordsRepeatedCorrectly = repeatedCorrect;
                }

                speechMeasure.Add(measuredPoints);
            }

            // The Speech is returned when it holds at least one measure, or when it holds none but
            // its Stenger is Positive or Negative; otherwise the list stays empty.
            var containsStenger = false;
            // Counts the Speech elements below the first RecordedData, the same set the loop above
            // turned into measures.
            var recordedDataCount = firstRecordedDataForSpeech.Descendants(AudiostarXmlNamespace + "Speech").ToList().Count;

            if (recordedDataCount == 0)
            {
                // Example: with no Speech elements and a Positive Stenger, the Speech with no
                // measures is returned on its own.
                if (speechAudiometry.Stenger.Equals(Stenger.Positive) || speechAudiometry.Stenger.Equals(Stenger.Negative))
                {
                    containsStenger = true;
                    audiometries.Add(speechAudiometry);
                    return audiometries;
                }
            }

            // With zero Speech elements and a Stenger other than Positive or Negative, the empty
            // list is returned; with one or more measures, the Speech is added.
            if (!audiometries.Contains(speechAudiometry))
            {
                if (recordedDataCount == 0 && !containsStenger) 
                    return audiometries;

                audiometries.Add(speechAudiometry);
            }

            return audiometries;
        }

        #endregion

        /// <summary>
        /// Returns one SoundAudiometry per Tone that produced at least one detail, low-frequency
        /// tones before high-frequency ones; an empty result may be replaced by a placeholder,
        /// depending on the Stenger result.
        /// </summary>
        private static IEnumerable<Audiometry> ExtractPureToneAudiometry(XElement sessionElement)
        {
            var audiometries = new List<Audiometry>();
            var testTypes = new[] { TestType.PureToneLowFrequency, TestType.PureToneHighFrequency };

            foreach (var testType in testTypes)
            {
                // Low frequency reads the PureTone section of the session and high frequency reads
                // the HighFrequency section.
                var puretoneMoniker = Equals(testType, TestType.PureToneLowFrequency) ? "PureTone" : "HighFrequency";
                // The null-conditional chain makes a missing section, or a section without Data,
                // skip that test type instead of throwing.
                var dataElement = sessionElement.Element(AudiostarXmlNamespace + puretoneMoniker)?.Element(AudiostarXmlNamespace + "Data");

                if (dataElement != null)
                {
                    var recordedData = dataElement.Element(AudiostarXmlNamespace + "RecordedData");

                    if (recordedData == null)
                    {
                        // This skips only the current test type, so the remaining test type and
                        // the Stenger fallback below are still processed for this session.
                        continue;
                    }

                    bool allowMaskedUnmaskedCohabit;
                    // The flag is read from the session element itself, not from the test section,
                    // so both test types share it; bool.TryParse yields false when the text is
                    // missing or is not a boolean.
                    bool.TryParse(ObjectUtil.GetValue(sessionElement.Element(AudiostarXmlNamespace + "AllowMaskedUnmaskedCohabit"), x => x.Value), out allowMaskedUnmaskedCohabit);

                    // Only direct Measured children of RecordedData and direct Tone children of
                    // each Measured are read; each Tone becomes one candidate SoundAudiometry.
                    foreach (var measured in recordedData.Elements(AudiostarXmlNamespace + "Measured"))
                    {
                        foreach (var tone in measured.Elements(AudiostarXmlNamespace + "Tone"))
                        {
                            var soundAudiometry = new SoundAudiometry(testType)
                            {
                                Ear = ToEar(tone.Element(AudiostarXmlNamespace + "Earside")),
                                TransmissionMedium = ToConductionType(tone.Element(AudiostarXmlNamespace + "ConductionTypes"))
                            };

                            // Bone conduction is recorded as mastoid calibration and forehead
                            // conduction as forehead calibration; any other medium leaves
                            // BoneVibratorCalibration untouched.
                            if (Equals(soundAudiometry.TransmissionMedium, ValbeLia.GaldaLin.Domain.Model.ConductionType.Bone))
                            {
                                soundAudiometry.BoneVibratorCalibration = BoneVibrator.Mastoid;
                            }
                            else if (Equals(soundAudiometry.TransmissionMedium, ValbeLia.GaldaLin.Domain.Model.ConductionType.Forehead))
                            {
                                soundAudiometry.BoneVibratorCalibration = BoneVibrator.Forehead;
                            }

                            // Unlike the speech path, these converters receive the XElement
                            // itself, which is null when the child is absent.
                            soundAudiometry.Assist = ToAssist(tone.Element(AudiostarXmlNamespace + "THCondidtion"));

                            // Purpose combines MeasurementType with SubMeasurementType; the speech
                            // path reads its sub type from an element named MeasurementSubtype
                            // instead.
                            soundAudiometry.Purpose = ToPurpose(
                                tone.Element(AudiostarXmlNamespace + "MeasurementType"),
                                tone.Element(AudiostarXmlNamespace + "SubMeasurementType"));

                            soundAudiometry.SignalType = ToStimulus(tone.Element(AudiostarXmlNamespace + "SignalType"));

                            soundAudiometry.MaskingSignalType =
                                ToStimulus(tone.Element(AudiostarXmlNamespace + "SignalTypeMasking"));

                            // Pure-tone average and SII are kept only for tests without a hearing
                            // aid or cochlear implant; aided tests get both set to null.
                            if (!Equals(soundAudiometry.Assist, Assist.HearingAid) && !Equals(soundAudiometry.Assist, Assist.CochlearImplant))
                            {
                                var ptaValue = ObjectUtil.GetValue(tone.Element(AudiostarXmlNamespace + "PTAValue"), x => x.Value);

                                // Cleared first, so an unparseable PTAValue leaves the average
                                // null.
                                soundAudiometry.PureToneAverage = null;

                                double ptaResult;

                                if (ParseUtil.TryParseDouble(ptaValue, out ptaResult))
                                {
                                    // Math.Round without a mode rounds midpoints to the nearest
                                    // even number, so 32.5 becomes 32 and 33.5 becomes 34 before
                                    // conversion to decibels.
                                    soundAudiometry.PureToneAverage = ToDecibel(Math.Round(ptaResult));
                                }

                                var siiValue = ObjectUtil.GetValue(tone.Element(AudiostarXmlNamespace + "SIIValue"), x => x.Value);

                                soundAudiometry.SII = null;

                                double siiResult;

                                // SII is skipped when it is empty, equals
                                // AnotherUndefinedValueAsString, or is not a number; a parsed
                                // value is scaled by 100, so 0.5 is stored as 50.
                                if (!string.IsNullOrEmpty(siiValue) && !AnotherUndefinedValueAsString.Equals(siiValue) && ParseUtil.TryParseDouble(siiValue, out siiResult))
                                {
                                    soundAudiometry.SII = siiResult*100;
                                }
                            }
                            else
                            {
                                soundAudiometry.PureToneAverage = null;

                                soundAudiometry.SII = null;
                            }

                            soundAudiometry.AllowMaskedUnmaskedCohabit = allowMaskedUnmaskedCohabit;

                            var details = new List<SoundAudiometryDetail>();

                            // Each TonePoint yields at most one detail; the point is dropped when
                            // Frequency is missing, when FrequencyUtil.Convert returns null, or
                            // when Transducer is missing.
                            foreach (var tonePoint in tone.Elements(AudiostarXmlNamespace + "TonePoint"))
                            {
                                var frequencyXElement = tonePoint.Element(AudiostarXmlNamespace + "Frequency");
                                if (frequencyXElement != null)
                                {
                                    var frequency = FrequencyUtil.Convert(frequencyXElement.Value);
                                    if (frequency != null)
                                    {
                                        // parseHertz stays true when IsStandardFineHzFreq is
                                        // absent, takes that element's value when it parses as a
                                        // boolean, and is false for any other text.
                                        var parseHertz = true;
                                        var frequencyTolerance = tonePoint.Element(AudiostarXmlNamespace + "IsStandardFineHzFreq");
                                        if (frequencyTolerance != null && !bool.TryParse(frequencyTolerance.Value, out parseHertz))
                                        {
                                            parseHertz = false;
                                        }

                                        // These stay null when neither StatusUT nor StatusMT holds
                                        // a defined value; the detail is still created with nulls
                                        // if a Transducer is present.
                                        CompletionStatus statusType = null;
                                        Decibel intensity = null;
                                        Decibel intensityMasked = null;

                                        // The unmasked pair is read first; a defined StatusUT sets
                                        // the status to Successful for the exact text "Heard" and
                                        // to NoResponse for any other text.
                                        var status = tonePoint.Element(AudiostarXmlNamespace + "StatusUT");
                                        if (status != null)
                                        {
                                            var statusValue = status.Value;
                                            if (statusValue != UndefinedMoniker)
                                            {
                                                var intensityValue = tonePoint.Element(AudiostarXmlNamespace + "IntensityUT");
                                                if (intensityValue != null)
                                                {
                                                    intensity = Decibel.Convert(intensityValue.Value);
                                                }

                                                statusType = Equals(statusValue, "Heard") ? CompletionStatus.Successful : CompletionStatus.NoResponse;
                                            }
                                        }

                                        // The masked pair is read second, so when both statuses
                                        // are defined the masked status wins and IntensityMT
                                        // replaces the unmasked intensity. If IntensityMT is
                                        // absent, the IntensityUT value remains. The masked
                                        // intensity comes only from IntensityMTMasked.
                                        status = tonePoint.Element(AudiostarXmlNamespace + "StatusMT");
                                        if (status != null)
                                        {
                                            var statusvalue = status.Value;
                                            if (statusvalue != UndefinedMoniker)
                                            {
                                                var intensityValue = tonePoint.Element(AudiostarXmlNamespace + "IntensityMT");
                                                if (intensityValue != null)
                                                {
                                                    intensity = Decibel.Convert(intensityValue.Value);
                                                }

                                                var intensityMaskedValue = tonePoint.Element(AudiostarXmlNamespace + "IntensityMTMasked");
                                                if (intensityMaskedValue != null)
                                                {
                                                    intensityMasked = Decibel.Convert(intensityMaskedValue.Value);
                                                }

                                                statusType = Equals(statusvalue, "Heard") ? CompletionStatus.Successful : CompletionStatus.NoResponse;
                                            }
                                        }

                                        // A point without a Transducer element is discarded even
                                        // though its status and intensities were already read.
                                        var transducer = tonePoint.Element(AudiostarXmlNamespace + "Transducer");
                                        if (transducer != null)
                                        {
                                            // The detail carries the ear, medium and test type of
                                            // its tone, along with its own frequency, transducer
                                            // text and parseHertz flag.
                                            details.Add(new SoundAudiometryDetail(
                                                statusType,
                                                soundAudiometry.Ear,
                                                frequency,
                                                intensity,
                                                intensityMasked,
                                                soundAudiometry.TransmissionMedium,
                                                testType,
                                                transducer.Value,
                                                parseHertz));
                                        }
                                    }
                                }
                            }

                            // A tone with no surviving points is left out of the result entirely.
                            if (details.Any())
                            {
                                soundAudiometry.Add(details);

                                audiometries.Add(soundAudiometry);
                            }
                        }
                    }
                }
            }
            // check for stenger if no puretone tests are found
            if (audiometries.ToList().Count == 0)
            {
                // Reached only when neither section produced a tone; this Stenger value is read
                // from the pure-tone RecordedData and is separate from the speech Stenger.
                var stengerList = ExtractStengerAudiometry(sessionElement);
                var stenger = stengerList?.ToList();

                if (stenger != null && stenger.ToList().Count > 0)
                {
                    // ExtractStengerAudiometry only ever adds StengerTest instances, so the cast
                    // holds; any Stenger other than Positive or Negative leaves the list empty.
                    if (((StengerTest)stenger[0]).Stenger.Equals(Stenger.Positive) || ((StengerTest)stenger[0]).Stenger.Equals(Stenger.Negative))
                    {
                        // add empty puretone test for consistent workflow
                        var audio = new SoundAudiometry(TestType.PureToneLowFrequency);
                        // Only the low-frequency test type is set on this placeholder here, and no
                        // details are added to it.
                        audiometries.Add(audio);
                    }
                }
            }

            return audiometries;
        }

        /// <summary>
        /// Returns at most one StengerTest, read from the RecordedData of the PureTone section, or
        /// of the HighFrequency section when PureTone has no Data.
        /// </summary>
        private static IEnumerable<Audiometry> ExtractStengerAudiometry(XElement sessionElement)
        {
            var audiometries = new List<Audiometry>();

            var pureToneElement = sessionElement.Element(AudiostarXmlNamespace + "PureTone");
            var highFrequencyElement = sessionElement.Element(AudiostarXmlNamespace + "HighFrequency");

            if (pureToneElement == null && highFrequencyElement == null) return audiometries;

            // Example: if PureTone exists without Data and HighFrequency has Data, HighFrequency's
            // Data is used.
            var dataElement = pureToneElement?.Element(AudiostarXmlNamespace + "Data");

            // The fallback covers only a missing Data element; if PureTone's Data exists but lacks
            // RecordedData, the empty list is returned without checking HighFrequency.
            if (dataElement == null)
            {
                if (highFrequencyElement == null) return audiometries;
                dataElement = highFrequencyElement.Element(AudiostarXmlNamespace + "Data");
                if (dataElement == null)return audiometries;
            }

            var recordedData = dataElement.Element(AudiostarXmlNamespace + "RecordedData");

            if (recordedData == null)
            {
                return audiometries;
            }

            // The Stenger child sits directly under RecordedData; its element name comes from
            // StengerMoniker, the same name the speech path reads.
            var stenger = ToStenger(ObjectUtil.GetValue(recordedData.Element(AudiostarXmlNamespace + StengerMoniker), x => x.Value));

            // When ToStenger yields null, no test is added and the caller sees an empty list.
            if (stenger != null)
            {
                var soundAudiometry = new StengerTest { Stenger = stenger };

                audiometries.Add(soundAudiometry);
            }

            return audiometries;
        }
        #endregion
    }
}
