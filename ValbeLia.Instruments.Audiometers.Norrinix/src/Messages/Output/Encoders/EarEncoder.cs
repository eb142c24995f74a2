namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders
{
    using System.IO;
    using ValbeLia.IxtadorCore.Domain.Communication;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.Instruments.Legacy.Messages.Encoders;

    /// <summary>
    ///     An encoder for ears.
    /// </summary>
    public class EarEncoder : IEncoder<Ear>
    {
        /// <summary>
        /// Two hex characters with no sign handling; encoding writes 1 for the left ear and 2 for
        /// the right.
        /// </summary>
        private static readonly HexadecimalEncoder Encoder = new HexadecimalEncoder(2, false);

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="EarEncoder" />
        ///     class.
        /// </summary>
        private EarEncoder()
        {
        }

        /// <summary>
        ///     The singleton instance of this class.
        /// </summary>
        public static readonly EarEncoder Instance = new EarEncoder();

        /// <summary>
        ///     See <see cref="IEncoder{T}.NumberOfCharacters" />.
        /// </summary>
        public int NumberOfCharacters => Encoder.NumberOfCharacters;

        /// <summary>
        ///     See <see cref="IEncoder{T}.Encode" />.
        /// </summary>
        public void Encode(TextWriter textWriter, Ear value)
        {
            if (textWriter is null || value is null)
            {
                return;
            }

            // Every non-left ear, including any value other than Ear.Left, is written as 2
            // (right).
            Encoder.Encode(textWriter, value == Ear.Left ? 1 : 2);
        }

        /// <summary>
        ///     See <see cref="IEncoder{T}.Decode" />.
        /// </summary>
        public Ear Decode(TextReader textReader)
        {
            if (textReader is null)
            {
                return null;
            }

            var value = Encoder.Decode(textReader);
            // Only the low two bits are checked, so a decoded value of 5 reads as left and 6 as
            // right; 0 or 3 in those bits is rejected.
            var valueNibble = value & 3;
            if (valueNibble != 1 && valueNibble != 2)
            {
                // Throws rather than returning null, so a bad ear value fails the whole decode.
                throw new FrameworkException("Malformed encoded ear value; the value '{0}' does not specify either the left or right ear.", value);
            }

            return valueNibble == 1 ? Ear.Left : Ear.Right;
        }
    }
}
