/*
 * Drives the TympStar facade's data port by feeding PC commands through a test port and checking
 * the records the facade writes back. The constructor builds the facade over a SessionSource. It
 * then uses reflection to replace the data port's virtual serial port with a TestPort, and binds
 * the port's OnRxChar event to the data port's private VsPortOnRxChar handler. Each test sets
 * source.Session to a TympStar Pro 1.1 client document serialized from the XML model. It then
 * sends commands and checks each record's framing with AssertRecord, or decodes the record with
 * the TympStar output message factory.
 */
extern alias vsport;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using ValbeLia.GalvoTor.Facades.TympStar;
using ValbeLia.Instruments.Common;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using TestSupport;
using Xunit;
using RxCharHandler = vsport::VSPortLib._IVSPortAxEvents_OnRxCharEventHandler;
using VSPortAx = vsport::VSPortLib.VSPortAx;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using ReflexTestResults = ValbeLia.IxtadorTympanometry.Domain.Model.ReflexTestResults;

namespace GalvoTor.Tests
{
    /// <summary>
    /// The TympStar data port: the PC's commands come in through the virtual port and the facade
    /// answers with the records of the latest TympStar session. Here the virtual port is the test's:
    /// the driver that creates one is not on this machine.
    /// </summary>
    public class TympStarDataPortTests : IDisposable
    {
        private readonly TestPort port = new TestPort();
        private readonly SessionSource source = new SessionSource(ValbeLia.Instruments.Common.Instrument.TympStar);
        private readonly TympStarFacade facade;

        static TympStarDataPortTests() => MonoWpfTypes.Register();

