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
    ///     An encoder for pressure values.
    /// </summary>
    public class PressureEncoder : IEncoder<Pressure>
    {
        /// <summary>
        /// Pressures travel as exactly four hex characters holding a signed 16-bit value.
        /// </summary>
        private const int EncodedCharacterCount = 4;
        private static readonly string format = $"X{EncodedCharacterCount}";
        private readonly int? nullValueEquivalent;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="PressureEncoder" />
        ///     class.
        /// </summary>
        public PressureEncoder()
        {
            this.nullValueEquivalent = null;
        }

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="PressureEncoder" />
        ///     class.
        /// </summary>
        /// <param name="nullValueEquivalent">
        ///     The value to treat as a null upon encoding; if <code>null</code>, encoding a
        ///     <code>null</code>
        ///     value will result in an exception.
        /// </param>
        public PressureEncoder(int nullValueEquivalent)
        {
            this.nullValueEquivalent = nullValueEquivalent;
        }

        /// <summary>
        ///     See <see cref="IEncoder{T}.NumberOfCharacters" />.
        /// </summary>
        public int NumberOfCharacters => EncodedCharacterCount;

        /// <summary>
        ///     See <see cref="IEncoder{T}.Encode" />.
        /// </summary>
        public void Encode(TextWriter textWriter, Pressure pressure)
        {
            if (textWriter is null)
            {
                return;
            }

            int intValue = 0;
            if (pressure is null)
            {
                // With no null equivalent configured, a null pressure cannot be represented and
                // encoding throws.
                if (!this.nullValueEquivalent.HasValue)
                {
                    throw new Exception("No value to store as a null.");
                }

                intValue = this.nullValueEquivalent.Value;
            }
            else
            {
                intValue = pressure.Value;
            }

            // Convert.ToInt16 throws OverflowException for values outside -32768..32767. "X4" of a
            // short already gives four two's-complement digits, e.g. -100 becomes "FF9C".
            var stringToWrite = Convert.ToInt16(intValue).ToString(format);
            // Keeps only the last four characters if the hex text comes out longer for a negative
            // value.
            if (intValue < 0 && stringToWrite.Length > EncodedCharacterCount)
            {
                stringToWrite = stringToWrite.Substring(stringToWrite.Length - EncodedCharacterCount, EncodedCharacterCount);
            }

            // A trailing space is replaced by "0" before padding to four characters.
            if (stringToWrite.Length > 0 && stringToWrite[stringToWrite.Length - 1] == ' ')
            {
                stringToWrite = "0";
            }

            textWriter.Write(stringToWrite.TrimPad(EncodedCharacterCount));
        }

        /// <summary>
        ///     See <see cref="IEncoder{T}.Decode" />.
        /// </summary>
        public Pressure Decode(TextReader textReader)
        {
            if (textReader is null)
            {
                return null;
            }

            // Parsing as short reads "FF9C" back as -100, so the sign round-trips.
            var intValue = short.Parse(
                StreamUtil.ReadCharacters(textReader, EncodedCharacterCount),
                NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite);
            // A decoded value equal to the configured null equivalent comes back as null; every
            // other value becomes a Pressure.
            return !this.nullValueEquivalent.HasValue || this.nullValueEquivalent.Value != intValue ? new Pressure(intValue) : null;
        }
    }
}
