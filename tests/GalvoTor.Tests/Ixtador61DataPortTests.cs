using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GalvoTor.Facades.Beldevia;
using ValbeLia.Instruments.Audiometers.Beldevia;
using ValbeLia.Instruments.Common;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.PublicInterface;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using TestSupport;
using Xunit;

namespace GalvoTor.Tests
{
    /// <summary>
    /// The IXTADOR 61 data port: the PC's push-button code records go into the facade's stream and
    /// its answers are read back as the PC reads them (Beldevia's record parsers).
    /// </summary>
    public class Ixtador61DataPortTests : IDisposable
    {
        private static readonly XNamespace Ns = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";

        /// <summary>
        /// The test writes to toPort and reads from fromPort, and the coupling stream gives the
        /// facade the opposite ends.
        /// </summary>
        private readonly BlockingStream toPort = new BlockingStream();
        private readonly BlockingStream fromPort = new BlockingStream();
        private readonly SessionSource source = new SessionSource(ValbeLia.Instruments.Common.Instrument.AudioStarPro);
        private readonly Ixtador61Facade facade;

        static Ixtador61DataPortTests() => MonoWpfTypes.Register();

        public Ixtador61DataPortTests()
        {
            facade = new Ixtador61Facade { Stream = new CouplingStream(fromPort, toPort), AudiogramSource = source };
        }

        public void Dispose()
        {
            // The facade lets go of its stream before the streams are disposed.
            facade.Stream = null;
            toPort.Dispose();
            fromPort.Dispose();
        }

        /// <summary>
        /// An AudioStar session: right ear air conduction heard at 20 dB at 1000 Hz; left ear bone
        /// conduction at 500 Hz, masked: 30 dB with 50 dB of masking.
        /// </summary>
        private static XElement Session() =>
            new XElement(Ns + "Client",
                new XElement(Ns + "Session",
                    new XElement(Ns + "PureTone",
                        Tone("Right", "AC", TonePoint("1000", "Heard", "20", "Undefined", null, null)),
                        Tone("Left", "BC", TonePoint("500", "Undefined", null, "Heard", "30", "50")))));

        /// <summary>
        /// Builds one tone block with a fixed measurement type, masking type and condition, holding
        /// a single point.
        /// </summary>
        private static XElement Tone(string ear, string conduction, XElement point) =>
            new XElement(Ns + "Tone",
                new XElement(Ns + "Earside", ear),
                new XElement(Ns + "ConductionTypes", conduction),
                new XElement(Ns + "MeasurementType", "HL"),
                new XElement(Ns + "SignalTypeMasking", "NBN"),
                new XElement(Ns + "THCondidtion", "Unaided"),
                point);

        /// <summary>
        /// A null level or masking value gives an empty element, because XElement ignores null
        /// content; Session uses this for the unused unmasked or masked half of a point.
        /// </summary>
        private static XElement TonePoint(string frequency, string statusUt, string intensityUt, string statusMt, string intensityMt, string masking) =>
            new XElement(Ns + "TonePoint",
                new XElement(Ns + "Frequency", frequency),
                new XElement(Ns + "StatusUT", statusUt),
                new XElement(Ns + "IntensityUT", intensityUt),
                new XElement(Ns + "StatusMT", statusMt),
                new XElement(Ns + "IntensityMT", intensityMt),
                new XElement(Ns + "IntensityMTMasked", masking));

        /// <summary>
        /// The same results as <see cref="Session"/>, as a second-generation audiometer (Shelby)
        /// records them.
        /// </summary>
        private const string SpiritIISession = @"<Client><FirstName>Jane</FirstName><LastName>Doe</LastName><DateOfBirth>1970-01-01</DateOfBirth><Sessions>
  <AudSession CreatedDate=""2021-03-04T10:20:30"">
    <DeviceInfo><Transducers><Transducer GUID=""t-phone""><Name>TDH39</Name><Type>Phone</Type></Transducer><Transducer GUID=""t-bone""><Name>B71</Name><Type>Bone</Type></Transducer></Transducers></DeviceInfo>
    <AudSettings><SymbolSet>USA</SymbolSet><FrequencyRange>Standard</FrequencyRange><BCSignalOutput>BoneConductor</BCSignalOutput></AudSettings>
    <AudData><PureToneData><PureToneTest TestType=""HL"">
      <AudMeasurementConditions GUID=""r-ac""><EarSide>Right</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>Steady</StimulusSignalPresentationType><StimulusSignalOutput>AirConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition></AudMeasurementConditions>
      <AudMeasurementConditions GUID=""l-bcm""><EarSide>Left</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>Steady</StimulusSignalPresentationType><StimulusSignalOutput>BoneConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition><MaskingSignalType>NarrowBandNoise</MaskingSignalType><MaskingSignalOutput>AirConductor</MaskingSignalOutput></AudMeasurementConditions>
      <AudTonePoint CreateDate=""2021-03-04T10:21:00""><AudMeasConditionGUID>r-ac</AudMeasConditionGUID><CreationIndex>0</CreationIndex><StimulusFrequency>1000</StimulusFrequency><StimulusLevel>20</StimulusLevel><TonePointStatus>Normal</TonePointStatus><TransducerGuid>t-phone</TransducerGuid></AudTonePoint>
      <AudTonePoint CreateDate=""2021-03-04T10:22:00""><AudMeasConditionGUID>l-bcm</AudMeasConditionGUID><CreationIndex>1</CreationIndex><StimulusFrequency>500</StimulusFrequency><StimulusLevel>30</StimulusLevel><TonePointStatus>Normal</TonePointStatus><MaskingEarSide>Right</MaskingEarSide><MaskingFrequency>500</MaskingFrequency><MaskingLevel>50</MaskingLevel><TransducerGuid>t-bone</TransducerGuid></AudTonePoint>
    </PureToneTest></PureToneData></AudData>
  </AudSession></Sessions></Client>";

