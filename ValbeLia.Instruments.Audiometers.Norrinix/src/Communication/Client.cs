/*
 * Receives framed messages from the base channel and checks each one's trailing two-character
 * checksum, recomputed over the start token and the message body. It answers every non-empty
 * message with an acknowledgement or a rejection. It decodes each valid message and drops one that
 * repeats the previous sequence number and record index. Otherwise it publishes the decoded
 * message as LastMessageReceived. The last identifiers and a reused StringBuilder are per-instance
 * state shared across calls.
 */
namespace ValbeLia.Instruments.Audiometers.Norrinix.Communication
{
    using System.IO;
    using System.Text;
    using ValbeLia.IxtadorCore.Domain.Communication;
    using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output;
    using ValbeLia.Instruments.Legacy.Communication;
    using NLog;

    /// <summary>
    ///     A wrapper around Norrinix's serial protocol.
    /// </summary>
    public class Client : Protocol
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly AdHocMessage AckMessage = new AdHocMessage(((char) 0x06).ToString());
        private static readonly AdHocMessage NakMessage = new AdHocMessage(((char) 0x15).ToString());
        private static readonly OutputMessageFactory OutputMessageFactoryInstance = OutputMessageFactory.Instance;
        private readonly StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Starting both identifiers at int.MinValue means the first message counts as a repeat
        /// only if it carries int.MinValue for both.
        /// </summary>
        private int lastSequenceNumber = int.MinValue;
        private int lastRecordIndex = int.MinValue;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="Client" />
        ///     class.
        /// </summary>
        /// <param name="stream">
        ///     The <see cref="Stream" /> over which to communicate with the Norrinix; this <see cref="Stream" />
        ///     is logically owned by this <see cref="Protocol" />.
        /// </param>
        public Client(Stream stream)
            : base(stream)
        {
        }

        /// <summary>
        ///     See <see cref="MessageChannel.OnReceivedEncodedMessage" />.
        /// </summary>
        protected override void OnReceivedEncodedMessage(string encodedMessage)
        {
            if (string.IsNullOrEmpty(encodedMessage))
            {
                return;
            }

            var isMessageValid = IsEncodedMessageValid(encodedMessage);
            // The reply is sent before decoding and the duplicate check, so repeated messages are
            // still acknowledged.
            this.SendMessage(isMessageValid ? AckMessage : NakMessage);
            if (!isMessageValid)
            {
                Logger.Debug("Ignoring invalid encoded message '" + encodedMessage + "'.");
                return;
            }

            var outputMessage = OutputMessageFactoryInstance.DecodeMessage(encodedMessage);
            // A message is a repeat only when both identifiers match the previous accepted
            // message; sequence 3 with record 1 after sequence 3 with record 0 is accepted.
            if (outputMessage.SequenceNumber == this.lastSequenceNumber &&
                outputMessage.RecordIndex == this.lastRecordIndex)
            {
                Logger.Debug(
                    $"Ignoring duplicate encoded message with sequence number {this.lastSequenceNumber}, record index {this.lastRecordIndex}, encoded message '{encodedMessage}'.");
                return;
            }

            // These fields are updated only for accepted messages, so rejected or repeated
            // messages never move the comparison baseline.
            this.lastSequenceNumber = outputMessage.SequenceNumber;
            this.lastRecordIndex = outputMessage.RecordIndex;
            this.LastMessageReceived = outputMessage;
        }

        /// <summary>
        ///     See <see cref="MessageChannel.CalculateAndEncodeChecksum" />.
        /// </summary>
        protected override string CalculateAndEncodeChecksum(byte[] datumToChecksum) =>
            EncodeChecksum(ChecksumAlgorithms.CalculateArithmeticSumChecksum(datumToChecksum));

        private bool IsEncodedMessageValid(string encodedMessage)
        {
            // Anything shorter than two characters cannot hold the checksum field.
            if (encodedMessage is null || encodedMessage.Length < 2)
            {
                return false;
            }

            // For "0102A5", the checksum field is "A5" and the checksum is computed over ":0102".
            var checksumStart = encodedMessage.Length - 2;
            var checksumEncoded = encodedMessage.Substring(checksumStart, 2);
            this.stringBuilder.Clear();
            this.stringBuilder.Append(StartToken);
            this.stringBuilder.Append(encodedMessage.Substring(0, checksumStart));
            // EncodeChecksum produces uppercase hex and the comparison is ordinal, so a lowercase
            // checksum such as "a5" does not match.
            return checksumEncoded == EncodeChecksum(CalculateChecksum(this.stringBuilder.ToString()));
        }
    }
}
