namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders
{
    using System;
    using System.Globalization;
    using System.IO;
    using ValbeLia.IxtadorCore.Domain.Communication;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.Instruments.Legacy.Messages.Encoders;

    /// <summary>
    ///     An encoder for volume values.
    /// </summary>
    public class VolumeEncoder : IEncoder<Volume>
    {
        private readonly int numberOfCharacters;
        private readonly string format;
        /// <summary>
        /// Volumes are sent as unsigned hex in 1/64 units: 1.5 becomes 96, written "0060" with four
        /// characters.
        /// </summary>
        private const double ScalingFactor = 64;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="VolumeEncoder" />
        ///     class.
        /// </summary>
        /// <param name="numberOfCharacters">The number of characters to use during encoding.</param>
        public VolumeEncoder(int numberOfCharacters)
        {
            // A zero or negative width would make the "X" format and the fixed-length read
            // meaningless, so it is rejected here.
            if (numberOfCharacters <= 0)
            {
                throw new FrameworkException("The number of characters must be greater than 0.");
            }

            this.numberOfCharacters = numberOfCharacters;
            this.format = $"X{numberOfCharacters}";
        }

        /// <summary>
        ///     See <see cref="IEncoder{T}.NumberOfCharacters" />.
        /// </summary>
        public int NumberOfCharacters => this.numberOfCharacters;

        /// <summary>
        ///     See <see cref="IEncoder{T}.Encode" />.
        /// </summary>
        public void Encode(TextWriter textWriter, Volume volume)
        {
            if (textWriter is null)
            {
                return;
            }

            // A missing volume is written as zero, so the field keeps its width.
            var doubleValue = volume?.Value ?? 0;
            // Convert.ToUInt16 rounds to nearest even and throws OverflowException for negative
            // results or values of 65535.5/64 and above, so negative volumes never reach the
            // truncation below.
            var stringToWrite = Convert.ToUInt16(doubleValue * ScalingFactor).ToString(this.format);
            if (doubleValue < 0 && stringToWrite.Length > this.numberOfCharacters)
            {
                stringToWrite = stringToWrite.Substring(stringToWrite.Length - this.numberOfCharacters, this.numberOfCharacters);
            }

            // A trailing space is replaced by "0" before padding to the configured width.
            if (stringToWrite.Length > 0 && stringToWrite[stringToWrite.Length - 1] == ' ')
            {
                stringToWrite = "0";
            }

            textWriter.Write(stringToWrite.TrimPad(this.numberOfCharacters));
        }

        /// <summary>
        ///     See <see cref="IEncoder{T}.Decode" />.
        /// </summary>
        public Volume Decode(TextReader textReader)
        {
            // Decoding divides by 64 and rounds to two places, so 0x61 (97) reads back as 1.52,
            // not the exact 1.515625.
            return textReader is null
                ? null
                : new Volume(Math.Round(
                    uint.Parse(
                            StreamUtil.ReadCharacters(textReader, this.numberOfCharacters),
                            NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite) /
                        ScalingFactor,
                    2,
                    MidpointRounding.AwayFromZero));
        }
    }
}
