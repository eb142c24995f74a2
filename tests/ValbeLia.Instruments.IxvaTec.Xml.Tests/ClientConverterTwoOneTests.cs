/*
 * Builds client objects as a device would describe them, serializes them to XML and checks the
 * test battery that ClientConverterTwoOne makes. The checks cover which test types appear and in
 * what order, how ears, conduction, Stenger, dates and audiometer type are mapped, and how session
 * and patient details are filled. NewClient supplies one session with fixed device, settings and
 * data, which each test then extends. SpeechTest builds a speech test whose point is linked to its
 * measurement condition, and ToXml turns the client into the root element the converter takes.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using EvnoVik;
using TestSupport;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.Instruments.IxvaTec.Source.ClientConverter;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using Xunit;
using EarSide = EvnoVik.EarSide;
using SignalOutputType = ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry.SignalOutputType;

namespace ValbeLia.Instruments.IxvaTec.Xml.Tests
{
    public class ClientConverterTwoOneTests
    {
        /// <summary>
        /// The two ids go into the client and the session and are checked again on the battery and
        /// the patient.
        /// </summary>
        private const string ClientGuid = "0f8fad5b-d9cb-469f-a165-70867728950e";
        private const string SessionGuid = "7c9e6679-7425-40de-944b-e07fc1f90ae7";
        private static readonly DateTime Created = new DateTime(2021, 3, 4, 10, 20, 30);

        /// <summary>
        /// The static constructor registers the types once, before any test in this class runs.
        /// </summary>
        static ClientConverterTwoOneTests() => MonoWpfTypes.Register();

        [Fact]
        public void DeviceXmlBecomesATestBattery()
        {
            var client = NewClient("Pello");
            var data = client.Sessions.AudSession[0].AudData;
            // The pure-tone Stenger value becomes its own StengerTest, while the speech Stenger
            // value stays on the speech test.
            data.PureToneData = new PureToneData { Stenger = StengerType.Minus, StengerSpecified = true };
            var pureTone = new PureToneDataPureToneTest { TestType = AudTestType.HL };
            // Two measurement conditions in one pure-tone test become two separate audiometry
            // tests, one per ear and conduction.
            pureTone.AudMeasurementConditions.Add(new AudMeasConditionsRecord { GUID = "c-r-ac", EarSide = EarSide.Right, StimulusSignalOutput = SignalOutputTypeDevice.AirConductor });
            pureTone.AudMeasurementConditions.Add(new AudMeasConditionsRecord { GUID = "c-l-bc", EarSide = EarSide.Left, StimulusSignalOutput = SignalOutputTypeDevice.BoneConductor });
            data.PureToneData.PureToneTest.Add(pureTone);
            data.SpeechData = new SpeechData { Stenger = StengerType.Plus, StengerSpecified = true };
            data.SpeechData.SpeechTest.Add(SpeechTest(SpeechTestType.SRT, EarSide.Right, new DateTime(2021, 3, 4, 10, 30, 0)));
            data.SpeechData.SpeechTest.Add(SpeechTest(SpeechTestType.WRS, EarSide.Left, new DateTime(2021, 3, 4, 10, 35, 0)));
            data.QuickSinData = new QuickSinData();
            data.QuickSinData.QuickSinTest.Add(new QuickSinDataQuickSinTest { EarSide = EarSide.Right, CreateDate = Created });
            data.BkbSinData = new BkbSinData();
            data.BkbSinData.BkbSinTest.Add(new BkbSinDataBkbSinTest { EarSide = EarSide.Left, CreateDate = Created });
            data.ACTData = new ACTData
            {
                Channel1EarSide = EarSide.Right, Channel2EarSide = EarSide.Left,
                Channel1SignalOutput = SignalOutputTypeDevice.InsertPhone, Channel2SignalOutput = SignalOutputTypeDevice.FreeField,
                LeftIntensity = 40, RightIntensity = 45, Points = "1;2", CreateDate = Created, CreateDateSpecified = true
            };

            var battery = new ClientConverterTwoOne().Convert(ToXml(client));

            var tests = battery.Cast<Audiometry>().ToList();
            // The expected order is ACT, BKB-SIN, QuickSIN, the pure-tone tests, the Stenger test,
            // then speech, which is not the order the data was filled in above.
            Assert.Equal(new[] { typeof(AcousticContrastThresholdTest), typeof(BkbTest), typeof(QuickSinTest), typeof(SuiteSoundAudiometry), typeof(SuiteSoundAudiometry), typeof(StengerTest), typeof(Speech) },
                tests.Select(t => t.GetType()));
            var act = (AcousticContrastThresholdTest)tests[0];
            Assert.Equal(Ear.Right, act.Channel1EarSide);
            Assert.Equal(SignalOutputType.InsertPhone, act.Channel1SignalOutput);
            Assert.Equal(SignalOutputType.FreeField, act.Channel2SignalOutput);
            Assert.Equal(45, act.RightIntensity);
            Assert.Equal("1;2", act.Points);
            Assert.Equal(Created, tests[1].CreationDate);
            Assert.Equal(Created, tests[2].CreationDate);
            var right = (SuiteSoundAudiometry)tests[3];
            var left = (SuiteSoundAudiometry)tests[4];
            // PureToneLowFrequency follows from the Low frequency range that NewClient sets, and
            // the creation date is the session's, not a point's.
            Assert.Equal(TestType.PureToneLowFrequency, right.TestType);
            Assert.Equal(Created, right.CreationDate);
            Assert.Equal(Ear.Right, right.Ear);
            Assert.Equal(ConductionType.Air, right.TransmissionMedium);
            Assert.Equal(Ear.Left, left.Ear);
            Assert.Equal(ConductionType.Bone, left.TransmissionMedium);
            Assert.Equal(Stenger.Negative, ((StengerTest)tests[5]).Stenger);
            var speech = (Speech)tests[6];
            Assert.Equal(Stenger.Positive, speech.Stenger);
            // The two speech tests merge into one Speech. Its creation date is the first test's
            // point date, and its measures keep each test's ear and kind.
            Assert.Equal(new DateTime(2021, 3, 4, 10, 30, 0), speech.CreationDate);
            Assert.Equal(new[] { (Ear.Right, SpeechMeasurement.SpeechReceptionThreshold), (Ear.Left, SpeechMeasurement.WordRecognitionScore) },
                speech.SpeechMeasures.Select(m => (m.Ear, m.SpeechMeasurement)));
            // Device details, reliability, tester and symbol set from the session are copied onto
            // every test. The audiometer type is the one the theory below gives for this device
            // name without automated data.
            Assert.All(tests, t =>
            {
                Assert.Equal(AudiometerType.Pello2, t.OriginatingAudiometer);
                Assert.Equal("SN-42", t.InstrumentSerialNumber.ToString());
                Assert.Equal(AudiometerType.Pello2.ToString(), t.InstrumentDescription.ToString());
                Assert.Equal(new DateTime(2020, 3, 14), t.InstrumentCalibrationDate);
                Assert.Equal("Good", t.Reliability);
                Assert.Equal("J. Doe", t.ExaminerName);
                Assert.Equal(SymbolSets.UK, t.SymbolSet);
                Assert.False(t.IsFromAmtas);
            });

            Assert.Equal(new Guid(SessionGuid), battery.SessionId);
            Assert.Equal("Reliable responses.", ((AudiometrySessionInfo)battery.SessionInfo).Comments);
            var patient = battery.PatientDemographics;
            Assert.Equal(new Guid(ClientGuid), patient.EntityId);
            Assert.Equal("Ada", patient.FirstName.ToString());
            Assert.Equal("Lovelace", patient.LastName.ToString());
            Assert.Equal("P-1815", patient.Identifier.ToString());
            // The birth date string is read as year-month-day, and the gender maps one to one.
            Assert.Equal(new DateTime(1984, 3, 7), patient.Birthdate);
            Assert.Equal(Gender.Female, patient.Gender);
        }

        [Fact]
        public void AutomatedResultsFollowTheDeviceTestsAndAreMarkedAsAmtas()
        {
            var client = NewClient("AudioStar Pro");
            // The Standard frequency range is what makes the device test PureToneHighFrequency
            // here.
            client.Sessions.AudSession[0].AudSettings.FrequencyRange = AudSessionAudSettingsFrequencyRange.Standard;
            var pureTone = new PureToneDataPureToneTest();
            pureTone.AudMeasurementConditions.Add(new AudMeasConditionsRecord { EarSide = EarSide.Right, StimulusSignalOutput = SignalOutputTypeDevice.InsertPhone });
            client.Sessions.AudSession[0].AudData.PureToneData = new PureToneData();
            client.Sessions.AudSession[0].AudData.PureToneData.PureToneTest.Add(pureTone);
            var xml = ToXml(client);
            // The automated section is added to the XML by hand after serializing, with one left
            // bone-conduction point, so the converter reads it from element names alone.
            xml.Element("Sessions").Element("AudSession").Add(new XElement("AutomatedAudiometry",
                new XElement("ToneThresholdAudiogram",
                    new XElement("AudMeasurementConditions", new XElement("EarSide", "Left"), new XElement("StimulusSignalOutput", "BoneMastoidConductor")),
                    new XElement("AudTonePoints", new XElement("AudTonePoint",
                        new XElement("StimulusFrequency", "1000"), new XElement("StimulusLevel", "25"), new XElement("TonePointStatus", "Normal"))))));

            var tests = new ClientConverterTwoOne().Convert(xml).Cast<Audiometry>().ToList();

            // An undefined Stenger adds no Stenger test; the automated results always bring their noise
            // monitoring record.
            Assert.Equal(new[] { typeof(SuiteSoundAudiometry), typeof(SoundAudiometry), typeof(NoiseMonitoring) }, tests.Select(t => t.GetType()));
            var device = Assert.IsType<SuiteSoundAudiometry>(tests[0]);
            Assert.False(device.IsFromAmtas);
            // The insert-phone output maps to air conduction, just as the bone-mastoid output
            // below maps to bone.
            Assert.Equal(TestType.PureToneHighFrequency, device.TestType);
            Assert.Equal(ConductionType.Air, device.TransmissionMedium);
            Assert.All(tests.Skip(1), t => Assert.True(t.IsFromAmtas));
            var automated = (SoundAudiometry)tests[1];
            Assert.Equal(Ear.Left, automated.Ear);
            Assert.Equal(ConductionType.Bone, automated.TransmissionMedium);
            var point = Assert.Single(automated.TestDetails);
            Assert.Equal(1000, (double)point.Frequency);
            Assert.Equal(25, (double)point.TestEarThreshold);
            // The presence of automated data sets the audiometer type for every test, including
            // the device's own.
            Assert.All(tests, t => Assert.Equal(AudiometerType.Audiostar, t.OriginatingAudiometer));
        }

        [Theory]
        [InlineData("Pello", true, "Pello")]
        [InlineData("Pello", false, "Pello2")]
        [InlineData("AudioStar Pro", true, "Audiostar")]
        [InlineData("AudioStar Pro", false, "AudioStarPro2")]
        [InlineData("Other", true, "AudioStarPro2")]
        public void TheAudiometerTypeFollowsTheDeviceNameAndTheAutomatedData(string deviceName, bool hasAutomatedData, string audiometerType)
        {
            // Reading the rows: each known name maps to one type with automated data and to
            // another without it. An unknown name with automated data gets the same type as the
            // second name without it.
            var client = NewClient(deviceName);
            client.Sessions.AudSession[0].AudData.SpeechData = new SpeechData();
            // One MCL speech test for both ears makes the battery a single Speech test, so its
            // audiometer type can be read directly.
            client.Sessions.AudSession[0].AudData.SpeechData.SpeechTest.Add(SpeechTest(SpeechTestType.MCL, EarSide.Both, Created));
            if (hasAutomatedData)
            {
                // Present but without results: it names the audiometer and adds no test.
                client.Sessions.AudSession[0].AutomatedAudiometry = new AutomatedAudiometry();
            }

            var speech = Assert.IsType<Speech>(Assert.Single(new ClientConverterTwoOne().Convert(ToXml(client))));

            Assert.Equal(audiometerType, speech.OriginatingAudiometer.Moniker);
        }

        [Fact]
        public void TheDateOfBirthIsReadAsYearMonthDayAndABlankOneGivesNow()
        {
            var client = NewClient("Pello");
            client.DateOfBirth = "07/03/1984";
            // A slash-separated date does not parse as year-month-day, and the FormatException
            // escapes Convert instead of giving a partial battery.
            Assert.Throws<FormatException>(() => new ClientConverterTwoOne().Convert(ToXml(client)));

            client.DateOfBirth = " ";
            // A blank date gives the current time at conversion, so the result must lie between
            // the times taken before and after.
            var before = DateTime.Now;
            var birthdate = new ClientConverterTwoOne().Convert(ToXml(client)).PatientDemographics.Birthdate;
            Assert.InRange(birthdate, before, DateTime.Now);
        }

        private static Client NewClient(string deviceName)
        {
            var client = new Client
            {
                GUID = ClientGuid, FirstName = "Ada", LastName = "Lovelace", Id = "P-1815", Gender = GenderType.Female, DateOfBirth = "1984-03-07"
            };
            // Tests reach this single session as AudSession[0] and change its data; the Low
            // frequency range and the device info set here feed every converted test.
            client.Sessions.AudSession.Add(new AudSession
            {
                SessionGuid = SessionGuid,
                CreatedDate = Created,
                DeviceInfo = new DeviceInfoType { DeviceName = deviceName, Serial = "SN-42", LastCalDate = new DateTime(2020, 3, 14) },
                AudSettings = new AudSessionAudSettings { SymbolSet = AudSessionAudSettingsSymbolSet.UK, FrequencyRange = AudSessionAudSettingsFrequencyRange.Low, Tester = "J. Doe" },
                AudData = new AudSessionAudData { Comment = "Reliable responses.", Reliability = "Good" }
            });
            return client;
        }

        private static SpeechDataSpeechTest SpeechTest(SpeechTestType testType, EarSide ear, DateTime pointDate)
        {
            var test = new SpeechDataSpeechTest { TestType = testType };
            // The condition GUID and the point's SpeechMeasConditionGUID are built from the same
            // string, which links the point to the condition that carries its ear.
            test.SpeechMeasurementConditions.Add(new SpeechMeasConditionsRecord { GUID = "s-" + testType, EarSide = ear, StimulusSignalOutput = SignalOutputTypeDevice.AirConductor });
            test.SpeechResultPoint.Add(new SpeechPointsRecord { SpeechMeasConditionGUID = "s-" + testType, StimulusLevel = 40, ScorePercent = 50, CreateDate = pointDate });
            return test;
        }

        /// <summary>
        /// Client.Serialize returns XML text, and its root element is what Convert takes, so the
        /// tests feed the converter the serialized form rather than the objects.
        /// </summary>
        private static XElement ToXml(Client client) => XDocument.Parse(client.Serialize()).Root;
    }
}
