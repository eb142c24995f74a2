using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Input;
using ValbeLia.Instruments.Legacy.Communication;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Communication
{
    /// <summary>
    /// The audiometer's end of the IXTADOR 61 serial link, for a program that plays the
    /// instrument: it reads the PC's records (':' and the text, ended by a line feed, as
    /// Ixtador61Locator writes them) and sends records framed as ':', the text, a two-digit hex
    /// checksum of both and CR LF, which Ixtador61Locator reads.
    /// </summary>
    public class Server : MessageChannel
    {
        private const string StartToken = ":";

        private const string EndToken = "\n";

        /// <summary>
        /// The acknowledgement (ASCII ACK), sent bare.
        /// </summary>
        public static readonly IMessage AckMessage = new AdHocMessage(((char)0x06).ToString());

        /// <param name="stream">The link to the PC; the server owns it.</param>
        public Server(Stream stream) : base(stream, StartToken, EndToken)
        {
        }

        protected override void OnReceivedEncodedMessage(string encodedMessage)
        {
            LastMessageReceived = InputMessageFactory.Instance.DecodeMessage(encodedMessage.TrimEnd('\r'));
        }

        /// <summary>
        /// The checksum and the carriage return; the line feed that ends a record is the end token.
        /// </summary>
        protected override string CalculateAndEncodeChecksum(byte[] datumToChecksum) =>
            ChecksumAlgorithms.CalculateArithmeticSumChecksum(datumToChecksum).ToString("X2") + "\r";
    }
}
