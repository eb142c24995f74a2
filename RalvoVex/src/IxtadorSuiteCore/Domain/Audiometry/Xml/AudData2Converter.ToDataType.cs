/*
 * Converts audiometry data in both directions between an XML exchange format and domain objects.
 * The parsing helpers read measurement conditions, tone points, speech result points and screening
 * fields from XML elements, and fall back to null, zero, an "unknown" value or the UndefinedValue
 * sentinel when an element is missing or unreadable. The export path runs ToXDocument → ToDataType
 * → ToDataTypeSession → ToDataTypeSessionTests. It groups a session's sound audiometries into one
 * "Tone" test and its speech tests into one "Speech" test, then maps each measurement and each
 * point. Domain enumerations become exchange-format values through linear scans of the class's
 * tuple maps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using GaldaLin.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    public static partial class AudData2Converter
    {
        /// <summary>
        /// Returns null both for the undefined-value string and for any text that
        /// Enumeration.Convert rejects, so an unknown condition never stops the surrounding parse.
        /// </summary>
        private static HearingCondition ToHearingCondition(string value)
        {
            try
            {
                return UndefinedValueAsString.Equals(value) ? null : Enumeration<HearingCondition>.Convert(value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same fallback as ToHearingCondition: the undefined-value string or any value that fails
        /// conversion gives null, which leaves the point status unset.
        /// </summary>
        private static PointStatus ToPointStatus(string value)
        {
            try
            {
                return UndefinedValueAsString.Equals(value) ? null : Enumeration<PointStatus>.Convert(value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the element is missing or has no child elements. Otherwise it always
        /// assigns EarSide. Each signal and condition property is assigned only when its child
        /// element exists, so absent children keep the object's defaults. PTA and SII are always
        /// assigned, falling back to UndefinedValue.
        /// </summary>
        private static AudMeasurementConditions ToAudMeasurementConditions(XElement audMeasurementElement)
        {
            if (audMeasurementElement == null || !audMeasurementElement.Elements().Any())
            {
                return null;
            }

            var audMeasurementConditions = new AudMeasurementConditions
            {
                EarSide = ToEar(FindAutomatedAudiometryElement(audMeasurementElement, "EarSide"))
            };

            var element = FindAutomatedAudiometryElement(audMeasurementElement, "StimulusSignalType");
            if (element != null)
            {
                audMeasurementConditions.StimulusSignalType = ToSignalType(element.Value);
            }

            element = FindAutomatedAudiometryElement(audMeasurementElement, "MaskingSignalType");
            if (element != null)
            {
                audMeasurementConditions.MaskingSignalType = ToSignalType(element.Value);
            }

            element = FindAutomatedAudiometryElement(audMeasurementElement, "StimulusSignalOutput");
            if (element != null)
            {
                audMeasurementConditions.StimulusOutputType = ToSignalOutputType(element.Value);
            }

            element = FindAutomatedAudiometryElement(audMeasurementElement, "MaskingSignalOutput");
            if (element != null)
            {
                audMeasurementConditions.MaskingSignalOutput = ToSignalOutputType(element.Value);
            }

            element = FindAutomatedAudiometryElement(audMeasurementElement, "HearingCondition");
            if (element != null)
            {
                audMeasurementConditions.HearingCondition = ToHearingCondition(element.Value);
            }

            element = FindAutomatedAudiometryElement(audMeasurementElement, "PTAValue");
            // The out argument is overwritten by TryParseDouble even when parsing fails, so the
            // sentinel must be restored afterwards. For example, "abc" yields UndefinedValue, a
            // missing element yields UndefinedValue, and "25.5" yields 25.5.
            double ptaValue = UndefinedValue;
            if (element != null && !ParseUtil.TryParseDouble(element.Value, out ptaValue))
            {
                ptaValue = UndefinedValue;
            }

            audMeasurementConditions.PtaValue = ptaValue;

            // SII follows the same missing-or-unparsable rule as PTA above.
            element = FindAutomatedAudiometryElement(audMeasurementElement, "SIIValue");
            double siiValue = UndefinedValue;
            if (element != null && !ParseUtil.TryParseDouble(element.Value, out siiValue))
            {
                siiValue = UndefinedValue;
            }

            audMeasurementConditions.SiiValue = siiValue;

            return audMeasurementConditions;
        }

        /// <summary>
        /// Extension on XElement. A missing element or one without children gives null rather than
        /// an empty list. Each child matched as "AudTonePoint" becomes one point, in document
        /// order. The four numeric fields are always assigned through GetDoubleElementValue, while
        /// TonePointStatus is assigned only when its element exists.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<AudTonePoint> ToAudTonePoints(
            this XElement audTonePointsElement)
        {
            if (audTonePointsElement == null || audTonePointsElement.HasElements == false)
            {
                return null;
            }

            var audTonePoints = new List<AudTonePoint>();
            foreach (var audTonePointElement in GetAutomatedAudiometryElements(audTonePointsElement, "AudTonePoint"))
            {
                var audTonePoint = new AudTonePoint();

                var element = FindAutomatedAudiometryElement(audTonePointElement, "StimulusFrequency");
                audTonePoint.StimulusFrequency = GetDoubleElementValue(element);

                element = FindAutomatedAudiometryElement(audTonePointElement, "StimulusLevel");
                audTonePoint.StimulusLevel = GetDoubleElementValue(element);

                element = FindAutomatedAudiometryElement(audTonePointElement, "MaskingFrequency");
                audTonePoint.MaskingFrequency = GetDoubleElementValue(element);

                element = FindAutomatedAudiometryElement(audTonePointElement, "MaskingLevel");
                audTonePoint.MaskingLevel = GetDoubleElementValue(element);

                element = FindAutomatedAudiometryElement(audTonePointElement, "TonePointStatus");
                if (element != null)
                {
                    audTonePoint.TonePointStatus = ToPointStatus(element.Value);
                }

                audTonePoints.Add(audTonePoint);
            }

            return audTonePoints;
        }

        /// <summary>
        /// Builds one SpeechResultPoint per "SpeechResultPoint" child and returns null when the
        /// container is missing or empty. A missing numeric element gives 0 and a missing word-list
        /// name gives null.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<SpeechResultPoint> ToSpeechResultPoints(
            XElement speechResultsPointsElement)
        {
            if (speechResultsPointsElement == null || speechResultsPointsElement.HasElements == false)
            {
                return null;
            }

            var speechResults = new List<SpeechResultPoint>();
            foreach (XElement speechResultPointElement in
                GetAutomatedAudiometryElements(speechResultsPointsElement, "SpeechResultPoint"))
            {
                var speechResultsPoint = new SpeechResultPoint();

                var element = FindAutomatedAudiometryElement(speechResultPointElement, "StimulusLevel");
                // Convert.ToInt32 on a string accepts only integer text. A value such as "12.5"
                // throws FormatException here, which is not caught, so the whole conversion is
                // abandoned.
                speechResultsPoint.StimulusLevel = element != null ? Convert.ToInt32(element.Value) : 0;

                element = FindAutomatedAudiometryElement(speechResultPointElement, "ScorePercent");
                speechResultsPoint.ScorePercent = element != null ? Convert.ToInt32(element.Value) : 0;

                element = FindAutomatedAudiometryElement(speechResultPointElement, "SpeechPointStatus");
                // A present but unrecognised status still ends up null through ToPointStatus.
                speechResultsPoint.SpeechPointStatus = element != null ? ToPointStatus(element.Value) : null;

                element = FindAutomatedAudiometryElement(speechResultPointElement, "MaskingLevel");
                speechResultsPoint.MaskingLevel = element != null ? Convert.ToInt32(element.Value) : 0;

                element = FindAutomatedAudiometryElement(speechResultPointElement, "NumberOfWords");
                speechResultsPoint.NumberOfWords = element != null ? Convert.ToInt32(element.Value) : 0;

                element = FindAutomatedAudiometryElement(speechResultPointElement, "WordListName");
                speechResultsPoint.WordListName = element?.Value;

                speechResults.Add(speechResultsPoint);
            }

            return speechResults;
        }

        /// <summary>
        /// A missing element or one that DateTime.TryParse cannot read gives the current local
        /// time, so such records look as if they were screened at the moment of parsing. TryParse
        /// reads the text with the current culture's date rules.
        /// </summary>
        private static DateTime ToScreeningDateTime(XElement element)
        {
            if (element == null)
                return DateTime.Now;

            if (!DateTime.TryParse(element.Value, out var screeningDateTime))
                screeningDateTime = DateTime.Now;

            return screeningDateTime;
        }

        /// <summary>
        /// Matches the element text against each value's Moniker, ignoring case under the invariant
        /// culture. A missing element gives Unknown. A present element whose text matches no
        /// moniker gives the type's default value instead, because FirstOrDefault finds nothing.
        /// </summary>
        private static PredictedAccuracy ToPredictedAccuracy(XElement element)
        {
            if (element == null)
                return PredictedAccuracy.Unknown;

            return Enumeration<PredictedAccuracy>.Values.Where(predictedAccuracy =>
                    string.Compare(predictedAccuracy.Moniker, element.Value, true, CultureInfo.InvariantCulture) == 0)
                .FirstOrDefault();
        }

        /// <summary>
        /// Same lookup rule as ToPredictedAccuracy: Unknown when the element is absent, the default
        /// value when its text matches no moniker.
        /// </summary>
        private static ScreeningResultScore ToScore(XElement element)
        {
            if (element == null)
                return ScreeningResultScore.Unknown;

            return Enumeration<ScreeningResultScore>.Values.Where(score =>
                    string.Compare(score.Moniker, element.Value, true, CultureInfo.InvariantCulture) == 0)
                .FirstOrDefault();
        }

        /// <summary>
        /// The moniker is lowercased before comparing, but the comparison itself ignores case.
        /// Absent gives Unknown and no match gives the default value, as in the neighbouring
        /// lookups.
        /// </summary>
        private static ScreeningResultScreeningReport ToScreeningReport(XElement element)
        {
            if (element == null)
                return ScreeningResultScreeningReport.Unknown;

            return Enumeration<ScreeningResultScreeningReport>.Values.Where(screeningReport =>
                    string.Compare(screeningReport.Moniker.ToLower(), element.Value, true,
                        CultureInfo.InvariantCulture) ==
                    0)
                .FirstOrDefault();
        }

        /// <summary>
        /// Same missing-versus-unmatched behaviour as the other moniker lookups.
        /// </summary>
        private static ScreeningDataResponse ToResponse(XElement element)
        {
            if (element == null)
                return ScreeningDataResponse.Unknown;

            return Enumeration<ScreeningDataResponse>.Values.Where(response =>
                    string.Compare(response.Moniker, element.Value, true, CultureInfo.InvariantCulture) == 0)
                .FirstOrDefault();
        }

        /// <summary>
        /// Serializes the DataType tree with XmlSerializer into an in-memory string and reparses
        /// it, so callers get an editable XDocument. Returns null for a null session. isForNoah is
        /// passed through unchanged to the test-selection step.
        /// </summary>
        public static XDocument ToXDocument(ISession<Test> session, bool isForNoah = false)
        {
            if (session == null)
            {
                return null;
            }

            var textWriter = new StringWriter();
            var serializer = new XmlSerializer(typeof(DataType));
            serializer.Serialize(textWriter, ToDataType(session, isForNoah));
            // Closing a StringWriter keeps its buffer, so ToString still returns the full XML
            // after this.
            textWriter.Close();
            return XDocument.Parse(textWriter.ToString());
        }

        /// <summary>
        /// Wraps exactly one session in the Session array and stamps format version "2". A null
        /// session gives null.
        /// </summary>
        public static DataType ToDataType(ISession<Test> session, bool isForNoah = false)
        {
            if (session == null)
            {
                return null;
            }

            var sessions = new[] { ToDataTypeSession(session, isForNoah) };
            return new DataType
            {
                Version = "2",
                Session = sessions
            };
        }

        /// <summary>
        /// Both Changed and Created take the session's CreationDate. The matching *Specified flags
        /// are set to true, because XmlSerializer writes a value-type member only when its
        /// Specified companion is true.
        /// </summary>
        public static DataTypeSession ToDataTypeSession(ISession<Test> session, bool isForNoah = false)
        {
            if (session == null)
            {
                return null;
            }

            return new DataTypeSession
            {
                Changed = session.CreationDate,
                Created = session.CreationDate,
                ChangedSpecified = true,
                CreatedSpecified = true,
                Test = ToDataTypeSessionTests(session.Tests, isForNoah)
            };
        }

        /// <summary>
        /// Returns null for null tests and otherwise an array of at most two entries, Tone first
        /// and then Speech. The array is empty when the session holds neither kind.
        /// </summary>
        private static DataTypeSessionTest[] ToDataTypeSessionTests(IEnumerable<Test> tests,
            bool isForNoah = false)
        {
            if (tests == null)
            {
                return null;
            }

            // Materialises the sequence once, because it is enumerated twice below with OfType and
            // a lazy source would otherwise be evaluated again.
            tests = tests.ToArray();
            var audiometries = tests.OfType<SoundAudiometry>().ToArray();
            // For Noah export only one frequency range is kept. Low-frequency pure-tone
            // audiometries are preferred, then high-frequency ones, and if neither exists every
            // sound audiometry is kept. For example, one low plus two high gives just the low one,
            // and two bone-conduction tests with neither type stay as both.
            if (isForNoah)
            {
                var pureLowFreqSoundAudiometries = audiometries
                    .Where(x => Equals(x.TestType, TestType.PureToneLowFrequency)).ToArray();
                if (pureLowFreqSoundAudiometries.Any())
                    audiometries = pureLowFreqSoundAudiometries;
                else
                {
                    var pureHighFreqSoundAudiometries = audiometries
                        .Where(x => Equals(x.TestType, TestType.PureToneHighFrequency)).ToArray();
                    if (pureHighFreqSoundAudiometries.Any())
                        audiometries = pureHighFreqSoundAudiometries;
                }
            }

            var dataTypeSessionTests = new List<DataTypeSessionTest>();

            if (audiometries.Any())
            {
                dataTypeSessionTests.Add(ToDataTypeSessionTest(audiometries));
            }

            var speechs = tests.OfType<Speech>().ToArray();
            if (speechs.Any())
            {
                dataTypeSessionTests.Add(ToDataTypeSessionTest(speechs));
            }

            return dataTypeSessionTests.ToArray();
        }

        /// <summary>
        /// Produces a single "Speech" test whose one Data record holds every speech measure.
        /// </summary>
        private static DataTypeSessionTest ToDataTypeSessionTest(IEnumerable<Speech> speechs)
        {
            if (speechs == null)
            {
                return null;
            }

            return new DataTypeSessionTest
            {
                TestName = "Speech",
                Data = new[] { ToTestDataTypeRecordedData(speechs) }
            };
        }

        /// <summary>
        /// Produces a single "Tone" test whose one Data record holds every selected audiometry.
        /// </summary>
        private static DataTypeSessionTest ToDataTypeSessionTest(IEnumerable<SoundAudiometry> audiometries)
        {
            if (audiometries == null)
            {
                return null;
            }

            return new DataTypeSessionTest
            {
                TestName = "Tone",
                Data = new[] { ToTestDataTypeRecordedData(audiometries) }
            };
        }

        /// <summary>
        /// Adds one Measured entry per sound audiometry, in input order. Settings is always a
        /// freshly created, empty TestSettingsType.
        /// </summary>
        private static TestDataTypeRecordedData ToTestDataTypeRecordedData(
            IEnumerable<SoundAudiometry> soundAudiometries)
        {
            if (soundAudiometries == null)
            {
                return null;
            }

            var testDataTypeRecordedData = new TestDataTypeRecordedData();

            var measuredDataTypes = new List<MeasuredDataType>();
            foreach (var soundAudiometry in soundAudiometries)
            {
                measuredDataTypes.Add(new MeasuredDataType { Item = ToMeasuredDataTypeTone(soundAudiometry) });
            }

            testDataTypeRecordedData.Measured = measuredDataTypes.ToArray();
            testDataTypeRecordedData.Settings = new TestSettingsType();

            return testDataTypeRecordedData;
        }

        /// <summary>
        /// Flattens the measures of all speech tests into one Measured array. For example, speeches
        /// with 3 and 2 measures give 5 entries, kept in test order and then measure order.
        /// </summary>
        private static TestDataTypeRecordedData ToTestDataTypeRecordedData(IEnumerable<Speech> speechs)
        {
            if (speechs == null)
            {
                return null;
            }

            return new TestDataTypeRecordedData
            {
                Measured = speechs.SelectMany(
                    speech => speech.SpeechMeasures,
                    (speech, speechMeasure) => new MeasuredDataType { Item = ToMeasuredDataTypeSpeech(speechMeasure) })
                    .ToArray(),
                Settings = new TestSettingsType()
            };
        }

        /// <summary>
        /// Null in, null out. Earside is forced to Both for binaural measures whatever Ear holds.
        /// TransducerType is always the undefined moniker, and every enumeration goes through its
        /// map-based helper.
        /// </summary>
        public static MeasuredDataTypeSpeech ToMeasuredDataTypeSpeech(SpeechMeasure test)
        {
            if (test == null)
            {
                return null;
            }

            return new MeasuredDataTypeSpeech
            {
                ConductionTypes = test.ConductionType.ToConductionType(),
                Earside = test.IsBinaural ? EarSide.Both : test.Ear.ToEarSide(),
                MeasurementSubtype = test.SpeechSubMeasurement.ToSubMeasurementType(),
                MeasurementType = test.SpeechMeasurement.ToSpeechMeasurementType(),
                SignalType = test.Signal.ToInputType(),
                SignalTypeMasking =
                    test.MaskingSignal.ToInputType(),
                THCondidtion =
                    test.Assist.ToThCondidtionType(),
                TransducerType = UndefinedMoniker,
                MaterialType1 = test.SpeechMaterialType.ToSpeechMaterialType(),
                MaterialType2 = test.SyllabicMaterialType.ToSyllabicType(),
                SpeechPoint = ToSpeechPointTypes(test.SpeechPoints)
            };
        }

        /// <summary>
        /// One SpeechPointType per input point, in order. A null entry in the input becomes a null
        /// entry in the array.
        /// </summary>
        private static SpeechPointType[] ToSpeechPointTypes(IEnumerable<SpeechPoint> speechPoints)
        {
            if (speechPoints == null)
            {
                return null;
            }

            return speechPoints.Select(speechPoint => ToSpeechPointType(speechPoint)).ToArray();
        }

        /// <summary>
        /// Copies both intensities directly and derives the remaining fields from the score, word
        /// list and status.
        /// </summary>
        private static SpeechPointType ToSpeechPointType(ISpeechPoint speechPoint)
        {
            if (speechPoint == null)
            {
                return null;
            }

            var ret = new SpeechPointType
            {
                Intensity1 = speechPoint.IntensityLevel,
                Intensity1Masked = speechPoint.IntensityMaskingLevel
            };

            // A NaN score leaves Score at its default instead of being exported.
            // Convert.ToInt32(double) rounds half to even, so 72.5 becomes 72 and 73.5 becomes 74.
            double score = speechPoint.Score;
            if (!double.IsNaN(score))
            {
                ret.Score = Convert.ToInt32(score);
            }

            // Comment is always empty, and the list name is empty text when the point has no word
            // list.
            ret.Comment = string.Empty;
            ShortText wordlistName = speechPoint.WordlistName;
            ret.ISF440ListName = wordlistName != null ? wordlistName.ToString() : string.Empty;
            ret.Status1 = speechPoint.Status.ToThresholdStatusType();
            ret.WordsRepeatedCorrect = speechPoint.TotalWordsRepeatedCorrectly;
            return ret;
        }

        /// <summary>
        /// Null in, null out. PresentationType is always Continuous, because no pulse setting is
        /// read from the audiometry. Each test detail becomes one tone point.
        /// </summary>
        public static MeasuredDataTypeTone ToMeasuredDataTypeTone(SoundAudiometry test)
        {
            if (test == null)
            {
                return null;
            }

            return new MeasuredDataTypeTone
            {
                Earside = test.Ear.ToEarSide(),
                THCondidtion = test.Assist.ToThCondidtionType(),
                ConductionTypes = test.TransmissionMedium.ToConductionType(),
                MeasurementType = test.Purpose.ToMeasurementType(),
                SignalType = test.SignalType.ToInputType(),
                SignalTypeMasking = test.MaskingSignalType.ToInputType(),
                PresentationType = PulseType.Continuous,
                TonePoint = ToTonePointTypes(test.TestDetails)
            };
        }

        /// <summary>
        /// Keeps the input order. A null detail yields a null entry through ToTonePointType.
        /// </summary>
        private static TonePointType[] ToTonePointTypes(IEnumerable<SoundAudiometryDetail> soundAudiometryDetails)
        {
            if (soundAudiometryDetails == null)
            {
                return null;
            }

            var tonePoints = new List<TonePointType>();
            foreach (var soundAudiometryDetail in soundAudiometryDetails)
            {
                tonePoints.Add(ToTonePointType(soundAudiometryDetail));
            }

            return tonePoints.ToArray();
        }

        /// <summary>
        /// Frequency is copied directly and Transducer is always empty. Whether the point is
        /// exported as masked or unmasked depends only on whether a masking-ear threshold exists.
        /// </summary>
        private static TonePointType ToTonePointType(ISoundAudiometryDetail soundAudiometryDetail)
        {
            if (soundAudiometryDetail == null)
            {
                return null;
            }

            var tonePointType = new TonePointType
            {
                Frequency = soundAudiometryDetail.Frequency,
                Transducer = string.Empty
            };

            // Masked case: the test-ear threshold goes to IntensityMT, the masking threshold to
            // IntensityMTMasked and the status to StatusMT, while the UT fields are undefined. For
            // example, test 40 and masking 60 give MT 40, MTMasked 60 and UT UndefinedValue.
            if (soundAudiometryDetail.MaskingEarThreshold != null)
            {
                tonePointType.IntensityMT =
                    soundAudiometryDetail.TestEarThreshold != null
                        ? (double)(DoubleValue)soundAudiometryDetail.TestEarThreshold
                        : UndefinedValue;
                tonePointType.IntensityMTMasked =
                    soundAudiometryDetail.MaskingEarThreshold != null
                        ? (double)(DoubleValue)soundAudiometryDetail.MaskingEarThreshold
                        : UndefinedValue;
                tonePointType.StatusMT = soundAudiometryDetail.CompletionStatus.ToThresholdStatusType();
                tonePointType.IntensityUT = UndefinedValue;
                tonePointType.StatusUT = ThresholdStatusType.Undefined;
            }
            else
            {
                // Unmasked case: only the UT fields carry data. IntensityUT is the test-ear
                // threshold, or UndefinedValue when that threshold is missing.
                tonePointType.IntensityMT = UndefinedValue;
                tonePointType.IntensityMTMasked = UndefinedValue;
                tonePointType.StatusMT = ThresholdStatusType.Undefined;
                tonePointType.IntensityUT =
                    soundAudiometryDetail.TestEarThreshold != null
                        ? (double)(DoubleValue)soundAudiometryDetail.TestEarThreshold
                        : UndefinedValue;
                tonePointType.StatusUT = soundAudiometryDetail.CompletionStatus.ToThresholdStatusType();
            }

            return tonePointType;
        }

        /// <summary>
        /// Scans InputTypeMap in order and returns the first entry whose domain value equals the
        /// stimulus, so the earlier pair wins if a value is listed twice. No match gives Undefined.
        /// </summary>
        private static InputType ToInputType(this Stimulus stimulus)
        {
            foreach (var tuple in InputTypeMap)
            {
                if (tuple.Item2 == stimulus)
                {
                    return tuple.Item1;
                }
            }

            return InputType.Undefined;
        }

        /// <summary>
        /// Same first-match scan over SpeechMeasurementTypeMap, with Undefined when nothing
        /// matches.
        /// </summary>
        private static SpeechMeasurementType ToSpeechMeasurementType(
            this SpeechMeasurement speechMeasurement)
        {
            foreach (var tuple in SpeechMeasurementTypeMap)
            {
                if (tuple.Item2 == speechMeasurement)
                {
                    return tuple.Item1;
                }
            }

            return SpeechMeasurementType.Undefined;
        }

        /// <summary>
        /// First-match scan over SubMeasurementTypeMap, falling back to Undefined.
        /// </summary>
        private static SubMeasurementType ToSubMeasurementType(
            this SpeechSubMeasurement speechSubMeasurement)
        {
            foreach (var tuple in SubMeasurementTypeMap)
            {
                if (tuple.Item2 == speechSubMeasurement)
                {
                    return tuple.Item1;
                }
            }

            return SubMeasurementType.Undefined;
        }

        /// <summary>
        /// First-match scan over SyllabicTypeMap. The fallback here is Unknown rather than
        /// Undefined.
        /// </summary>
        private static SyllabicType ToSyllabicType(this Syllabic syllabic)
        {
            foreach (var tuple in SyllabicTypeMap)
            {
                if (tuple.Item2 == syllabic)
                {
                    return tuple.Item1;
                }
            }

            return SyllabicType.Unknown;
        }

        /// <summary>
        /// First-match scan over SpeechMaterialTypeMap, falling back to Unknown.
        /// </summary>
        private static SpeechMaterialType ToSpeechMaterialType(this SpeechMaterial speechMaterial)
        {
            foreach (var tuple in SpeechMaterialTypeMap)
            {
                if (tuple.Item2 == speechMaterial)
                {
                    return tuple.Item1;
                }
            }

            return SpeechMaterialType.Unknown;
        }

        /// <summary>
        /// First-match scan over ThCondidtionTypeMap, falling back to Undefined.
        /// </summary>
        private static THCondidtionType ToThCondidtionType(this Assist assist)
        {
            foreach (var tuple in ThCondidtionTypeMap)
            {
                if (tuple.Item2 == assist)
                {
                    return tuple.Item1;
                }
            }

            return THCondidtionType.Undefined;
        }

        /// <summary>
        /// First-match scan over EarSideMap. An ear with no mapping is exported as Left rather than
        /// an undefined value, so unmapped ears cannot be told apart from left ears in the output.
        /// </summary>
        private static EarSide ToEarSide(this Ear ear)
        {
            foreach (var tuple in EarSideMap)
            {
                if (tuple.Item2 == ear)
                {
                    return tuple.Item1;
                }
            }

            return EarSide.Left;
        }
    }
}
