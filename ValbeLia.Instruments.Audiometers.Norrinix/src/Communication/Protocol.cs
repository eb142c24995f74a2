namespace ValbeLia.Instruments.Audiometers.Norrinix.Communication
{
    using System.IO;
    using System.Text;
    using ValbeLia.Instruments.Legacy.Communication;

    /// <summary>
    ///     A wrapper around the Norrinix's serial protocol.
    /// </summary>
    public abstract class Protocol : MessageChannel
    {
        /// <summary>
        ///     The start token within encoded messages.
        /// </summary>
        protected static readonly string StartToken = ":";

        /// <summary>
        ///     The end token within encoded messages.
        /// </summary>
        protected static readonly string EndToken = "\r\n";

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="Protocol" />
        ///     class.
        /// </summary>
        /// <param name="stream">
        ///     The <see cref="Stream" /> over which to communicate with the Norrinix; this <see cref="Stream" />
        ///     is logically owned by this <see cref="Protocol" />.
        /// </param>
        protected Protocol(Stream stream)
            : base(stream, StartToken, EndToken)
        {
        }

        /// <summary>
        ///     Calculates an arithmetic sum checksum for the specified message.
        /// </summary>
        /// <param name="message">The message for which a checksum is to be calculated.</param>
        /// <returns>An appropriate checksum.</returns>
        protected static int CalculateChecksum(string message) =>
            ChecksumAlgorithms.CalculateArithmeticSumChecksum(Encoding.ASCII.GetBytes(message));

        /// <summary>
        ///     Encodes a checksum for network transport.
        /// </summary>
        /// <param name="checksum">The checksum to encode for network transport.</param>
        /// <returns>The checksum, expressed as a sequence of serializable numeric chars.</returns>
        protected static string EncodeChecksum(int checksum) => checksum.ToString(@"X2");
    }
}
