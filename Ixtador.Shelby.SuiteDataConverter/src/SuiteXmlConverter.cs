/*
 * Converts the suite's XML for one patient into EvnoVik Client and AudSession objects, and keeps
 * the last client built for GetDorrivoXml. BuildDorrivoClientObjects finds the patient element and
 * reads the demographics. It then hands each SuiteSession to ConvertSuiteSession, which groups the
 * session's tests by element name and passes each group to its converter: pure tone with Stenger,
 * speech, QuickSIN or BKB-SIN. All converters fill the same AudSession, whose transducer list
 * GetTransducerGuid grows as transducer names appear. The helpers at the end try an attribute
 * before a child element and fall back to enum defaults when a value is missing or unknown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using EvnoVik;
using N = SuiteDataConverter.SuiteXmlElmAttrName;

namespace SuiteDataConverter
{
    /// <summary>
    /// Turns the suite's patient and session XML into the Shelby (EvnoVik) client and session.
    /// The suite writes simple values as attributes and lists as an element holding one element
    /// per item; values are read from an attribute first and from a child element second.
    /// </summary>
    public class SuiteXmlConverter : ISuiteXmlConverter
    {
        /// <summary>
        /// Used with the invariant culture, so DateOfBirth is year-month-day with dashes whatever
        /// the machine's culture.
        /// </summary>
        private const string DateOfBirthFormat = "yyyy-MM-dd";

        /// <summary>
        /// Set only by BuildDorrivoClientObjects; a null patient returns early and leaves the
        /// previous client in place.
        /// </summary>
        public Client DorrivoClient { get; private set; }

        /// <summary>
        /// Builds the client from a Patient element (or an element holding one), with one
        /// AudSession for each SuiteSession of the patient.
        /// </summary>
        public Client BuildDorrivoClientObjects(XElement patientElm)
        {
            if (patientElm == null)
                return null;

            // Takes the Patient element itself, or else the first Patient found below it; if there
            // is none, the given element is read as the patient.
            var patient = patientElm.Name.LocalName == N.StrPatient
                ? patientElm
                : patientElm.Descendants(N.StrPatient).FirstOrDefault() ?? patientElm;

            // Read once, so the emptiness test and the parse below use the same value.
            var birthdate = FindPatientValue(patient, N.StrBirthdate);
            // A missing entity id gets a new GUID, so converting the same XML twice gives
            // different client GUIDs. Id falls back from the identifier value to the id value, a
            // missing or unknown gender maps from SuiteGender.Unknown, and an empty birthdate
            // stays an empty string instead of being parsed.
            var client = new Client
            {
                GUID = FindPatientValue(patient, N.StrEntityId) ?? Guid.NewGuid().ToString(),
                FirstName = FindPatientValue(patient, N.StrFirstName),
                LastName = FindPatientValue(patient, N.StrLastName),
                Id = FindPatientValue(patient, N.StrIdentifier) ?? FindPatientValue(patient, N.StrId),
                Gender = ParseEnum(FindPatientValue(patient, N.StrGender), SuiteGender.Unknown).ToShelbyGenderType(),
                DateOfBirth = string.IsNullOrEmpty(birthdate)
                    ? string.Empty
                    : Utilities.DoParseDateTime(birthdate).ToString(DateOfBirthFormat, CultureInfo.InvariantCulture)
            };

            // Sessions are found at any depth below the patient, in document order, and each
            // becomes one AudSession in that order.
            foreach (var sessionElm in patient.Descendants(N.StrSuiteSession))
            {
                var audSession = ConvertSuiteSession(sessionElm);
                if (audSession != null)
                    client.Sessions.AudSession.Add(audSession);
            }

            // Stored before returning, so GetDorrivoXml serializes this client.
            DorrivoClient = client;
            return client;
        }

        /// <summary>
        /// The client built last, as XML; empty before any client is built.
        /// </summary>
        public string GetDorrivoXml()
        {
            // Serializes and formats on every call; nothing is cached.
            return DorrivoClient == null ? string.Empty : Utilities.GetPrettyXml(DorrivoClient.Serialize());
        }

        /// <summary>
        /// Converts one SuiteSession element: pure tone (SuiteSoundAudiometry / SoundAudiometry),
        /// Stenger, speech, QuickSIN and BKB-SIN tests, and the audiometry and clinical session
        /// infos. The device data and settings come from the first test. Null gives null.
        /// </summary>
        public AudSession ConvertSuiteSession(XElement suiteSessionElm)
        {
            if (suiteSessionElm == null)
                return null;

            var creationDate = Utilities.DoParseDateTime(GetValue(suiteSessionElm, N.StrCreationDate));
            // A missing entity id gets a fresh GUID, as for the client. DeviceInfo, the transducer
            // list, settings and data are created here because the converters below write into
            // them without null checks.
            var audSession = new AudSession
            {
                SessionGuid = GetValue(suiteSessionElm, N.StrEntityId) ?? Guid.NewGuid().ToString(),
                CreatedDate = creationDate,
                DeviceInfo = new DeviceInfoType { Transducers = new TransducerListType() },
                AudSettings = new AudSessionAudSettings(),
                AudData = new AudSessionAudData()
            };

            // Elements searches all depths and includes the session element itself if it has the
            // name; the two pure-tone element names are merged into one list, suite-named tests
            // first.
            var toneTests = Elements(suiteSessionElm, N.StrSuiteSoundAudiometry).Concat(Elements(suiteSessionElm, N.StrSoundAudiometry)).ToList();
            var speechTests = Elements(suiteSessionElm, N.StrSpeech).ToList();
            var stengerTests = Elements(suiteSessionElm, N.StrStenger).ToList();
            var quickSinTests = Elements(suiteSessionElm, N.StrQuickSIN).ToList();
            var bkbTests = Elements(suiteSessionElm, N.StrBkbTest).ToList();

            // Device data and settings come from the first test in this order: tone, speech,
            // Stenger, QuickSIN, BKB. For example, a session holding only a QuickSIN and a BKB
            // test takes them from the QuickSIN element. With no tests they keep the values they
            // were created with.
            var firstTest = toneTests.Concat(speechTests).Concat(stengerTests).Concat(quickSinTests).Concat(bkbTests).FirstOrDefault();
            if (firstTest != null)
                ConvertDeviceAndSettings(firstTest, audSession);

            // Stenger tests alone still produce PureToneData, which then may hold nothing but the
            // Stenger result.
            if (toneTests.Any() || stengerTests.Any())
                audSession.AudData.PureToneData = ConvertPureTone(toneTests, stengerTests, audSession);

            if (speechTests.Any())
                audSession.AudData.SpeechData = ConvertSpeech(speechTests, audSession);

            if (quickSinTests.Any())
                audSession.AudData.QuickSinData = ConvertQuickSin(quickSinTests, audSession);

            if (bkbTests.Any())
                audSession.AudData.BkbSinData = ConvertBkbSin(bkbTests, audSession);

            // Runs even when the session has no tests, so the comment is always set, to an empty
            // string at least.
            ConvertSessionInfos(suiteSessionElm, audSession);
            return audSession;
        }

        #region Device, settings, session infos

        /// <summary>
        /// Missing text values become empty strings rather than null. The symbol set defaults to
        /// USA, and a missing or unparsable cohabit flag gives false. The bone output is forehead
        /// only when the calibration value parses as Forehead, and plain bone conductor otherwise.
        /// </summary>
        private static void ConvertDeviceAndSettings(XElement test, AudSession audSession)
        {
            audSession.DeviceInfo.DeviceName = GetValue(test, N.StrInstrumentDescription) ?? string.Empty;
            audSession.DeviceInfo.Serial = GetValue(test, N.StrInstrumentSerialNumber) ?? string.Empty;
            audSession.DeviceInfo.LastCalDate = Utilities.DoParseDateTime(GetValue(test, N.StrInstrumentCalibrationDate));

            audSession.AudSettings.Tester = GetValue(test, N.StrExaminerName) ?? string.Empty;
            audSession.AudSettings.SymbolSet = ParseEnum(GetValue(test, N.StrSymbolSet), SuiteSymbolSets.USA).ToShelbyAudSessionAudSettingsSymbolSet();
            audSession.AudSettings.AllowMaskedUnmaskedCohabit = ParseBool(GetValue(test, N.StrAllowMaskedUnmaskedCohabit));
            audSession.AudSettings.BCSignalOutput = ParseEnum(GetValue(test, N.StrBoneVibratorCalibration), SuiteBoneVibrator.Mastoid) == SuiteBoneVibrator.Forehead
                ? SignalOutputTypeDevice.BoneConductorForehead
                : SignalOutputTypeDevice.BoneConductor;
            audSession.AudData.Reliability = GetValue(test, N.StrReliability) ?? string.Empty;
        }

        private static void ConvertSessionInfos(XElement suiteSessionElm, AudSession audSession)
        {
            // Only the first AudiometrySessionInfo is read; without one, the PTA frequencies and
            // norm curves stay as AudSettings was created.
            var info = Elements(suiteSessionElm, N.StrAudiometrySessionInfo).FirstOrDefault();
            if (info != null)
            {
                audSession.AudSettings.PTAFrequenciesAC = ReadFrequencies(info.Element(N.StrPtaFrequenciesAc));
                audSession.AudSettings.PTAFrequenciesBC = ReadFrequencies(info.Element(N.StrPtaFrequenciesBc));
                audSession.AudSettings.SpeechNormCurves = new NormCurveType
                {
                    FFMultiCurve = ReadNormCurve(info.Element(N.StrFreeFieldMultiSyllabicNormCurve)),
                    FFSingleCurve = ReadNormCurve(info.Element(N.StrFreeFieldSingleSyllabicNormCurve)),
                    PhoneMultiCurve = ReadNormCurve(info.Element(N.StrPhoneMultiSyllabicNormCurve)),
                    PhoneSingleCurve = ReadNormCurve(info.Element(N.StrPhoneSingleSyllabicNormCurve))
                };
            }

            // Likewise only the first ClinicalSessionInfo counts.
            var clinical = Elements(suiteSessionElm, N.StrClinicalSessionInfo).FirstOrDefault();
            // Empty rather than null when the clinical info or its comments value is missing.
            audSession.AudData.Comment = (clinical == null ? null : GetValue(clinical, N.StrComments)) ?? string.Empty;
        }

        /// <summary>
        /// Each child element gives one frequency, from its value attribute or child, else its own
        /// text. The cast truncates the parsed double, e.g. 1500.7 gives 1500. A missing list gives
        /// an empty list.
        /// </summary>
        private static List<int> ReadFrequencies(XElement list)
        {
            return list == null
                ? new List<int>()
                : list.Elements().Select(e => (int)Utilities.DoParseToDouble(GetValue(e, N.StrValue) ?? e.Value)).ToList();
        }

        /// <summary>
        /// Only speech curve point children count. Each gives one intensity and percentage pair
        /// from its intensity-level and score values, unrounded. A missing list gives an empty
        /// list.
        /// </summary>
        private static List<NormCurveDataTypeXYData> ReadNormCurve(XElement list)
        {
            return list == null
                ? new List<NormCurveDataTypeXYData>()
                : list.Elements(N.StrSpeechCurvePoint).Select(e => new NormCurveDataTypeXYData
                {
                    Intensity = Utilities.DoParseToDouble(GetValue(e, N.StrIntensityLevel)),
                    Percentage = Utilities.DoParseToDouble(GetValue(e, N.StrScore))
                }).ToList();
        }

        /// <summary>
        /// One device transducer per transducer name and output; the first use of a name creates it.
        /// </summary>
        private static string GetTransducerGuid(AudSession audSession, string name, SignalOutputTypeDevice output)
        {
            // Without a transducer name the record gets a null transducer GUID and nothing is
            // added to the list.
            if (string.IsNullOrEmpty(name))
                return null;

            var type = ToTransducerType(output);
            var transducers = audSession.DeviceInfo.Transducers.Transducer;
            // A match needs both the name and the mapped type. The same name used under
            // InsertPhone and AirConductor gives two entries, Insert and Phone, while
            // BoneConductor and BoneConductorForehead both map to Bone and share one.
            var transducer = transducers.FirstOrDefault(t => t.Name == name && t.Type == type);
            if (transducer == null)
            {
                transducer = new TransducerListTypeTransducer { GUID = Guid.NewGuid().ToString(), Name = name, Type = type };
                transducers.Add(transducer);
            }

            return transducer.GUID;
        }

        private static TransducerType ToTransducerType(SignalOutputTypeDevice output)
        {
            switch (output)
            {
                case SignalOutputTypeDevice.AirConductor:
                    return TransducerType.Phone;
                case SignalOutputTypeDevice.InsertPhone:
                    return TransducerType.Insert;
                case SignalOutputTypeDevice.BoneConductor:
                case SignalOutputTypeDevice.BoneConductorForehead:
                    return TransducerType.Bone;
                case SignalOutputTypeDevice.FreeField:
                    return TransducerType.Speaker;
                // Any other output maps to Undefined, and such transducers are matched with each
                // other by name only.
                default:
                    return TransducerType.Undefined;
            }
        }

        #endregion

        #region Pure tone

        /// <summary>
        /// One PureToneTest per test type (from Purpose). Each suite test gives an unmasked and,
        /// when some of its points carry a masking level, a masked measurement condition. PTA and
        /// SII values of hearing-level tests are kept per ear; a Stenger test sets the Stenger result.
        /// </summary>
        private static PureToneData ConvertPureTone(List<XElement> toneTests, List<XElement> stengerTests, AudSession audSession)
        {
            var pureToneData = new PureToneData();
            // One counter for all tone tests of the session, so CreationIndex numbers points in
            // reading order across tests; e.g. three points in the first test and two in the
            // second get 0 to 4.
            var creationIndex = 0;

            foreach (var toneTest in toneTests)
            {
                // Purposes with no Shelby test type (TEN, Weber) are left out.
                var purpose = GetValue(toneTest, N.StrPurpose);
                // An empty or missing purpose is kept and treated as hearing level; only a
                // non-empty purpose that names no SuiteMeasurementType is skipped.
                if (!string.IsNullOrEmpty(purpose) && !Enum.TryParse(purpose, true, out SuiteMeasurementType _))
                    continue;

                var testType = ParseEnum(purpose, SuiteMeasurementType.HearingLevel).ToShelbyAudTestType();
                // Suite tests of the same type share one PureToneTest; e.g. a right-ear and a
                // left-ear hearing-level test land in the same test with separate conditions.
                var test = pureToneData.PureToneTest.FirstOrDefault(t => t.TestType == testType);
                if (test == null)
                {
                    test = new PureToneDataPureToneTest { TestType = testType };
                    pureToneData.PureToneTest.Add(test);
                }

                // Missing or unknown values default to right ear, air conduction and tone;
                // isWarbleTone comes from the signal-type mapping and selects FM presentation
                // below.
                var ear = ParseEnum(GetValue(toneTest, N.StrEar), SuiteEar.Right).ToShelbyEarSide();
                var output = ParseEnum(GetValue(toneTest, N.StrTransmissionMedium), SuiteConductionType.Air).ToShelbySignalOutputTypeDevice();
                var signalType = ParseEnum(GetValue(toneTest, N.StrSignalType), SuiteSignalType.Tone).ToShelbySignalTypeDevice(out var isWarbleTone);
                var maskingSignal = GetValue(toneTest, N.StrMaskingSignalType);
                var createDate = Utilities.DoParseDateTime(GetValue(toneTest, N.StrCreationDate));

                // At most one unmasked and one masked condition per suite test. Each is made at
                // the first point that needs it, so a test with no masked points adds only the
                // unmasked one, and a test with no points adds none.
                AudMeasConditionsRecord unmasked = null;
                AudMeasConditionsRecord masked = null;
                foreach (var detail in toneTest.Descendants(N.StrTestDetail))
                {
                    var maskingLevel = GetValue(detail, N.StrMaskingEarThreshold);
                    // A point counts as masked whenever it has a non-empty masking-ear threshold
                    // value.
                    var isMasked = !string.IsNullOrEmpty(maskingLevel);
                    var condition = isMasked ? masked : unmasked;
                    if (condition == null)
                    {
                        condition = new AudMeasConditionsRecord
                        {
                            GUID = Guid.NewGuid().ToString(),
                            EarSide = ear,
                            StimulusSignalType = signalType,
                            StimulusSignalPresentationType = isWarbleTone ? SignalPresentationType.FM : SignalPresentationType.Steady,
                            StimulusSignalOutput = output,
                            HearingCondition = ParseEnum(GetValue(toneTest, N.StrAssist), SuiteAssist.Unaided).ToShelbyHearingConditionDevice(),
                            TestType = testType
                        };
                        if (isMasked)
                        {
                            // Masking defaults to narrowband noise when the signal type does not
                            // parse. It is delivered over free field when the test is, and over
                            // air otherwise whatever the test's output, e.g. a bone test is masked
                            // by air.
                            condition.MaskingSignalType = ParseEnum(maskingSignal, SuiteSignalType.NarrowbandNoise).ToShelbySignalTypeDevice(out _);
                            condition.MaskingSignalTypeSpecified = true;
                            condition.MaskingSignalOutput = output == SignalOutputTypeDevice.FreeField ? output : SignalOutputTypeDevice.AirConductor;
                            condition.MaskingSignalOutputSpecified = true;
                            masked = condition;
                        }
                        else
                        {
                            unmasked = condition;
                        }

                        // Added as soon as it is created, so its GUID is already in the test when
                        // the points refer to it.
                        test.AudMeasurementConditions.Add(condition);
                    }

                    // Frequency and level use Math.Round's default banker's rounding, e.g. 2.5
                    // gives 2 and 3.5 gives 4. A missing completion status counts as successful,
                    // and every point carries the test's creation date.
                    var point = new AudTonePointRecord
                    {
                        AudMeasConditionGUID = condition.GUID,
                        CreationIndex = creationIndex++,
                        CreateDate = createDate,
                        StimulusFrequency = (int)Math.Round(Utilities.DoParseToDouble(GetValue(detail, N.StrFrequency))),
                        StimulusLevel = (int)Math.Round(Utilities.DoParseToDouble(GetValue(detail, N.StrTestEarThreshold))),
                        TonePointStatus = ParseEnum(GetValue(detail, N.StrCompletionStatus), SuiteCompletionStatus.Successful).ToShelbyPointStatus(),
                        TransducerGuid = GetTransducerGuid(audSession, GetValue(detail, N.StrTransducer), output)
                    };
                    if (isMasked)
                    {
                        // The masking frequency copies the stimulus frequency, and the masking ear
                        // is the other ear: a right-ear test masks left, and a test for both ears
                        // also gets Left.
                        point.MaskingLevel = (int)Math.Round(Utilities.DoParseToDouble(maskingLevel));
                        point.MaskingLevelSpecified = true;
                        point.MaskingFrequency = point.StimulusFrequency;
                        point.MaskingFrequencySpecified = true;
                        point.MaskingEarSide = ear == EarSide.Left ? EarSide.Right : EarSide.Left;
                        point.MaskingEarSideSpecified = true;
                    }

                    test.AudTonePoint.Add(point);
                }

                // PTA and SII are kept only for hearing-level tests on a single ear, and SII only
                // for air conduction. Values are not merged, so two such air tests for the same
                // ear add two PTA entries.
                if (testType == AudTestType.HL && ear != EarSide.Both)
                {
                    var pta = GetValue(toneTest, N.StrPureToneAverage);
                    if (!string.IsNullOrEmpty(pta))
                        pureToneData.PTAs.Add(new PtaData { EarSide = ear, StimulusSignalOutput = output, PtaValue = Utilities.DoParseToDouble(pta) });

                    var sii = GetValue(toneTest, N.StrSII);
                    if (!string.IsNullOrEmpty(sii) && output == SignalOutputTypeDevice.AirConductor)
                        pureToneData.SIIs.Add(new SiiData { EarSide = ear, SiiValue = Utilities.DoParseToDouble(sii) });
                }
            }

            // Only the first Stenger test with a non-empty value counts; without one,
            // StengerSpecified stays false.
            var stenger = stengerTests.Select(e => GetValue(e, N.StrStenger)).FirstOrDefault(v => !string.IsNullOrEmpty(v));
            if (stenger != null)
            {
                // A value that does not parse counts as Negative.
                pureToneData.Stenger = ParseEnum(stenger, SuiteStenger.Negative).ToShelbyStengerType();
                pureToneData.StengerSpecified = true;
            }

            return pureToneData;
        }

        #endregion

        #region Speech

        /// <summary>
        /// One SpeechTest per speech test type (from SpeechMeasurement); each speech measure gives
        /// one measurement condition, its curve record and its points.
        /// </summary>
        private static SpeechData ConvertSpeech(List<XElement> speechTests, AudSession audSession)
        {
            var speechData = new SpeechData();
            foreach (var speech in speechTests)
            {
                // A Stenger value on any speech test sets the speech Stenger result, and a later
                // test overwrites an earlier one.
                var stenger = GetValue(speech, N.StrStenger);
                if (!string.IsNullOrEmpty(stenger))
                {
                    speechData.Stenger = ParseEnum(stenger, SuiteStenger.Negative).ToShelbyStengerType();
                    speechData.StengerSpecified = true;
                }

                var createDate = Utilities.DoParseDateTime(GetValue(speech, N.StrCreationDate));
                foreach (var measure in speech.Descendants(N.StrSpeechMeasure))
                {
                    // A missing or unknown measurement counts as SRT, and measures of one type
                    // from different suite tests share one SpeechTest.
                    var testType = ParseEnum(GetValue(measure, N.StrSpeechMeasurement), SuiteSpeechMeasurement.SRT).ToShelbySpeechTestType();
                    var test = speechData.SpeechTest.FirstOrDefault(t => t.TestType == testType);
                    if (test == null)
                    {
                        test = new SpeechDataSpeechTest { TestType = testType };
                        speechData.SpeechTest.Add(test);
                    }

                    var output = ParseEnum(GetValue(measure, N.StrConductionType), SuiteConductionType.Air).ToShelbySignalOutputTypeDevice();
                    // Unlike pure tone, each measure gets its own condition. The speech type
                    // combines the material and syllabic values, defaulting to words and multiple.
                    // The binaural flag is always marked specified and is false when missing.
                    var condition = new SpeechMeasConditionsRecord
                    {
                        GUID = Guid.NewGuid().ToString(),
                        EarSide = ParseEnum(GetValue(measure, N.StrEar), SuiteEar.Right).ToShelbyEarSide(),
                        StimulusSignalType = ParseEnum(GetValue(measure, N.StrSignal), SuiteSignalType.Recorded).ToShelbySignalTypeDevice(out _),
                        StimulusSignalOutput = output,
                        HearingCondition = ParseEnum(GetValue(measure, N.StrAssist), SuiteAssist.Unaided).ToShelbyHearingConditionDevice(),
                        SpeechType = ParseEnum(GetValue(measure, N.StrSpeechMaterialType), SuiteSpeechMaterial.Words)
                            .ToShelbySpeechType(ParseEnum(GetValue(measure, N.StrSyllabicMaterialType), SuiteSyllabic.Multiple)),
                        DualChannelBilateralStimulus = ParseBool(GetValue(measure, N.StrIsBinaural)),
                        DualChannelBilateralStimulusSpecified = true
                    };
                    var maskingSignal = GetValue(measure, N.StrMaskingSignal);
                    // Masking is described only when a masking signal is named, defaulting to
                    // speech noise when it does not parse; the output follows the same
                    // free-field-or-air rule as pure tone.
                    if (!string.IsNullOrEmpty(maskingSignal))
                    {
                        condition.MaskingSignalType = ParseEnum(maskingSignal, SuiteSignalType.SpeechNoise).ToShelbySignalTypeDevice(out _);
                        condition.MaskingSignalTypeSpecified = true;
                        condition.MaskingSignalOutput = output == SignalOutputTypeDevice.FreeField ? output : SignalOutputTypeDevice.AirConductor;
                        condition.MaskingSignalOutputSpecified = true;
                    }

                    test.SpeechMeasurementConditions.Add(condition);
                    // One curve record per measure, its three values rounded like the points;
                    // missing values go through the same parser as present ones.
                    test.SpeechResultCurve.Add(new SpeechCurveRecord
                    {
                        SpeechMeasConditionGUID = condition.GUID,
                        PbMax = (int)Math.Round(Utilities.DoParseToDouble(GetValue(measure, N.StrMaximumIntensityLevel))),
                        PbMin = (int)Math.Round(Utilities.DoParseToDouble(GetValue(measure, N.StrMinimumIntensityLevel))),
                        RollOverIndex = (int)Math.Round(Utilities.DoParseToDouble(GetValue(measure, N.StrRolloverIndex)))
                    });

                    // Looked up once per measure, so all of its points share the same transducer.
                    var transducerGuid = GetTransducerGuid(audSession, GetValue(measure, N.StrTransducer), output);
                    foreach (var speechPoint in measure.Descendants(N.StrSpeechPoint))
                    {
                        // Points carry the speech test's creation date, and a missing status
                        // counts as successful.
                        var point = new SpeechPointsRecord
                        {
                            SpeechMeasConditionGUID = condition.GUID,
                            CreateDate = createDate,
                            StimulusLevel = (int)Math.Round(Utilities.DoParseToDouble(GetValue(speechPoint, N.StrIntensityLevel))),
                            ScorePercent = (int)Math.Round(Utilities.DoParseToDouble(GetValue(speechPoint, N.StrScore))),
                            SpeechPointStatus = ParseEnum(GetValue(speechPoint, N.StrStatus), SuiteCompletionStatus.Successful).ToShelbyPointStatus(),
                            TransducerGuid = transducerGuid
                        };
                        var maskingLevel = GetValue(speechPoint, N.StrIntensityMaskingLevel);
                        // Only points with a masking level get one; speech points never get a
                        // masking frequency or ear.
                        if (!string.IsNullOrEmpty(maskingLevel))
                        {
                            point.MaskingLevel = (int)Math.Round(Utilities.DoParseToDouble(maskingLevel));
                            point.MaskingLevelSpecified = true;
                        }

                        // A word-list name becomes a single track entry; points without one have
                        // no track.
                        var wordlist = GetValue(speechPoint, N.StrWordlistName);
                        if (!string.IsNullOrEmpty(wordlist))
                            point.Track.Add(new SpeechPointsRecordTrack { WordlistName = wordlist });

                        test.SpeechResultPoint.Add(point);
                    }
                }
            }

            return speechData;
        }

        #endregion

        #region QuickSIN and BKB-SIN

        private static QuickSinData ConvertQuickSin(List<XElement> quickSinTests, AudSession audSession)
        {
            // CalculatedData is created once for all QuickSIN tests, so it ends up with the groups
            // read last.
            var quickSinData = new QuickSinData { CalculatedData = new QuickSinDataCalculatedData() };
            foreach (var quickSin in quickSinTests)
            {
                var createDate = Utilities.DoParseDateTime(GetValue(quickSin, N.StrCreationDate));
                foreach (var measured in quickSin.Descendants(N.StrQuickSinMeasured))
                {
                    // Transducers here are always registered as air-conducted, so a name also used
                    // by an air-conducted pure-tone point shares its entry. GroupID is truncated
                    // to int, and intensity is rounded.
                    quickSinData.QuickSinTest.Add(new QuickSinDataQuickSinTest
                    {
                        EarSide = ParseEnum(GetValue(measured, N.StrEarSide), SuiteEar.Right).ToShelbyEarSide(),
                        GroupID = (int)Utilities.DoParseToDouble(GetValue(measured, N.StrGroupID)),
                        SNRLoss = Utilities.DoParseToDouble(GetValue(measured, N.StrTotalSNR)),
                        SNR50 = Utilities.DoParseToDouble(GetValue(measured, N.StrSnr50)),
                        Intensity = (int)Math.Round(Utilities.DoParseToDouble(GetValue(measured, N.StrIntensityHl))),
                        SentenceType = ParseEnum(GetValue(measured, N.StrSentenceType), SuiteSentenceType.Basic).ToShelbySentenceType(),
                        TransducerGuid = GetTransducerGuid(audSession, GetValue(measured, N.StrTransducerType), SignalOutputTypeDevice.AirConductor),
                        Track = new SinTrackData { WordlistName = GetValue(measured, N.StrWordList) ?? string.Empty },
                        CreateDate = createDate
                    });
                }

                // A test without a group element keeps the group read from an earlier test; a
                // group that is present replaces the earlier one whole, with no merging.
                quickSinData.CalculatedData.Group1 = ReadQuickSinGroup(quickSin.Element(N.StrGroup1)) ?? quickSinData.CalculatedData.Group1;
                quickSinData.CalculatedData.Group2 = ReadQuickSinGroup(quickSin.Element(N.StrGroup2)) ?? quickSinData.CalculatedData.Group2;
            }

            return quickSinData;
        }

        /// <summary>
        /// The SNR loss averages of each ear (RightEar, LeftEar, BothEars) per sentence type.
        /// </summary>
        private static QuickSinGroup ReadQuickSinGroup(XElement groupElm)
        {
            // Null lets the caller keep the group it already has.
            if (groupElm == null)
                return null;

            var group = new QuickSinGroup();
            // Ears missing from the group are skipped, and each ear found adds up to three
            // averages, one per sentence type; FindValue looks at the ear element and everything
            // below it.
            foreach (var ear in EarElements(groupElm))
            {
                AddAverage(group.Basic, ear.Key, FindValue(ear.Value, N.StrBasicSNRLossAvg));
                AddAverage(group.Hfe, ear.Key, FindValue(ear.Value, N.StrHfeSNRLossAvg));
                AddAverage(group.HfeLp, ear.Key, FindValue(ear.Value, N.StrHfeLpSNRLossAvg));
            }

            return group;
        }

        private static BkbSinData ConvertBkbSin(List<XElement> bkbTests, AudSession audSession)
        {
            var bkbSinData = new BkbSinData { CalculatedData = new BkbSinDataCalculatedData() };
            foreach (var bkb in bkbTests)
            {
                // The last BKB test that has an age group sets it; without any, it stays as the
                // data object was created.
                var ageGroup = GetValue(bkb, N.StrAgeGroup);
                if (!string.IsNullOrEmpty(ageGroup))
                    bkbSinData.AgeGroup = ParseEnum(ageGroup, SuiteAgeGroup.Adult).ToShelbyBkbSinDataAgeGroup();

                var createDate = Utilities.DoParseDateTime(GetValue(bkb, N.StrCreationDate));
                foreach (var measured in bkb.Descendants(N.StrBkbMeasured))
                {
                    bkbSinData.BkbSinTest.Add(new BkbSinDataBkbSinTest
                    {
                        EarSide = ParseEnum(GetValue(measured, N.StrEarSide), SuiteEar.Right).ToShelbyEarSide(),
                        GroupID = (int)Utilities.DoParseToDouble(GetValue(measured, N.StrGroupID)),
                        SNRLoss = Utilities.DoParseToDouble(GetValue(measured, N.StrTotalSNR)),
                        SNR50 = Utilities.DoParseToDouble(GetValue(measured, N.StrSnr50)),
                        Intensity = (int)Math.Round(Utilities.DoParseToDouble(GetValue(measured, N.StrIntensityHl))),
                        TransducerGuid = GetTransducerGuid(audSession, GetValue(measured, N.StrTransducerType), SignalOutputTypeDevice.AirConductor),
                        Track = new SinTrackData { WordlistName = GetValue(measured, N.StrWordList) ?? string.Empty },
                        CreateDate = createDate
                    });
                }

                // Each group that is present replaces the one read before, and an absent one
                // leaves it, as for QuickSIN.
                var group1 = bkb.Element(N.StrGroup1);
                if (group1 != null)
                    bkbSinData.CalculatedData.Group1 = ReadBkbGroup(group1);
                var group2 = bkb.Element(N.StrGroup2);
                if (group2 != null)
                    bkbSinData.CalculatedData.Group2 = ReadBkbGroup(group2);
            }

            return bkbSinData;
        }

        /// <summary>
        /// The per-ear SNR loss averages of a BKB group (Group1 or Group2: RightSnrLossAverage,
        /// LeftSnrLossAverage, BothSnrLossAverage of its calculated values).
        /// </summary>
        private static List<BqDataPoint> ReadBkbGroup(XElement groupElm)
        {
            // Values come from the group element or anything below it, first match winning;
            // missing values add no point, so the list can be empty.
            var points = new List<BqDataPoint>();
            AddAverage(points, EarSide.Right, FindValue(groupElm, N.StrRightSnrLossAverage));
            AddAverage(points, EarSide.Left, FindValue(groupElm, N.StrLeftSnrLossAverage));
            AddAverage(points, EarSide.Both, FindValue(groupElm, N.StrBothSnrLossAverage));
            return points;
        }

        private static IEnumerable<KeyValuePair<EarSide, XElement>> EarElements(XElement groupElm)
        {
            // Fixed order of right, left, both, which is the order of the averages in each
            // sentence-type list.
            var ears = new[]
            {
                new KeyValuePair<EarSide, string>(EarSide.Right, N.StrRightEar),
                new KeyValuePair<EarSide, string>(EarSide.Left, N.StrLeftEar),
                new KeyValuePair<EarSide, string>(EarSide.Both, N.StrBothEars)
            };
            foreach (var ear in ears)
            {
                // Only the first element with each ear name below the group is used.
                var earElm = groupElm.Descendants(ear.Value).FirstOrDefault();
                if (earElm != null)
                    yield return new KeyValuePair<EarSide, XElement>(ear.Key, earElm);
            }
        }

        private static void AddAverage(List<BqDataPoint> points, EarSide earSide, string value)
        {
            // Empty or missing values add nothing, so the lists hold only the ears that have a
            // value.
            if (!string.IsNullOrEmpty(value))
                points.Add(new BqDataPoint { EarSide = earSide, SNRLossAvg = Utilities.DoParseToDouble(value) });
        }

        #endregion

        #region XML reading

        /// <summary>
        /// The elements of that name below the element, or the element itself when it has that name.
        /// </summary>
        private static IEnumerable<XElement> Elements(XElement scope, string name)
        {
            // Searches all depths in document order, so a test nested anywhere in the session is
            // found.
            return scope.DescendantsAndSelf(name);
        }

        /// <summary>
        /// The attribute of that name, else the value of the child element of that name; null when
        /// neither is there.
        /// </summary>
        private static string GetValue(XElement element, string name)
        {
            // An attribute wins even when empty: an empty attribute gives an empty string, not the
            // child element's value.
            return element.Attribute(name)?.Value ?? element.Element(name)?.Value;
        }

        /// <summary>
        /// The first attribute of that name on the element or below it (a nested value such as a
        /// group's ear values).
        /// </summary>
        private static string FindValue(XElement element, string name)
        {
            // Looks in document order with the element itself first; an empty attribute value
            // still counts as found.
            return element.DescendantsAndSelf().Select(e => e.Attribute(name)?.Value).FirstOrDefault(v => v != null);
        }

        /// <summary>
        /// A patient value found on the patient element or on the demographics below it, but not
        /// inside its sessions.
        /// </summary>
        private static string FindPatientValue(XElement patient, string name)
        {
            // Below the patient element only attributes count. Anything inside a SuiteSession is
            // skipped, so a session's entity id or creation values are never taken for the
            // patient's.
            return GetValue(patient, name) ??
                   patient.Descendants()
                          .Where(e => !e.AncestorsAndSelf(N.StrSuiteSession).Any())
                          .Select(e => e.Attribute(name)?.Value)
                          .FirstOrDefault(v => v != null);
        }

        private static T ParseEnum<T>(string value, T defaultValue) where T : struct
        {
            // Case-insensitive, and empty or unknown text gives the default. Enum.TryParse also
            // accepts numeric text, so "7" parses even when no member has the value 7.
            return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out T result) ? result : defaultValue;
        }

        private static bool ParseBool(string value)
        {
            // Only text that parses as true, in any letter case, gives true; null, empty, "1" or
            // anything else gives false.
            return bool.TryParse(value, out var result) && result;
        }

        #endregion
    }
}
