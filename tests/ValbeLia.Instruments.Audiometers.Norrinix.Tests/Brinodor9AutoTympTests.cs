using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.Instruments.Audiometers.Norrinix;
using ValbeLia.Instruments.Audiometers.Norrinix.Communication;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Tests.Shared;
using TestSupport;
using Xunit;

namespace Norrinix.Tests
{
    public class Brinodor9AutoTympTests
    {
        static Brinodor9AutoTympTests() => MonoWpfTypes.Register();

        private const string Ack = "\u0006";
        private const string Nak = "\u0015";

        /// <summary>
        /// A record as the instrument sends it: ':', the text, the two hex digits of the byte sum of
        /// ':' and the text, CR LF. The text starts with the header: record type, sequence number,
        /// record index and record count (one hex digit each) and five reserved dashes.
        /// </summary>
        private static string Frame(string text) =>
            ":" + text + ChecksumAlgorithms.CalculateArithmeticSumChecksum(Encoding.ASCII.GetBytes(":" + text)).ToString("X2") + "\r\n";

        /// <summary>
        /// Audiometry, record 1 of 2: right ear on phones ("02"), then 125 to 8000 Hz as twice the
        /// level in four hex digits, 250 more for no response, "8000" for not tested: 250 Hz 10 dB,
        /// 500 Hz 15 dB, 1000 Hz 20 dB, 2000 Hz 25 dB, 4000 Hz 45 dB with no response.
        /// </summary>
        private const string AudiometryRecord = "y112-----02" + "8000" + "0014" + "001E" + "8000" + "0028" + "8000" + "0032" + "8000" + "0154" + "8000" + "8000";

        /// <summary>
        /// Tympanometry and reflex at 226 Hz, record 2 of 2: left ear ("01"), ear canal 1.0 ml and
        /// peak compliance 0.5 ml (sixty-fourths of a ml in four hex digits), peak pressure -25 and
        /// gradient pressure 80 daPa, end index 4, no slow or fast index ("FF"), 88 compliance
        /// samples in two hex digits (0.25, 0.5, 1.0, 0.5, 0.25 ml, then zeros), axis scale 1.5 ml
        /// ("0F"), one reflex test, two unused characters and four reflex tests: 0x25 is 95 dB at
        /// 2000 Hz ipsilateral with a reflex, baseline 0.5 and reflex average 0.75 ml, ten samples.
        /// </summary>
        private static readonly string Tympanometry226HzRecord =
            "x122-----01" + "0040" + "0020" + "FFE7" + "0050" + "04" + "FF" + "FF" +
            "1020402010" + string.Concat(Enumerable.Repeat("00", 83)) + "0F" + "01" + "--" +
            "25" + "0020" + "0030" + string.Concat(Enumerable.Repeat("0028", 8)) + "00000000" +
            string.Concat(Enumerable.Repeat("00" + string.Concat(Enumerable.Repeat("0000", 12)), 3));

        [Fact]
        public void AnAudiometryAndA226HzRecordReachTheAutoTympAndComeOutAsTestBatteries()
        {
            var port = new SerialPortStream();
            var autoTymp = new Brinodor9AutoTymp(new Client(port));
            try
            {
                var published = new BlockingCollection<string>();
                autoTymp.PropertyChanged += (sender, e) => published.Add(e.PropertyName);

                port.Deliver(Frame(AudiometryRecord) + Frame(Tympanometry226HzRecord));

                var names = new[] { published.Take(new CancellationTokenSource(15000).Token), published.Take(new CancellationTokenSource(5000).Token) };
                Assert.Contains(Brinodor9AutoTymp.TestBatteryPropertyName, names);
                Assert.Contains(Brinodor9AutoTymp.TympanometryTestBatteryPropertyName, names);
                Assert.Equal(Ack + Ack, port.Written);

                var audiometry = (SoundAudiometry) autoTymp.TestBattery.Single();
                Assert.Equal(Ear.Right, audiometry.Ear);
                var details = audiometry.TestDetails.ToDictionary(detail => detail.Frequency);
                Assert.Equal(new[] { FrequencyUtil.F250, FrequencyUtil.F500, FrequencyUtil.F1000, FrequencyUtil.F2000, FrequencyUtil.F4000 }, details.Keys);
                Assert.Equal(new Decibel(15), details[FrequencyUtil.F500].TestEarThreshold);
                Assert.Equal(CompletionStatus.Successful, details[FrequencyUtil.F500].CompletionStatus);
                Assert.Equal(new Decibel(45), details[FrequencyUtil.F4000].TestEarThreshold);
                Assert.Equal(CompletionStatus.NoResponse, details[FrequencyUtil.F4000].CompletionStatus);

                var tympanometry = (ScreeningTympanometry) autoTymp.TympanometryTestBattery.Single();
                Assert.Equal(Ear.Left, tympanometry.Ear);
                Assert.Equal(ProbeTone.Hz226, tympanometry.ProbeTone);
                Assert.Equal(1.0, tympanometry.EarCanalVolumeOrC1);
                Assert.Equal(new Pressure(80), tympanometry.StartPressure);
                var line = tympanometry.Lines.Single();
                Assert.Equal(new Pressure(-25), line.PeakPressure);
                Assert.Equal(0.5, line.PeakCompliance);
                // Pressures step out from the peak sample: 12 daPa a sample to its left, 12 to its right.
                Assert.Equal(new[] { -1d, -13, -25, -37, -49 }, line.XyPairs.Select(point => point.X));
                var reflex = tympanometry.ScreeningReflexs.Single();
                Assert.Equal(ScreeningStimulusEarStatus.Ipsilateral, reflex.StimulusEarStatus);
                Assert.Equal(ValbeLia.IxtadorTympanometry.Domain.Model.Stimulus.Tone2000Hz, reflex.ReflexFrequency);
                Assert.Equal(ReflexTestResults.RefexDetected, reflex.ReflexResult);
            }
            finally
            {
                autoTymp.Dispose();
            }
        }

