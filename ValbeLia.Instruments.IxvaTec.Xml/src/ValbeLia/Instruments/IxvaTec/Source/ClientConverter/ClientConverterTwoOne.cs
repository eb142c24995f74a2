/*
 * Turns one client XML element into a TestBattery of audiometry results, session info, patient
 * demographics and a session Guid. Convert deserializes the element into a Client with
 * XmlSerializer, keeps the raw AutomatedAudiometry child in an instance field, then builds each
 * part of the battery from the first AudSession only. Audiometries come from two sources in a
 * fixed order: the typed AudData sections first, then the automated audiometry XML handed to
 * AudData2Converter. Results that report IsEmpty are dropped, and the rest are stamped with the
 * same device and session details. Model values are translated through static tuple tables that
 * are searched in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml;
using EvnoVik;
using ConductionType = ValbeLia.GaldaLin.Domain.Model.ConductionType;
using EarSide = EvnoVik.EarSide;
using SignalOutputType = ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry.SignalOutputType;

namespace ValbeLia.Instruments.IxvaTec.Source.ClientConverter
{
    /// <summary>
    /// Holds state between the steps of Convert: _automatedAudiometry is overwritten on every call
    /// and read later in the same call, so concurrent Convert calls on one instance would share
    /// that field.
    /// </summary>
    public class ClientConverterTwoOne : IClientConverter
    {
        /// <summary>
        /// Maps device output to conduction type. AirConductor and InsertPhone both map to Air,
        /// while NoSignalOutput and Unknown map to null, so a pure-tone result for those outputs
        /// gets a null TransmissionMedium.
        /// </summary>
        private static readonly Tuple<SignalOutputTypeDevice, ConductionType>[] ConductionTypeMapper = new[]
        {
            new Tuple<SignalOutputTypeDevice, ConductionType>(SignalOutputTypeDevice.AirConductor, ConductionType.Air),
            new Tuple<SignalOutputTypeDevice, ConductionType>(SignalOutputTypeDevice.BoneConductor, ConductionType.Bone),
            new Tuple<SignalOutputTypeDevice, ConductionType>(SignalOutputTypeDevice.BoneConductorForehead, ConductionType.Forehead),
            new Tuple<SignalOutputTypeDevice, ConductionType>(SignalOutputTypeDevice.FreeField, ConductionType.SoundField),
            new Tuple<SignalOutputTypeDevice, ConductionType>(SignalOutputTypeDevice.InsertPhone, ConductionType.Air),
            new Tuple<SignalOutputTypeDevice, ConductionType>(SignalOutputTypeDevice.NoSignalOutput, null),
            new Tuple<SignalOutputTypeDevice, ConductionType>(SignalOutputTypeDevice.Unknown, null)
        };

        /// <summary>
        /// Ear side lookup used for ACT channels, speech measurement conditions and pure-tone
        /// conditions; an EarSide value not listed yields the default Ear.
        /// </summary>
        private static readonly Tuple<EarSide, Ear>[] EarSideMapper = new[]
        {
            new Tuple<EarSide, Ear>(EarSide.Both, Ear.Both),
            new Tuple<EarSide, Ear>(EarSide.Left, Ear.Left),
            new Tuple<EarSide, Ear>(EarSide.Right, Ear.Right)
        };

        private static readonly Tuple<GenderType, Gender>[] GenderMapper = new[]
        {
            new Tuple<GenderType, Gender>(GenderType.Female, Gender.Female),
            new Tuple<GenderType, Gender>(GenderType.Male, Gender.Male),
            new Tuple<GenderType, Gender>(GenderType.Unknown, Gender.Unknown),
            new Tuple<GenderType, Gender>(GenderType.Unspecified, Gender.Unspecified)
        };

        /// <summary>
        /// StengerType.False maps to null. ConvertPureToneStenger treats null as no Stenger test,
        /// while a Speech result simply carries the null.
        /// </summary>
        private static readonly Tuple<StengerType, Stenger>[] StengerMapper = new[]
        {
            new Tuple<StengerType, Stenger>(EvnoVik.StengerType.False, null),
            new Tuple<StengerType, Stenger>(EvnoVik.StengerType.Minus, Stenger.Negative),
            new Tuple<StengerType, Stenger>(EvnoVik.StengerType.Plus, Stenger.Positive)
        };

        /// <summary>
        /// Maps frequency range to pure-tone test type: China and Standard both give
        /// PureToneHighFrequency, and Low gives PureToneLowFrequency. Any other range yields the
        /// default TestType.
        /// </summary>
        private static readonly Tuple<AudSessionAudSettingsFrequencyRange, TestType>[] TestTypeMapper = new[]
        {
            new Tuple<AudSessionAudSettingsFrequencyRange, TestType>(AudSessionAudSettingsFrequencyRange.China, TestType.PureToneHighFrequency),
            new Tuple<AudSessionAudSettingsFrequencyRange, TestType>(AudSessionAudSettingsFrequencyRange.Standard, TestType.PureToneHighFrequency),
            new Tuple<AudSessionAudSettingsFrequencyRange, TestType>(AudSessionAudSettingsFrequencyRange.Low, TestType.PureToneLowFrequency)
        };

        /// <summary>
        /// Maps a speech test code to a measurement kind, applied to every measurement condition of
        /// that speech test.
        /// </summary>
        private static readonly Tuple<SpeechTestType, SpeechMeasurement>[] SpeechMeasurementMapper = new[]
        {
            new Tuple<SpeechTestType, SpeechMeasurement>(SpeechTestType.MCL, SpeechMeasurement.MostComfortableListening),
            new Tuple<SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.SDT, SpeechMeasurement.SpeechDetectionThreshold),
            new Tuple<SpeechTestType, SpeechMeasurement>(SpeechTestType.SRS, SpeechMeasurement.SentenceRecognitionScore),
            new Tuple<SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.SRT, SpeechMeasurement.SpeechReceptionThreshold),
            new Tuple<SpeechTestType, SpeechMeasurement>(SpeechTestType.UCL, SpeechMeasurement.UncomfortableListening),
            new Tuple<SpeechTestType, SpeechMeasurement>(SpeechTestType.WRS, SpeechMeasurement.WordRecognitionScore)
        };

        /// <summary>
        /// One-to-one device output lookup, used only for the two ACT channels; unlike
        /// ConductionTypeMapper it keeps InsertPhone, NoSignalOutput and Unknown distinct.
        /// </summary>
        private static readonly Tuple<SignalOutputTypeDevice, SignalOutputType>[] SignalOutputMapper = new[]
        {
            new Tuple<SignalOutputTypeDevice, SignalOutputType>(EvnoVik.SignalOutputTypeDevice.AirConductor, SignalOutputType.AirConductor),
            new Tuple<SignalOutputTypeDevice, SignalOutputType>(EvnoVik.SignalOutputTypeDevice.BoneConductor, SignalOutputType.BoneConductor),
            new Tuple<SignalOutputTypeDevice, SignalOutputType>(EvnoVik.SignalOutputTypeDevice.BoneConductorForehead, SignalOutputType.BoneConductorForehead),
            new Tuple<SignalOutputTypeDevice, SignalOutputType>(EvnoVik.SignalOutputTypeDevice.FreeField, SignalOutputType.FreeField),
            new Tuple<SignalOutputTypeDevice, SignalOutputType>(EvnoVik.SignalOutputTypeDevice.InsertPhone, SignalOutputType.InsertPhone),
            new Tuple<SignalOutputTypeDevice, SignalOutputType>(EvnoVik.SignalOutputTypeDevice.NoSignalOutput, SignalOutputType.NoSignalOutput),
            new Tuple<SignalOutputTypeDevice, SignalOutputType>(EvnoVik.SignalOutputTypeDevice.Unknown, SignalOutputType.Unknown)
        };

        /// <summary>
        /// Applied to every kept audiometry from the first session's AudSettings; a symbol set not
        /// listed yields the default SymbolSets.
        /// </summary>
        private static readonly Tuple<AudSessionAudSettingsSymbolSet, SymbolSets>[] SymbolSetMapper = new[]
        {
            new Tuple<AudSessionAudSettingsSymbolSet, SymbolSets>(AudSessionAudSettingsSymbolSet.Australia, SymbolSets.Australia),
            new Tuple<AudSessionAudSettingsSymbolSet, SymbolSets>(AudSessionAudSettingsSymbolSet.China, SymbolSets.China),
            new Tuple<AudSessionAudSettingsSymbolSet, SymbolSets>(AudSessionAudSettingsSymbolSet.HongKong, SymbolSets.HongKong),
            new Tuple<AudSessionAudSettingsSymbolSet, SymbolSets>(AudSessionAudSettingsSymbolSet.Israel, SymbolSets.Israel),
            new Tuple<AudSessionAudSettingsSymbolSet, SymbolSets>(AudSessionAudSettingsSymbolSet.UK, SymbolSets.UK),
            new Tuple<AudSessionAudSettingsSymbolSet, SymbolSets>(AudSessionAudSettingsSymbolSet.USA, SymbolSets.USA)
        };

        /// <summary>
        /// Requires a four-digit year, two-digit month and two-digit day separated by hyphens. Any
        /// other layout makes ParseExact in ConvertDateOfBirth throw a FormatException.
        /// </summary>
        private const string DateOfBirthFormat = "yyyy-MM-dd";
        /// <summary>
        /// Device names are compared with string.Equals in ConvertOriginatingAudiometer, which is
        /// an exact, case-sensitive ordinal match.
        /// </summary>
        private const string Pello = "Pello";
        private const string AudioStarPro = "AudioStar Pro";
        /// <summary>
        /// Raw AutomatedAudiometry element of the client currently being converted, or null.
        /// Convert sets it before ConvertAudiometries reads it.
        /// </summary>
        private XElement _automatedAudiometry;

        /// <summary>
        /// Each part of the battery is read from the first AudSession of the deserialized client.
        /// Audiometries must be built after the automated element is stored, because
        /// ConvertAudiometries depends on the field.
        /// </summary>
        public TestBattery<Audiometry> Convert(XElement xmlClient)
        {
            var serializer = new XmlSerializer(typeof(Client));
            // XmlSerializer throws InvalidOperationException when the element does not match the
            // Client shape.
            var client = (Client)serializer.Deserialize(xmlClient.CreateReader());
            // Must run before ConvertAudiometries, which passes this field on to
            // ConvertAutomatedAudiometry.
            _automatedAudiometry = GetAssignAutomatedAudiometryElement(client, xmlClient);
            var audiometries = ConvertAudiometries(client);
            var sessionInfo = ConvertSessionInfo(client);
            var patientDemographics = ConvertPatientDemographics(client);
            var sessionGuid = ConvertSessionGuid(client);

            return new TestBattery<Audiometry>(audiometries, sessionInfo, patientDemographics, sessionGuid);
        }

        /// <summary>
        /// Returns the raw XML rather than the deserialized object, because AudData2Converter takes
        /// an XElement. It returns null when the first session has no automated data flag, or when
        /// its AutomatedAudiometry reports HasData false. A null AutomatedAudiometry object does
        /// not stop the lookup, because null compared with false is false.
        /// </summary>
        private XElement GetAssignAutomatedAudiometryElement(Client client, XContainer xElement)
        {
            if (!client.Sessions.AudSession.First().HasAutomatedAudiometryData)
                return null;

            if (client.Sessions.AudSession.First().AutomatedAudiometry?.HasData == false)
                return null;

            // Element picks the first matching child at each level, so this reads the first
            // AudSession in the XML, in line with the First() calls on the typed model.
            return
                xElement.Element("Sessions")
                    .Element("AudSession")
                    .Element("AutomatedAudiometry");
        }

        /// <summary>
        /// Builds the list from AudData sections first and appends automated results after them. It
        /// then removes empty entries and copies the same device and session details onto every
        /// entry that remains.
        /// </summary>
        private IEnumerable<Audiometry> ConvertAudiometries(Client client)
        {
            var audSession = client.Sessions.AudSession.First();
            var audData = audSession.AudData;
            var audiometries = new List<Audiometry>();
            ConvertAudDataAudiometries(audData, client, audiometries);
            ConvertAutomatedAudiometry(client, _automatedAudiometry, audiometries);
            var originatingAudiometer = ConvertOriginatingAudiometer(client.Sessions.AudSession.First());

            // Empty results are dropped before the details are stamped, so only audiometries with
            // content receive them.
            audiometries.RemoveAll(a => a.IsEmpty);

            foreach (var audiometry in audiometries)
            {
                // Every remaining audiometry, from either source, gets the same audiometer type,
                // serial, calibration date, reliability, examiner and symbol set.
                audiometry.OriginatingAudiometer = originatingAudiometer;
                audiometry.InstrumentSerialNumber = new ShortText(audSession.DeviceInfo.Serial);
                // The description is the text of the AudiometerType chosen by
                // ConvertOriginatingAudiometer.
                audiometry.InstrumentDescription = new ShortText(originatingAudiometer.ToString());
                audiometry.InstrumentCalibrationDate = audSession.DeviceInfo.LastCalDate;
                // Reliability and ExaminerName fall back to empty strings when AudData or the
                // tester value is absent.
                audiometry.Reliability = audData?.Reliability ?? string.Empty;
                audiometry.ExaminerName = client.Sessions?.AudSession?.First().AudSettings?.Tester ?? string.Empty;
                audiometry.SymbolSet = ConvertSymbolSet(audSession.AudSettings.SymbolSet);
            }

            return audiometries;
        }

        /// <summary>
        /// Chooses the audiometer from the device name and the automated-data flag. Pello with
        /// automated data gives Pello, and Pello without it gives Pello2. AudioStar Pro with
        /// automated data gives Audiostar. AudioStar Pro without automated data, and every other
        /// name, fall through to AudioStarPro2.
        /// </summary>
        private AudiometerType ConvertOriginatingAudiometer(AudSession audSession)
        {
            var deviceName = audSession.DeviceInfo.DeviceName;
            if (deviceName.Equals(Pello) && audSession.HasAutomatedAudiometryData)
            {
                return AudiometerType.Pello;
            }

            if (deviceName.Equals(Pello) && !audSession.HasAutomatedAudiometryData)
            {
                return AudiometerType.Pello2;
            }

            if (deviceName.Equals(AudioStarPro) && audSession.HasAutomatedAudiometryData)
            {
                return AudiometerType.Audiostar;
            }

            return AudiometerType.AudioStarPro2;
        }

        /// <summary>
        /// Appends one group per AudData section that is present, in the order ACT, BkbSin,
        /// QuickSin, pure tone, speech. Each helper reads its section again from client rather than
        /// from audData. Because the list starts empty here, the IsFromAmtas loop below only
        /// reaches entries added by this method.
        /// </summary>
        private void ConvertAudDataAudiometries(AudSessionAudData audData, Client client, List<Audiometry> audiometries)
        {
            if (audData == null)
            {
                return;
            }

            if (audData.ACTData != null)
            {
                audiometries.AddRange(ConvertActTest(client));
            }

            if (audData.BkbSinData != null)
            {
                audiometries.AddRange(ConvertBkbSinTest(client));
            }

            if (audData.QuickSinData != null)
            {
                audiometries.AddRange(ConvertQuickSinTest(client));
            }

            if (audData.PureToneData != null)
            {
                audiometries.AddRange(ConvertPureToneAudiometry(client));
            }

            if (audData.SpeechData != null)
            {
                audiometries.AddRange(ConvertSpeechTest(client));
            }

            //Automated audiometries will be appended elsewhere and we can safely say from our own data
            foreach (var audiometry in audiometries)
            {
                audiometry.IsFromAmtas = false;
            }
        }

        /// <summary>
        /// Does nothing when no element was stored or the element has no child elements. Otherwise
        /// the results from AudData2Converter are appended after the AudData ones, and the
        /// IsFromAmtas loop in ConvertAudDataAudiometries does not touch them.
        /// </summary>
        private void ConvertAutomatedAudiometry(Client client, XElement automatedAudiometry, List<Audiometry> audiometries)
        {
            if (automatedAudiometry == null)
                return;

            if (!automatedAudiometry.HasElements)
                return;

            audiometries.AddRange(AudData2Converter.ExtractAutomatedAudiometry(automatedAudiometry));
        }

        /// <summary>
        /// Returns exactly one AcousticContrastThresholdTest copied from ACTData. Signal outputs go
        /// through SignalOutputMapper and ear sides through EarSideMapper; the remaining fields are
        /// assigned as they are.
        /// </summary>
        private IEnumerable<Audiometry> ConvertActTest(Client client)
        {
            var returnValues = new List<Audiometry>();
            var actData = client.Sessions.AudSession.First().AudData.ACTData;

            var audiometry = new AcousticContrastThresholdTest
            {
                CreationDate = actData.CreateDate,
                Channel1EarSide = ConvertEarSide(actData.Channel1EarSide),
                Channel2EarSide = ConvertEarSide(actData.Channel2EarSide),
                Channel1SignalOutput = ConvertChannelSignalOutput(actData.Channel1SignalOutput),
                Channel2SignalOutput = ConvertChannelSignalOutput(actData.Channel2SignalOutput),
                Channel1TransducerGuid = actData.Channel1TransducerGuid,
                Channel2TransducerGuid = actData.Channel2TransducerGuid,
                LeftAudiogramData = actData.LeftAudiogramData,
                RightAudiogramData = actData.RightAudiogramData,
                LeftIntensity = actData.LeftIntensity,
                RightIntensity = actData.RightIntensity,
                Points = actData.Points
            };
            returnValues.Add(audiometry);

            return returnValues;
        }

        /// <summary>
        /// Only the creation date of the first QuickSinTest is carried over, and First throws if
        /// that list is empty. CreateDate is turned into text and parsed back with DateTime.Parse,
        /// which uses the current culture.
        /// </summary>
        private IEnumerable<Audiometry> ConvertQuickSinTest(Client client)
        {
            var returnValues = new List<Audiometry>();
            var audiometry =
                new QuickSinTest
                {
                    CreationDate =
                        DateTime.Parse(
                            client.Sessions
                                .AudSession.First()
                                .AudData.QuickSinData
                                .QuickSinTest.First()
                                .CreateDate.ToString())
                };
            returnValues.Add(audiometry);
            return returnValues;
        }

        /// <summary>
        /// Same shape as ConvertQuickSinTest: only the creation date of the first BkbSinTest is
        /// used.
        /// </summary>
        private IEnumerable<Audiometry> ConvertBkbSinTest(Client client)
        {
            var returnValues = new List<Audiometry>();
            var audiometry =
                new BkbTest
                {
                    CreationDate =
                        DateTime.Parse(
                            client.Sessions
                                .AudSession.First()
                                .AudData.BkbSinData
                                .BkbSinTest.First()
                                .CreateDate.ToString())
                };
            returnValues.Add(audiometry);
            return returnValues;
        }

        /// <summary>
        /// Produces at most one Speech result that holds a measure for every measurement condition
        /// of every speech test.
        /// </summary>
        private IEnumerable<Audiometry> ConvertSpeechTest(Client client)
        {
            // Returns an empty list when there are no speech tests, or when the first test has no
            // result points, because the creation date below is read from that first point.
            if (!client.Sessions.AudSession.First().AudData.SpeechData.SpeechTest.Any() ||
                !client.Sessions.AudSession.First().AudData.SpeechData.SpeechTest.First().SpeechResultPoint.Any())
            {
                return new List<Audiometry>();
            }

            var returnValues = new List<Audiometry>();

            // Also returns an empty list when AudData reports HasSpeechData false.
            if (client.Sessions.AudSession.First().AudData.SpeechData == null ||
                !client.Sessions.AudSession.First().AudData.HasSpeechData)
            {
                return returnValues;
            }

            var speechData = client.Sessions.AudSession.First().AudData.SpeechData;
            // The Stenger for the whole Speech result comes from SpeechData through StengerMapper.
            var audiometry =
                new Speech
                {
                    Stenger = ConvertStenger(speechData.Stenger),
                    CreationDate =
                        DateTime.Parse(
                            client.Sessions
                                .AudSession.First()
                                .AudData.SpeechData
                                .SpeechTest.First()
                                .SpeechResultPoint.First()
                                .CreateDate.ToString())
                };
            // Adds one SpeechMeasure per measurement condition across all tests. For example, an
            // SRT test with left and right conditions plus a WRS test with one condition gives
            // three measures. The measurement kind comes from the test and the ear comes from the
            // condition.
            foreach (var speechTest in speechData.SpeechTest)
            {
                foreach (var speechMeasurementCondition in speechTest.SpeechMeasurementConditions)
                {
                    var speechMeasure = new SpeechMeasure();
                    audiometry.Add(speechMeasure);
                    speechMeasure.Ear = ConvertEarSide(speechMeasurementCondition.EarSide);
                    speechMeasure.SpeechMeasurement = ConvertSpeechMeasurement(speechTest.TestType);
                }
            }

            returnValues.Add(audiometry);
            return returnValues;
        }

        /// <summary>
        /// Adds a StengerTest only when the pure-tone Stenger maps to a value. StengerType.False,
        /// or a type that is not listed, yields an empty list.
        /// </summary>
        private IEnumerable<Audiometry> ConvertPureToneStenger(Client client)
        {
            var returnValues = new List<Audiometry>();

            var pt = client.Sessions.AudSession.First().AudData.PureToneData.Stenger;
            var stenger = ConvertStenger(pt);

            if (stenger == null)
            {
                return returnValues;
            }

            var audiometry =
                new StengerTest
                {
                    Stenger = stenger
                };
            returnValues.Add(audiometry);
            return returnValues;
        }

        /// <summary>
        /// Reads only the first PureToneTest and makes one SuiteSoundAudiometry per measurement
        /// condition. They all share the session's CreatedDate and the test type derived from the
        /// session frequency range. The optional StengerTest is appended after them. With no
        /// pure-tone tests the method returns an empty list, and the Stenger is not checked.
        /// </summary>
        private IEnumerable<Audiometry> ConvertPureToneAudiometry(Client client)
        {
            if (!client.Sessions.AudSession.First().AudData.PureToneData.PureToneTest.Any())
            {
                return new List<Audiometry>();
            }

            var audSession = client.Sessions.AudSession.First();
            var pureToneData = audSession.AudData.PureToneData.PureToneTest.First();

            var returnValues = new List<Audiometry>();
            var testType = ConvertTestType(audSession.AudSettings.FrequencyRange);
            foreach (var audMeasurementCondition in pureToneData.AudMeasurementConditions)
            {
                var suiteSoundAudiometry = new SuiteSoundAudiometry(testType)
                {
                    CreationDate = audSession.CreatedDate,
                    Ear = ConvertEarSide(audMeasurementCondition.EarSide),
                    TransmissionMedium = ConvertTransmissionMedium(audMeasurementCondition.StimulusSignalOutput)
                };
                returnValues.Add(suiteSoundAudiometry);
            }

            returnValues.AddRange(ConvertPureToneStenger(client));
            return returnValues;
        }

        /// <summary>
        /// Like the other lookup helpers below, this scans its table in order and returns the first
        /// match, or the target type's default (null for a reference type) when the input is not
        /// listed. Equals(object, object) compares the boxed values.
        /// </summary>
        private SignalOutputType ConvertChannelSignalOutput(SignalOutputTypeDevice signalOutputTypeDevice)
        {
            return (from tuple in SignalOutputMapper where Equals(tuple.Item1, signalOutputTypeDevice) select tuple.Item2)
                .FirstOrDefault();
        }

        private SpeechMeasurement ConvertSpeechMeasurement(SpeechTestType speechTestType)
        {
            return (from tuple in SpeechMeasurementMapper where Equals(tuple.Item1, speechTestType) select tuple.Item2)
                .FirstOrDefault();
        }

        private Stenger ConvertStenger(StengerType stengerType)
        {
            return
                (from tuple in StengerMapper where Equals(tuple.Item1, stengerType) select tuple.Item2)
                    .FirstOrDefault();
        }

        private ConductionType ConvertTransmissionMedium(SignalOutputTypeDevice stimulusSignalOutput)
        {
            return
                (from tuple in ConductionTypeMapper where Equals(tuple.Item1, stimulusSignalOutput) select tuple.Item2)
                    .FirstOrDefault();
        }

        private Ear ConvertEarSide(EarSide earSide)
        {
            return
                (from tuple in EarSideMapper where Equals(tuple.Item1, earSide) select tuple.Item2).FirstOrDefault();
        }

        private TestType ConvertTestType(AudSessionAudSettingsFrequencyRange frequencyRange)
        {
            return
                (from tuple in TestTypeMapper where Equals(tuple.Item1, frequencyRange) select tuple.Item2)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Session info carries only the first session's AudData comment, or an empty string when
        /// AudData is null.
        /// </summary>
        private ISessionInfo ConvertSessionInfo(Client client)
        {
            var sessionInfo = new AudiometrySessionInfo
            {
                Comments = ConvertComments(client)
            };
            return sessionInfo;
        }

        private string ConvertComments(Client client)
        {
            return client.Sessions.AudSession.First().AudData?.Comment ?? string.Empty;
        }

        /// <summary>
        /// new Guid(string) throws ArgumentNullException for a null client.GUID and FormatException
        /// for text that is not a Guid.
        /// </summary>
        private IPatientDemographics ConvertPatientDemographics(Client client)
        {
            return new PatientDemographics
            {
                EntityId = new Guid(client.GUID),
                FirstName = new ShortText(client.FirstName),
                LastName = new ShortText(client.LastName),
                Birthdate = ConvertDateOfBirth(client.DateOfBirth),
                Identifier = new ShortText(client.Id),
                Gender = ConvertGender(client.Gender)
            };
        }

        /// <summary>
        /// Same Guid parsing rules apply to the first session's SessionGuid text.
        /// </summary>
        private Guid ConvertSessionGuid(Client client)
        {
            return new Guid(client.Sessions.AudSession.First().SessionGuid);
        }

        private Gender ConvertGender(GenderType gender)
        {
            return (from tuple in GenderMapper where Equals(tuple.Item1, gender) select tuple.Item2).FirstOrDefault();
        }

        /// <summary>
        /// Blank or whitespace-only input yields the current local time instead of a birthdate. Any
        /// other input must match DateOfBirthFormat exactly under the invariant culture.
        /// </summary>
        private DateTime ConvertDateOfBirth(string dateOfBirth)
        {
            if (string.IsNullOrWhiteSpace(dateOfBirth))
            {
                return DateTime.Now;
            }

            return DateTime.ParseExact(dateOfBirth, DateOfBirthFormat, CultureInfo.InvariantCulture);
        }

        private SymbolSets ConvertSymbolSet(AudSessionAudSettingsSymbolSet shelbySymbolSet)
        {
            return
                (from tuple in SymbolSetMapper where Equals(tuple.Item1, shelbySymbolSet) select tuple.Item2)
                    .FirstOrDefault();
        }
    }
}