        public TympStarDataPortTests()
        {
            facade = new TympStarFacade(false, null, source);
            // The facade must not have opened its port before its virtual serial port is swapped
            // for the test's.
            Assert.False(facade.IsPortOpen);

            // The data port is private to the facade and its serial port is private to
            // VirtualSerialPort, so both are reached by reflection; a renamed field makes GetField
            // return null and the constructor fail.
            var dataPort = typeof(TympStarFacade).GetField("dataPort", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(facade);
            typeof(VirtualSerialPort).GetField("virtualSerialPort", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dataPort, port);
            // CreateDelegate binds the handler to this data port instance and throws if
            // VsPortOnRxChar's signature does not match the event's handler type.
            port.OnRxChar += (RxCharHandler)Delegate.CreateDelegate(typeof(RxCharHandler), dataPort, "VsPortOnRxChar");
        }

        public void Dispose() => facade.Dispose();

        /// <summary>
        /// A TympStar Pro 1.1 session with the given tympanograms.
        /// </summary>
        private static XElement Session(params TympanometryDataGroup[] tympanograms) => Session(null, tympanograms);

        /// <summary>
        /// With no tympanograms the data set is an empty array, which is how the last test gets a
        /// session lacking the requested test.
        /// </summary>
        private static XElement Session(ScreenerData screener, params TympanometryDataGroup[] tympanograms) =>
            Session(new TestDataSet { TympanometryDataSet = tympanograms }, screener);

        /// <summary>
        /// The serializer writes into the XDocument through its writer, and Root is read only after
        /// the using block has closed the writer. ScreenerTestDataSet stays null without a screener
        /// and is otherwise a one-element array. Created 2020-05-04 13:30 is what the first test
        /// finds as 05/04/2020 01:30 PM.
        /// </summary>
        private static XElement Session(TestDataSet tests, ScreenerData screener = null)
        {
            var client = new Client
            {
                FirstName = "Jane",
                LastName = "Doe",
                Id = "P-17",
                DateOfBirth = new DateTime(1970, 1, 1),
                Session = new Session
                {
                    Examiner = "Examiner",
                    ProbeSerialNumber = "PRB1",
                    Created = new DateTime(2020, 5, 4, 13, 30, 0),
                    TestDataSettings = new TestDataSettings { TympanometryDataSettings = new TympanometryDataSettings { Gradient = Gradient.Off } },
                    TestDataSet = tests,
                    ScreenerTestDataSet = screener == null ? null : new[] { screener }
                }
            };

            var document = new XDocument();
            using (var writer = document.CreateWriter())
            {
                new XmlSerializer(typeof(Client)).Serialize(writer, client);
            }

            return document.Root;
        }

        /// <summary>
        /// A diagnostic tympanogram of the right ear: peak 0.8 ml at -20 daPa.
        /// </summary>
        private static TympanometryDataGroup Tympanogram() =>
            new TympanometryDataGroup
            {
                EarSide = EarSide.Right,
                ProbeToneFrequency = ProbeToneFrequency.Item226Hz,
                SweepRate = 200,
                PressureRange = PressureRange.Normal,
                Admittance = Admittance.Y,
                DataScaling = new DataScaling { YAxisScaling = new AxisScaling { Max = 1.5 } },
                Items = new[]
                {
                    new TympanometryData
                    {
                        EarSide = EarSide.Right,
                        StartPressure = 200,
                        TestDirection = TestDirection.PositiveToNegative,
                        Peaks = new[] { new TympanometryPeak { Admittance = Admittance.Y, Value = "-20,0.8,10" } },
                        Points = "200,0.3,5;100,0.4,6;0,0.7,9;-20,0.8,10;-100,0.5,7;-200,0.2,3;",
                        Guid = "line-1"
                    }
                }
            };

        /// <summary>
        /// An ipsilateral reflex screening of the right ear after its tympanogram.
        /// </summary>
        private static ScreenerData Screener(params ReflexResult[] results) => Screener(Tympanogram(), results);

        /// <summary>
        /// Each reflex result becomes its own one-group data set, in argument order, so
        /// Screener(Yes, NR) gives two sets that the tests read back as Reflex1Result and
        /// Reflex2Result.
        /// </summary>
        private static ScreenerData Screener(TympanometryDataGroup tympanogram, params ReflexResult[] results) =>
            new ScreenerData
            {
                EarSide = EarSide.Right,
                ProbeToneFrequency = ProbeToneFrequency.Item226Hz,
                TympanometryDataSet = new[] { tympanogram },
                ReflexDataSets = results.Select(result => new[] { new ReflexDataGroup { StimulusEar = StimulusEar.Ipsi, Stimulus = Stimulus.PureTone1000, ReflexResult = result } }).ToArray()
            };

        /// <summary>
        /// A record is a '|', a record type character, its text, two uppercase hex checksum digits
        /// and CR LF. The checksum is taken over every byte before the last four characters,
        /// including the leading '|'.
        /// </summary>
        private static void AssertRecord(string record, char recordType)
        {
            Assert.Equal('|', record[0]);
            Assert.Equal(recordType, record[1]);
            Assert.EndsWith("\r\n", record);
            var text = record.Substring(0, record.Length - 4);
            Assert.Equal(ChecksumAlgorithms.CalculateArithmeticSumChecksum(Encoding.ASCII.GetBytes(text)).ToString("X2"), record.Substring(record.Length - 4, 2));
        }

        [Fact]
        public void CommandsAreAnsweredWithTheRecordsOfTheLatestSession()
        {
            source.Session = Session(Tympanogram());

            // The answer quotes the client's name and Id and the session's Created time in
            // month/day/year 12-hour form.
            var test = port.Send("|119001");
            AssertRecord(test, '8');
            Assert.Contains("Jane Doe", test);
            Assert.Contains("P-17", test);
            Assert.Contains("05/04/2020 01:30 PM", test);

            // Sending |1210 returns the record just sent, character for character.
            Assert.Equal(test, port.Send("|1210"));

            var graphs = new List<string>();
            // Each |1200 yields the next type 2 record until a type 3 record ends the loop; that
            // closing record is neither checked nor kept.
            for (var record = port.Send("|1200"); record[1] != '3'; record = port.Send("|1200"))
            {
                AssertRecord(record, '2');
                graphs.Add(record);
            }

            Assert.NotEmpty(graphs);
            // Once the records are used up the command gets no answer at all, so Send returns
            // null.
            Assert.Null(port.Send("|1200"));

            // A type 9 record also carries the client's name.
            var patient = port.Send("|1020");
            AssertRecord(patient, '9');
            Assert.Contains("Jane Doe", patient);
        }

        [Fact]
        public void TheScreenerRecordReadsBackThePresentAndTheAbsentReflex()
        {
            source.Session = Session(Screener(ReflexResult.Yes, ReflexResult.NR));

            var record = port.Send("|119001");
            AssertRecord(record, '8');

            // Decoding drops the leading '|' and the trailing checksum and CR LF, so the decoder
            // sees the type character onward.
            var screener = Assert.IsType<ScreeningTympOutputMessage>(TympStarOutputMessageFactory.Instance.DecodeMessage(record.Substring(1, record.Length - 5)));
            Assert.Equal(ReflexTestResults.Yes, screener.Reflex1Result);
            Assert.Equal(ReflexTestResults.NR, screener.Reflex2Result);
        }

        [Fact]
        public void AScreenerWithTwoTympanogramsReadsBackBothLinesAndItsReflexes()
        {
            var tympanograms = Tympanogram();
            // Two copies of the same data line, the second taken from a fresh tympanogram, so a
            // screener record must carry both.
            tympanograms.Items = new[] { tympanograms.Items[0], Tympanogram().Items[0] };
            source.Session = Session(Screener(tympanograms, ReflexResult.Yes, ReflexResult.NR));

            var screener = Assert.IsType<ScreeningTympOutputMessage>(Decode(port.Send("|119001")));

            Assert.Equal(2, screener.Lines.Count);
            Assert.Equal(ReflexTestResults.Yes, screener.Reflex1Result);
            Assert.Equal(ReflexTestResults.NR, screener.Reflex2Result);
        }

        [Fact]
        public void TestsWithoutCurvesOrPointsAreStillSent()
        {
            // Neither tympanometry test has any curve, while the perforated tube test has points
            // but empty open and closed points.
            var noCurves = Tympanogram();
            noCurves.Items = new TympanometryData[0];
            var noIntactCurves = new EtfIntactDataGroup
            {
                EarSide = EarSide.Right,
                ProbeToneFrequency = ProbeToneFrequency.Item226Hz,
                SweepRate = 200,
                Admittance = Admittance.Y,
                DataScaling = new DataScaling { YAxisScaling = new AxisScaling { Max = 1.5 } },
                Items = new EtfIntactData[0]
            };
            var perforated = new EtfPerforatedData
            {
                EarSide = EarSide.Left,
                ProbeToneFrequency = ProbeToneFrequency.Item226Hz,
                Marked = true,
                TestType = TestType.EtfPerforated,
                MaxPressure = 400,
                Duration = 30,
                Points = "0,0;2,100;4,200;",
                OpenPoints = string.Empty,
                ClosedPoints = string.Empty
            };
            source.Session = Session(new TestDataSet { TympanometryDataSet = new[] { noCurves }, EtfIntactDataSet = new[] { noIntactCurves }, EtfPerforatedDataSet = new[] { perforated } });

            // The empty tympanogram is test 1 and the tube test follows it; the empty intact tube
            // test has nothing to send.
            AssertRecord(port.Send("|119001"), '8');

            // The tube test comes as a type 8 record after the empty tympanogram; without it |1200
            // would return null.
            var tubeTest = port.Send("|1200");
            Assert.NotNull(tubeTest);
            AssertRecord(tubeTest, '8');
            // Only the perforated test is on the left ear, so Left shows that this record comes
            // from the perforated test.
            Assert.Equal(Ear.Left, Assert.IsAssignableFrom<SummaryOutputMessage>(Decode(tubeTest)).Ear);
        }

        [Fact]
        public void TestsAnnounceOnlyTheLinesTheyWrite()
        {
            // A curve without a peak writes no line: a flat tympanogram, and the second curve of
            // an intact tube test.
            var flat = Tympanogram();
            // With no peak, the tympanogram's single curve writes no line.
            flat.Items[0].Peaks = new TympanometryPeak[0];
            var withPeak = Tympanogram().Items[0];
            var intact = new EtfIntactDataGroup
            {
                EarSide = EarSide.Right,
                ProbeToneFrequency = ProbeToneFrequency.Item226Hz,
                SweepRate = 200,
                Admittance = Admittance.Y,
                DataScaling = new DataScaling { YAxisScaling = new AxisScaling { Max = 1.5 } },
                Items = new[]
                {
                    new EtfIntactData { StartPressure = 200, Peaks = withPeak.Peaks, Points = withPeak.Points },
                    new EtfIntactData { StartPressure = 200, Peaks = flat.Items[0].Peaks, Points = withPeak.Points }
                }
            };

            source.Session = Session(flat);
            // The diagnostic record announces zero lines instead of being left out.
            Assert.Equal(0, Assert.IsType<TympDiagnosticOutputMessage>(Decode(port.Send("|119001"))).NumberOfLines);

            source.Session = Session(Screener(flat, ReflexResult.Yes, ReflexResult.NR));
            var screener = Assert.IsType<ScreeningTympOutputMessage>(Decode(port.Send("|119001")));
            Assert.Empty(screener.Lines);
            // Even with no lines, the screener record still sends its reflex results.
            Assert.Equal(ReflexTestResults.NR, screener.Reflex2Result);

            source.Session = Session(new TestDataSet { EtfIntactDataSet = new[] { intact } });
            // The intact test has two curves but only the first has a peak, so it announces one
            // line.
            Assert.Equal(1, Assert.IsType<EtfOuputMessage>(Decode(port.Send("|119001"))).NumberOfLines);
        }

        /// <summary>
        /// Substring(1, Length - 5) drops the '|' and the last four characters; a record of length
        /// 20 gives the 15 characters from the type character on.
        /// </summary>
        private static object Decode(string record) => TympStarOutputMessageFactory.Instance.DecodeMessage(record.Substring(1, record.Length - 5));

        [Fact]
        public void AnUnknownCommandIsRefusedAndATestTheSessionLacksIsReported()
        {
            // The refusal is the bare text |1210 with CR LF and no checksum, so it is compared
            // whole instead of through AssertRecord.
            Assert.Equal("|1210\r\n", port.Send("|9990"));

            // An empty session has no tympanogram to be test 1, so the answer is a type 4 record.
            source.Session = Session();
            var error = port.Send("|119001");

            AssertRecord(error, '4');
            Assert.Equal(" 11   0", error.Substring(4, 7));
        }

        /// <summary>
        /// The PC's end of the virtual port: what the PC sends is read by the facade, and what the
        /// facade writes is the answer.
        /// </summary>
        private sealed class TestPort : VSPortAx
        {
            /// <summary>
            /// Commands waiting for the facade to read them with ReadStr, each already ending in CR
            /// LF.
            /// </summary>
            private readonly Queue<string> received = new Queue<string>();
            /// <summary>
            /// Every string the facade wrote during the current Send.
            /// </summary>
            private readonly List<string> written = new List<string>();

            public event RxCharHandler OnRxChar;

            /// <summary>
            /// Sends the command and returns what the facade wrote in answer, or null.
            /// </summary>
            public string Send(string command)
            {
                // Clearing first means Send returns only this command's answer.
                written.Clear();
                received.Enqueue(command + "\r\n");
                // The count is the command plus its CR LF, for example 7 for |1200. The handler
                // runs on this thread, so its writes are collected by the time it returns.
                OnRxChar?.Invoke(command.Length + 2);
                // Null when nothing was written, which is how the exhausted |1200 is detected.
                return written.Count == 0 ? null : string.Concat(written);
            }

            /// <summary>
            /// Hands over a whole queued command at once and returns an empty string when none is
            /// waiting.
            /// </summary>
            public string ReadStr() => received.Count == 0 ? string.Empty : received.Dequeue();

            public void WriteStr(string data) => written.Add(data);

            /// <summary>
            /// The remaining members report a port that is always created and open with nothing
            /// pending, and they ignore settings and array reads and writes.
            /// </summary>
            public bool IsCreated => true;
            public bool IsOpened => true;
            public int InCount => 0;
            public int Baudrate { get; set; }
            public int Parity { get; set; }
            public int Databits { get; set; }
            public int StopBits { get; set; }
            public int ControlHandShake { get; set; }
            public int FlowReplace { get; set; }
            public void ResetBus() { }
            public bool CreatePort(string portName) => true;
            public bool Attach(string portName) => true;
            public void DeletePort() { }
            public object ReadArray(int count) => new byte[0];
            public void WriteArray(object data) { }
        }
    }
}
