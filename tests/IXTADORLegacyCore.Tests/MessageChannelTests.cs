using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Tests.Shared;
using Xunit;

namespace IXTADORLegacyCore.Tests
{
    public class MessageChannelTests
    {
        /// <summary>
        /// A channel framed like the serial audiometers' records: ':' ... checksum CR LF.
        /// </summary>
        private sealed class RecordChannel : MessageChannel
        {
            public readonly BlockingCollection<string> Received = new BlockingCollection<string>();

            public RecordChannel(Stream stream) : base(stream, ":", "\r\n")
            {
            }

            protected override void OnReceivedEncodedMessage(string encodedMessage) => Received.Add(encodedMessage);

            protected override string CalculateAndEncodeChecksum(byte[] datumToChecksum) =>
                ChecksumAlgorithms.CalculateArithmeticSumChecksum(datumToChecksum).ToString("X2");
        }

        private static string Next(RecordChannel channel)
        {
            Assert.True(channel.Received.TryTake(out var record, TimeSpan.FromSeconds(15)));
            return record;
        }

        [Fact]
        public void RecordsAreCutOutOfTheIncomingTextWhateverTheReadsBring()
        {
            var port = new SerialPortStream();
            using (var channel = new RecordChannel(port))
            {
                port.Deliver("noise:AB");
                port.Deliver("C1\r\n:DE\r");
                port.Deliver("\n");

                Assert.Equal("ABC1", Next(channel));
                Assert.Equal("DE", Next(channel));
            }
        }

        [Fact]
        public void RecordsGoOutFramedWithTheirChecksumAndAdHocMessagesGoBare()
        {
            var port = new SerialPortStream();
            using (var channel = new RecordChannel(port))
            {
                channel.SendMessage(new UnknownMessage("AB"));
                channel.SendMessage(new AdHocMessage("\u0006"));

                // ':' + 'A' + 'B' = 58 + 65 + 66 = 0xBD
                Assert.Equal(":ABBD\r\n\u0006", port.WaitForWritten(text => text.EndsWith("\u0006")));
            }
        }

        [Fact]
        public void APulledPortEndsTheChannelWithOneCommunicationError()
        {
            var port = new SerialPortStream();
            var errors = 0;
            var channel = new RecordChannel(port);
            channel.CommunicationErrorEvent += () => Interlocked.Increment(ref errors);

            port.Pull();
            SpinWait.SpinUntil(() => errors > 0, TimeSpan.FromSeconds(15));
            channel.SendMessage(new UnknownMessage("AB"));
            channel.Dispose();

            Assert.Equal(1, errors);
            Assert.Equal(string.Empty, port.Written);
        }
    }
}