        private string Ask(string command)
        {
            // Commands end with a line feed.
            var bytes = Encoding.ASCII.GetBytes(command + "\n");
            toPort.Write(bytes, 0, bytes.Length);
            return Answer();
        }

        private string Answer()
        {
            // The read runs on a task so that a facade that never answers fails the test after ten
            // seconds instead of blocking it.
            var reading = Task.Run(() =>
            {
                var record = new StringBuilder();
                var buffer = new byte[1];
                // Reads one byte at a time until the record ends with CR LF, or until the stream
                // stops giving bytes, in which case the partial record is returned.
                while (!record.ToString().EndsWith("\r\n") && fromPort.Read(buffer, 0, 1) == 1)
                {
                    record.Append((char)buffer[0]);
                }

                return record.ToString();
            });
            Assert.True(reading.Wait(TimeSpan.FromSeconds(10)), "No answer");
            return reading.Result;
        }

        private static void AssertChecksum(string record)
        {
            // A record ends with two hex checksum characters followed by CR LF. The checksum
            // covers everything before those last four characters and is compared as two uppercase
            // hex digits.
            var text = record.Substring(0, record.Length - 4);
            Assert.Equal(ChecksumAlgorithms.CalculateArithmeticSumChecksum(Encoding.ASCII.GetBytes(text)).ToString("X2"), record.Substring(record.Length - 4, 2));
        }

        /// <summary>
        /// Single throws unless exactly one test matches the ear and medium and that test has
        /// exactly one detail.
        /// </summary>
        private static SoundAudiometryDetail Single(ITestBattery battery, Ear ear, ConductionType conductionType) =>
            battery.OfType<SoundAudiometry>().Single(test => Equals(test.Ear, ear) && Equals(test.TransmissionMedium, conductionType)).TestDetails.Single();

        [Fact]
        public void PushButtonCodesAreAnsweredWithTheUnitIdShortDataAndTheSessionsTestBattery()
        {
            source.Session = Session();

            var unitId = Ask(":5430");
            var instrumentType = new InstrumentTypeRecord(null);
            // The unit-id reply must be consumed whole by the parser, and its revision keeps a
            // trailing space.
            Assert.Equal(unitId.Length, instrumentType.ProcessData(unitId));
            Assert.Equal("3.10 ", instrumentType.software_revision);
            AssertChecksum(unitId);

            var shortData = Ask(":5472");
            // The short-data reply is exactly 49 characters long.
            Assert.Equal(49, shortData.Length);
            Assert.StartsWith(":5", shortData);
            AssertChecksum(shortData);

            // The last code returns the battery built from the session set above.
            AssertTestBattery(Ask(":5473"));
        }

        [Fact]
        public void ASecondGenerationSourcesSessionIsAnsweredInTheSpiritILayout()
        {
            MountainTimeZone.Provide();
            // The source is created without running a constructor. Its DeviceInformation backing
            // field is then set by reflection to the Shelby instrument type.
            var shelby = (SpiritDeviceSource)FormatterServices.GetUninitializedObject(typeof(SpiritDeviceSource));
            typeof(DeviceSource).GetField("<DeviceInformation>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(shelby, new DeviceInformation((int)IxtadorInstrumentType.Shelby));
            facade.AudiogramSource = shelby;

            // The source's new session is sent unasked.
            typeof(DeviceSource).GetProperty(nameof(DeviceSource.MostRecentSession)).SetValue(shelby, XElement.Parse(SpiritIISession));

            // Nothing was written to toPort, so this reads only what the facade sent for the new
            // session.
            AssertTestBattery(Answer());
        }

        private static void AssertTestBattery(string testBattery)
        {
            ITestBattery battery = null;
            // The parser must consume exactly RecordLength characters and passes the battery to
            // the callback, which assigns battery before the checks run.
            Assert.Equal(TestBatteryDataRecord.RecordLength, new TestBatteryDataRecord("IXTADOR 61", received => battery = received, null).ProcessData(testBattery));
            AssertChecksum(testBattery);
            // The battery holds two tests, right air and left bone, each with one detail as set up
            // in Session.
            Assert.Equal(2, battery.Count());
            var rightAir = Single(battery, Ear.Right, ConductionType.Air);
            Assert.Equal(FrequencyUtil.F1000, rightAir.Frequency);
            Assert.Equal(new Decibel(20), rightAir.TestEarThreshold);
            Assert.Equal(CompletionStatus.Successful, rightAir.CompletionStatus);
            var leftBone = Single(battery, Ear.Left, ConductionType.Bone);
            Assert.Equal(FrequencyUtil.F500, leftBone.Frequency);
            Assert.Equal(new Decibel(30), leftBone.TestEarThreshold);
            // The masked level of 50 comes back as the masking-ear threshold.
            Assert.Equal(new Decibel(50), leftBone.MaskingEarThreshold);
        }

        [Fact]
        public void ARecordThatIsNoPushButtonCodeIsRefused()
        {
            var answer = Ask(":9");

            // A record that is not a push-button code still gets a reply starting with :410 and
            // carrying a valid checksum.
            Assert.StartsWith(":410", answer);
            AssertChecksum(answer);
        }
    }
}