        [Fact]
        public void RecordsCompareByTheirResultsAndATympanometryRecordIsNotWrittenAsItsHeaderAlone()
        {
            // Each record beside a copy whose first result (125 Hz, ear canal volume) differs.
            foreach (var (record, result) in new[] { (AudiometryRecord, "0014"), (Tympanometry226HzRecord, "0041") })
            {
                var changed = record.Substring(0, 11) + result + record.Substring(15);
                Assert.Equal(OutputMessageFactory.Instance.DecodeMessage(record), OutputMessageFactory.Instance.DecodeMessage(record));
                Assert.NotEqual(OutputMessageFactory.Instance.DecodeMessage(record), OutputMessageFactory.Instance.DecodeMessage(changed));
            }

            // Its reflex tests are read-only, so writing the record fails instead of dropping them.
            Assert.Throws<NotSupportedException>(() => OutputMessageFactory.Instance.DecodeMessage(Tympanometry226HzRecord).Encode(new StringWriter()));
        }

        [Fact]
        public void A226HzCurvePeakingAtItsFirstSampleWithPeakPressureMinus400StartsAt200()
        {
            // As Tympanometry226HzRecord, but the peak pressure is -400 daPa ("FE70"), the end index 2
            // and the first of the samples 1.0, 0.5, 0.25 ml the highest; no reflex test.
            var record = "x122-----01" + "0040" + "0020" + "FE70" + "0050" + "02" + "FF" + "FF" +
                "402010" + string.Concat(Enumerable.Repeat("00", 85)) + "0F" + "00" + "--" +
                string.Concat(Enumerable.Repeat("00" + string.Concat(Enumerable.Repeat("0000", 12)), 4));

            var message = (TympanometryAndReflexTestResults226HzMessage) OutputMessageFactory.Instance.DecodeMessage(record);

            Assert.Equal(new Pressure(200), message.PeakPressure);
            Assert.Equal(new[] { 200, 188, 176 }, message.MeasurementPoints.Select(point => point.Pressure.Value));
        }

        [Fact]
        public void A1000HzRecordWithA1000HzReflexTestIsDecoded()
        {
            // Tympanometry and reflex at 1000 Hz: left ear, ear canal 1.0 ml, peak compliance 0.5 ml,
            // peak pressure -25 and gradient pressure 80 daPa, end index 2, 200 compliance and 200
            // pressure samples in four hex digits, axis scale 5 ml ("0F"), one reflex test and four
            // reflex tests: 0x15 is 95 dB at 1000 Hz ipsilateral with a reflex.
            var record = "z111-----01" + "0040" + "0020" + "FFE7" + "0050" + "02" +
                "001000200010" + string.Concat(Enumerable.Repeat("0000", 197)) + string.Concat(Enumerable.Repeat("0000", 200)) + "0F" + "01" +
                "15" + "0020" + "0030" + string.Concat(Enumerable.Repeat("0000", 10)) +
                string.Concat(Enumerable.Repeat("00" + string.Concat(Enumerable.Repeat("0000", 12)), 3));

            var message = (TympanometryAndReflexTestResults1000HzMessage) OutputMessageFactory.Instance.DecodeMessage(record);

            var reflex = message.ReflexTests.Single();
            Assert.Equal(FrequencyUtil.F1000, reflex.Frequency);
            Assert.Equal(new Decibel(95), reflex.IntensityLevel);
            Assert.Equal(ReflexTestResults.RefexDetected, reflex.ReflexResult);
        }

        [Fact]
        public void AMissingVolumeKeepsItsFieldWidth()
        {
            var encoder = new VolumeEncoder(4);
            var writer = new StringWriter();

            encoder.Encode(writer, null);
            encoder.Encode(writer, new Volume(1.5));

            Assert.Equal("00000060", writer.ToString());
            var reader = new StringReader(writer.ToString());
            Assert.Equal(new[] { 0, 1.5 }, new[] { encoder.Decode(reader).Value, encoder.Decode(reader).Value });
        }

        [Fact]
        public void ARecordWithABadChecksumIsAnsweredWithNakAndDropped()
        {
            var port = new SerialPortStream();
            using (var client = new Client(port))
            {
                var received = new BlockingCollection<IMessage>();
                client.MessageReceivedEvent += received.Add;

                port.Deliver(":" + AudiometryRecord + "00\r\n");

                Assert.Equal(Nak, port.WaitForWritten(text => text.Length > 0));
                Assert.False(received.TryTake(out _, 200));
            }
        }

        [Fact]
        public void ARecordOfAnUnknownTypeBecomesAnUnknownMessage()
        {
            var port = new SerialPortStream();
            using (var client = new Client(port))
            {
                var received = new BlockingCollection<IMessage>();
                client.MessageReceivedEvent += received.Add;

                var record = Frame("q111-----");
                port.Deliver(record);

                Assert.True(received.TryTake(out var message, 15000));
                Assert.Equal(record.Substring(1, record.Length - 3), Assert.IsAssignableFrom<UnknownMessage>(message).EncodedMessage);
                Assert.Equal(Ack, port.Written);
            }
        }
    }
}
