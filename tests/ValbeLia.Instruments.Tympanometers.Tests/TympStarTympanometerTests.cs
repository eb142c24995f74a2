/*
 * Drives the TympStar Classic driver over an in-memory serial stream. Each test builds records by
 * hand from fixed-width fields and frames them as the instrument does. It then delivers them and
 * checks both what the driver writes back and the tympanometry objects it raises. The nested
 * Instrument wires the stream to an AutoRepeatClient and the driver, and funnels every
 * NewTestEvent into a blocking queue; Next drains that queue with a timeout, so assertions wait
 * for the driver rather than racing it. In these tests, records of type '8' are followed by an XY
 * data record and an end-of-data record, while type '1' summaries are sent alone. The remaining
 * tests decode and re-encode messages directly through the message factories, without a stream.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TestSupport;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Tests.Shared;
using Xunit;

namespace ValbeLia.Instruments.Tympanometers.Tests
{
    /// <summary>
    /// A TympStar Classic on a stream standing in for its serial port: the records it sends are
    /// written here from the record layouts of the output messages, framed as '|', text, checksum
    /// and CR LF, and the tests come out of the driver as the tympanometry domain's objects.
    /// </summary>
    public class TympStarTympanometerTests
    {
        /// <summary>
        /// What the driver writes back for each record it accepts. A damaged record gets
        /// "|1210\r\n" instead, and the diagnostic test expects three of these for its three
        /// records.
        /// </summary>
        private const string Ack = "|1200\r\n";

        /// <summary>
        /// Registers the Mono WPF types once, before the first test of this class touches the
        /// driver or the domain types.
        /// </summary>
        static TympStarTympanometerTests() => MonoWpfTypes.Register();

        /// <summary>
        /// One driver on one stream per test, used in a using block so the client is released when
        /// the test ends.
        /// </summary>
        private sealed class Instrument : IDisposable
        {
            public readonly SerialPortStream Port = new SerialPortStream();
            /// <summary>
            /// Tests raised by the driver, queued so that a test method can wait for them with a
            /// timeout.
            /// </summary>
            public readonly BlockingCollection<Tympanometry> Tests = new BlockingCollection<Tympanometry>();
            private readonly AutoRepeatClient client;

            public Instrument()
            {
                // Kept only for Dispose; the driver reaches the port through this client.
                client = new AutoRepeatClient(Port);
                Tympanometer = new TympStarTympanometer(client);
                Tympanometer.NewTestEvent += Tests.Add;
            }

            public TympStarTympanometer Tympanometer { get; }

            /// <summary>
            /// Frames each record and delivers it with its own Deliver call, in the order given.
            /// </summary>
            public void Send(params string[] records)
            {
                foreach (var record in records)
                {
                    Port.Deliver(Frame(record));
                }
            }

            /// <summary>
            /// Waits up to 15 seconds for the next raised test and fails if none comes or if it is
            /// not a TTest. A test that never completes therefore shows up as a failed assertion
            /// rather than a hang.
            /// </summary>
            public TTest Next<TTest>()
            {
                Assert.True(Tests.TryTake(out var test, TimeSpan.FromSeconds(15)));
                return Assert.IsType<TTest>(test);
            }

            public void Dispose() => client.Dispose();
        }

        /// <summary>
        /// The checksum covers the leading '|' as well as the record and is written as two
        /// upper-case hex digits, followed by CR LF.
        /// </summary>
        internal static string Frame(string record) =>
            "|" + record + ChecksumAlgorithms.CalculateArithmeticSumChecksum(Encoding.ASCII.GetBytes("|" + record)).ToString("X2") + "\r\n";

        /// <summary>
        /// The summary part that leads every test record: record type, sequence number, patient,
        /// tester, facility, probe, date, test type, test number and ear.
        /// </summary>
        private static string Summary(char recordType, string testType, char ear) =>
            recordType + "01" + "Jane Doe".PadRight(45) + "ID42".PadRight(45) + "Dr Lee".PadRight(45) + "Main clinic".PadRight(45) +
            "PRB123".PadRight(9) + "03/14/2019 02:05 PM" + testType + "1" + ear;

        /// <summary>
        /// Auto sequence on, 226 Hz, start at 200 daPa, baseline off, gradient in daPa, volume
        /// 1.05 ml, one line, scale 2, no cursor; the line: Y, normal range, 200 daPa/s, peak 0.75
        /// ml at -50 daPa, downward sweep, gradient 80.
        /// </summary>
        private const string Diagnostic = "1" + " 0" + " 200" + "0" + "1" + "  1050" + "1" + "2" + "-----" +
                                          "L1" + "------" + "0" + "0" + "2" + "   750" + " -50" + "0" + " 80";

        /// <summary>
        /// Auto sequence off, 226 Hz, 15 s, one line: Y, ipsilateral, fixed timing, on 1.5 s, off 1
        /// s, threshold seek from 80 to 105 dB with 0.05 ml steps, 1000 Hz, 50 clicks, 0 daPa,
        /// traces at 90 dB (0.04 ml) and 95 dB (0.12 ml), the second marked with an asterisk.
        /// </summary>
        private const string Threshold = "0" + " 0" + "15000" + "1" + "2" + "-----" +
                                         "L1" + "------" + "0" + "0" + "0" + " 1500" + " 1000" + "--" + "1" + "  5" + " 80" + "105" + "--" +
                                         " 2" + " 50" + "--" + "   0" + "2" + "0" + " 90" + "    40" + " 95" + "   120" + "--" + " 1" + " 1" + "--";

        /// <summary>
        /// Auto sequence on, 226 Hz, 15 s, one line: Y, steady contralateral, on 10 s, 1000 Hz, 50
        /// clicks, 0 daPa, one trace at 95 dB (0.15 ml), decay to half in 4.2 s.
        /// </summary>
        private const string Decay = "1" + " 0" + "15000" + "1" + "3" + "-----" +
                                     "L1" + "------" + "0" + "1" + "-" + "10000" + "-----" + "--" + " 2" + " 50" + "--" + "   0" + "1" + "0" +
                                     " 95" + "   150" + " 4200" + "-----" + "-----" + "-----";

        /// <summary>
        /// An XY data record. The two counts are right-aligned in three characters each and match
        /// the number of points passed for the first and second line, and pairs gives each point as
        /// X then Y in four hex digits each. For example, XyData(3, 0, ...) with six words carries
        /// three points, all on the first line.
        /// </summary>
        private static string XyData(int line1, int line2, string pairs) =>
            "2" + "02" + "1" + line1.ToString().PadLeft(3) + line2.ToString().PadLeft(3) + "  0" + pairs;

        /// <summary>
        /// Sent after the XY data to end a test's records.
        /// </summary>
        private const string EndOfData = "3" + "03";

        /// <summary>
        /// Formats the points with at most three decimals, so the comparison does not depend on
        /// binary rounding of values such as 0.7.
        /// </summary>
        private static void AssertPoints(string expected, System.Collections.Generic.IEnumerable<XyPair> points) =>
            Assert.Equal(expected, string.Join(" ", points.Select(p => $"{p.X:0.###}/{p.Y:0.###}")));

        [Fact]
        public void ADiagnosticTestIsRequestedAcknowledgedAndBuiltFromItsRecords()
        {
            using (var instrument = new Instrument())
            {
                instrument.Tympanometer.RequestTests();
                // The request is written as soon as tests are asked for, before any record
                // arrives.
                Assert.Equal("|1190 11\r\n", instrument.Port.WaitForWritten(text => text.Length > 0));

                // The data words decode as signed 16-bit values: FF38 is -200 daPa and 02EE is 750
                // thousandths, or 0.75 ml. FFCE/0320 and 0064/02BC follow in the same way as
                // -50/0.8 and 100/0.7.
                instrument.Send(Summary('8', " 0", 'R') + Diagnostic, XyData(3, 0, "FF38" + "02EE" + "FFCE" + "0320" + "0064" + "02BC"), EndOfData);
                var test = instrument.Next<DiagnosticTympanometry>();

                Assert.Equal(Ear.Right, test.Ear);
                Assert.Equal("Dr Lee", test.ExaminerName);
                // The summary's "03/14/2019 02:05 PM" comes back as a 24-hour time.
                Assert.Equal(new DateTime(2019, 3, 14, 14, 5, 0), test.CreationDate);
                Assert.Equal(OnOff.On, test.AutoSequence);
                Assert.Equal(ProbeTone.Hz226, test.ProbeTone);
                Assert.Equal(200, test.StartPressure.Value);
                // The settings field "  1050" is read in thousandths of a ml.
                Assert.Equal(1.05, test.EarCanalVolumeOrC1);
                Assert.Equal(TympanometerTypes.TympStar, test.OriginatingDevice);
                var line = Assert.Single(test.Lines);
                Assert.Equal(0.75, line.PeakCompliance);
                Assert.Equal(-50, line.PeakPressure.Value);
                Assert.Equal(PressureRate._200DaPaSec, line.PressureRate);
                Assert.Equal(80, line.PressureGradient);
                // The diagnostic settings carry no cursor ("-----").
                Assert.Null(line.CursorY);
                AssertPoints("-200/0.75 -50/0.8 100/0.7", line.XyPairs);
                // One acknowledgement for each record: the summary, the XY data and the end of
                // data.
                Assert.EndsWith(Ack + Ack + Ack, instrument.Port.WaitForWritten(text => text.EndsWith(Ack + Ack + Ack)));
            }
        }

        [Fact]
        public void AScreeningTestKeepsEachLinesPointsLessTheVolumeAndBothReflexes()
        {
            using (var instrument = new Instrument())
            {
                // 226 Hz, start at 0 daPa, baseline on, no gradient, volume 0.5 ml, a B and a G
                // line; reflexes ipsilateral at 1000 Hz (present) and 4000 Hz (no response).
                var screening = " 0" + "   0" + "1" + "0" + "   500" + "2" + "3" + "-----" +
                                "L1" + "------" + "1" + "0" + "2" + "   400" + " -20" + "0" + "---" +
                                "L2" + "------" + "2" + "0" + "2" + "   300" + "   0" + "0" + "---" +
                                "1" + "1" + "3" + "0" + "3" + "2";
                // Two points per line, and each Y comes back less the 0.5 ml volume. For example,
                // 0x0384 is 900, so 0.9 - 0.5 gives 0.4 at -100 daPa, and 0x03E8 (1000) gives 0.5
                // at 0 daPa. On the second line, 0x0320 gives 0.3 and 0x0352 gives 0.35.
                instrument.Send(Summary('8', " 1", 'L') + screening, XyData(2, 2, "FF9C" + "0384" + "0000" + "03E8" + "FF9C" + "0320" + "0000" + "0352"), EndOfData);
                var test = instrument.Next<ScreeningTympanometry>();

                Assert.Equal(Ear.Left, test.Ear);
                Assert.Equal(0.5, test.EarCanalVolumeOrC1);
                var lines = test.Lines.ToList();
                Assert.Equal(new[] { AdmittanceStatus.B, AdmittanceStatus.G }, lines.Select(l => l.AdmittanceStatus));
                Assert.Equal(-20, lines[0].PeakPressure.Value);
                AssertPoints("-100/0.4 0/0.5", lines[0].XyPairs);
                AssertPoints("-100/0.3 0/0.35", lines[1].XyPairs);
                // Sorted only to give the reflexes a fixed order; each one is then picked out by
                // its frequency.
                var reflexes = test.ScreeningReflexs.OrderBy(r => r.ReflexFrequency.Moniker).ToList();
                Assert.All(reflexes, r => Assert.Equal(ScreeningStimulusEarStatus.Ipsilateral, r.StimulusEarStatus));
                Assert.Equal(ReflexTestResults.Yes, reflexes.Single(r => Equals(r.ReflexFrequency, Stimulus.Tone1000Hz)).ReflexResult);
                Assert.Equal(ReflexTestResults.NR, reflexes.Single(r => Equals(r.ReflexFrequency, Stimulus.Tone4000Hz)).ReflexResult);
            }
        }

        [Fact]
        public void AReflexThresholdRecordGrowsOneReflexPerTraceAndMarksTheMarkedOne()
        {
            using (var instrument = new Instrument())
            {
                // Points of the first reflex, an end marker (X 7FFF), the second's, an end marker.
                instrument.Send(Summary('8', " 2", 'R') + Threshold, XyData(5, 0, "01C20000" + "01F40064" + "7FFF0000" + "01900000" + "7FFF0000"), EndOfData);
                var test = instrument.Next<ReflexGrowthTympanometry>();

                Assert.Equal(Ear.Right, test.Ear);
                Assert.Equal(Stimulus.Tone1000Hz, test.Activator);
                Assert.Equal(StimulusEarStatus.Ipsilateral, test.StimulusEarStatus);
                Assert.Equal(1500, test.OnDuration.Value);
                // Ordered by trace intensity, so reflexes[0] is the 90 dB trace (0.04 ml) and
                // reflexes[1] is the 95 dB one.
                var reflexes = test.Reflexes.OrderBy(r => r.Traces.Single().Intensity.Value).ToList();
                Assert.Equal(2, reflexes.Count);
                Assert.Equal(0.04, reflexes[0].Traces.Single().Amplitude);
                // The raw X values 0x01C2 (450) and 0x01F4 (500) are expected as 0 and 0.05, and Y
                // 0x0064 (100) as 0.1.
                AssertPoints("0/0 0.05/0.1", reflexes[0].XyPairs);
                Assert.False(reflexes[0].Marked);
                Assert.Equal(0.12, reflexes[1].Traces.Single().Amplitude);
                // The second reflex has a single point before its end marker, and the end markers
                // add no points of their own.
                AssertPoints("0/0", reflexes[1].XyPairs);
                Assert.True(reflexes[1].Marked);
                Assert.Equal(TraceType.Asterisk, reflexes[1].TraceType);
                // The start level and minimum change come from the record's threshold-seek
                // settings, " 80" dB and "  5".
                Assert.Equal(80, reflexes[1].StartHearingLevel.Value);
                Assert.Equal(0.05, reflexes[1].MinimumChange);
            }
        }

        [Fact]
        public void AReflexDecayRecordGivesTheDecayWithItsFiftyPercentTime()
        {
            using (var instrument = new Instrument())
            {
                // Two points: X 0 with Y 0x96 (150), and X 0x64 (100) with Y 0x4B (75). The
                // assertion below expects them as 0/0.15 and 200/0.075.
                instrument.Send(Summary('8', " 6", 'L') + Decay, XyData(2, 0, "00000096" + "0064004B"), EndOfData);
                var test = instrument.Next<DecayTympanometry>();

                Assert.Equal(Ear.Left, test.Ear);
                Assert.Equal(StimulusEarStatus.SteadyContralateral, test.StimulusEarStatus);
                Assert.Equal(Stimulus.Tone1000Hz, test.Activator);
                Assert.Equal(10000, test.OnDuration.Value);
                // Read from the record's " 4200" field.
                Assert.Equal(4200, test.FiftyPercentDecayTime.Value);
                var trace = Assert.Single(test.Traces);
                Assert.Equal(95, trace.Intensity.Value);
                Assert.Equal(0.15, trace.Amplitude);
                AssertPoints("0/0.15 200/0.075", test.XyPairs);
            }
        }

        [Fact]
        public void ADamagedRecordIsRefusedSoThatTheInstrumentRepeatsIt()
        {
            using (var instrument = new Instrument())
            {
                var record = Frame(Summary('1', " 0", 'R') + Diagnostic);
                // The last four characters are the checksum digits and CR LF. Replacing the digits
                // with "00" makes the frame fail its check.
                instrument.Port.Deliver(record.Substring(0, record.Length - 4) + "00\r\n");
                // The refusal has its own reply, and no test is raised for the damaged frame.
                Assert.Equal("|1210\r\n", instrument.Port.WaitForWritten(text => text.Length > 0));
                Assert.Empty(instrument.Tests);

                // The same frame resent whole is accepted, as when the instrument repeats it.
                instrument.Port.Deliver(record);
                Assert.Equal(Ear.Right, instrument.Next<DiagnosticTympanometry>().Ear);
            }
        }

        [Fact]
        public void APatientNameRecordReadsBackWithItsNameAndEqualRecordsHashAlike()
        {
            var written = new StringWriter();
            // Written once and then decoded twice below, giving two separate objects built from
            // the same text.
            new PatientNameInputMessage(Request.Send) { PatientName = "Jane Doe" }.Encode(written);

            var names = new[] { written.ToString(), written.ToString() }.Select(TympStarInputMessageFactory.Instance.DecodeMessage).ToList();
            var errors = new[] { "401  2   0", "401  2   0" }.Select(TympStarOutputMessageFactory.Instance.DecodeMessage).ToList();

            Assert.Equal("Jane Doe", Assert.IsType<PatientNameInputMessage>(names[0]).PatientName);
            // Distinct compares with GetHashCode and Equals, so a single survivor means the equal
            // messages also hash alike.
            Assert.Single(names.Distinct());
            Assert.Single(errors.Distinct());
        }

        [Fact]
        public void OutputRecordsEncodeAllTheirFields()
        {
            // The patient name record is built through its constructor from a reader rather than
            // through the output factory. Its length is 3 plus 45 characters.
            var patientName = "901" + "Jane Doe".PadRight(45);
            var records = new[] { "401  2   0", Summary('8', " 2", 'R') + Threshold, Summary('8', " 6", 'L') + Decay }
                .Select(record => (record, TympStarOutputMessageFactory.Instance.DecodeMessage(record)))
                .Append((patientName, new PatientNameOutputMessage(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(patientName))))));

            foreach (var (record, message) in records)
            {
                var written = new StringWriter();
                message.Encode(written);
                // Each field is written at its fixed width, so a record comes back at its length.
                Assert.Equal(record.Length, written.ToString().Length);
            }
        }

        [Fact]
        public void InstrumentErrorsAndUnsupportedTestsAreReportedByName()
        {
            using (var instrument = new Instrument())
            {
                var reports = new BlockingCollection<string>();
                instrument.Tympanometer.MessageErrorEvent += reports.Add;
                instrument.Tympanometer.UnsupportedTestEvent += reports.Add;

                // An instrument error record ('4') followed by a summary of test type " 9". Both
                // events feed the same queue, so the reports are taken in arrival order.
                instrument.Send("4" + "01" + "  2" + "   0", Summary('1', " 9", 'R'));

                Assert.True(reports.TryTake(out var error, TimeSpan.FromSeconds(15)));
                Assert.Equal("The TympStar is in a state in which it cannot send tests.", error);
                Assert.True(reports.TryTake(out var unsupported, TimeSpan.FromSeconds(15)));
                // An unsupported test type is reported by name, and no test is raised for it.
                Assert.Equal("MultiHz", unsupported);
            }
        }

        [Fact]
        public void EachArrivalAsksForTheNextTestAfterTheQuietPeriod()
        {
            using (var instrument = new Instrument())
            {
                instrument.Tympanometer.RequestTests();
                // Waits until the first request has been written before the instrument's answer is
                // sent.
                instrument.Port.WaitForWritten(text => text.Length > 0);
                // The instrument answers after a moment.
                Thread.Sleep(1000);
                instrument.Send(Summary('1', " 0", 'R') + Diagnostic);
                // This type '1' summary is sent with no XY or end record, yet still yields the
                // test.
                instrument.Next<DiagnosticTympanometry>();

                var written = instrument.Port.WaitForWritten(text => text.EndsWith("|1190 21\r\n"));
                // The written text must be exactly the first request, one acknowledgement for the
                // record and then a second, different request, with nothing in between.
                Assert.Equal("|1190 11\r\n" + Ack + "|1190 21\r\n", written);
            }
        }
    }
}
