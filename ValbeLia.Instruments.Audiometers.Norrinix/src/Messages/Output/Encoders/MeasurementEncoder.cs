/*
 * Encodes a hearing-level measurement as one hexadecimal field through a four-character
 * HexadecimalEncoder. A null measurement maps to the -32768 value, and Decode maps that value back
 * to null. Otherwise the field is twice the hearing level, plus 250 when the measurement has no
 * response. Decode treats values from 230 up as no response. Both directions clamp the level to
 * -10..100 and log a warning when they do.
 */
namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders
{
    using System;
    using System.IO;
    using ValbeLia.IxtadorCore.Domain.Communication;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.Instruments.Legacy.Messages.Encoders;
    using ValbeLia.Instruments.Legacy.Messages.Output;
    using NLog;

    /// <summary>
    ///     An encoder for measurements.
    /// </summary>
    public sealed class MeasurementEncoder : IEncoder<Measurement>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const int IsNotTestedEncodedValue = -32768;
        private const int NoResponseHearingLevelFlagAndAdjustmentValue = 250;
        private const int MinimumHearingLevelValue = -10;
        private const int MaximumHearingLevelValue = 100;
        private static readonly HexadecimalEncoder Encoder = new HexadecimalEncoder(4, false);

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MeasurementEncoder" />
        ///     class.
        /// </summary>
        private MeasurementEncoder()
        {
        }

        /// <summary>
        ///     The singleton instance of this class.
        /// </summary>
        public static readonly MeasurementEncoder Instance = new MeasurementEncoder();

        /// <summary>
        ///     See <see cref="IEncoder{T}.NumberOfCharacters" />.
        /// </summary>
        public int NumberOfCharacters => Encoder.NumberOfCharacters;

        /// <summary>
        ///     See <see cref="IEncoder{T}.Encode" />.
        /// </summary>
        public void Encode(TextWriter textWriter, Measurement measurement)
        {
            if (textWriter is null)
            {
                return;
            }

            if (measurement is null)
            {
                Encoder.Encode(textWriter, IsNotTestedEncodedValue);
                return;
            }

            // The hearing level is truncated toward zero before doubling, so 35.7 dB becomes 35
            // and encodes as 70.
            var valueToEncode = FixHearingLevelIfNeeded((int) (double) measurement.HearingLevel) * 2;
            if (measurement.HasNoResponse)
            {
                // For example, 35 dB with no response encodes as 70 + 250 = 320.
                valueToEncode += NoResponseHearingLevelFlagAndAdjustmentValue;
            }

            Encoder.Encode(textWriter, valueToEncode);
        }

        /// <summary>
        ///     See <see cref="IEncoder{T}.Decode" />.
        /// </summary>
        public Measurement Decode(TextReader textReader)
        {
            if (textReader is null)
            {
                return null;
            }

            var value = Encoder.Decode(textReader);
            if (value == IsNotTestedEncodedValue)
            {
                return null;
            }

            // The threshold is 250 + 2 × (-10) = 230. A responding value is at most 2 × 100 = 200,
            // so the two ranges do not overlap. Decoding 320 gives no response, then 70 and 35 dB,
            // while 40 decodes as 20 dB with a response.
            var hasNoResponse = value >= NoResponseHearingLevelFlagAndAdjustmentValue + 2 * MinimumHearingLevelValue;
            if (hasNoResponse)
            {
                value -= NoResponseHearingLevelFlagAndAdjustmentValue;
            }

            // Integer division truncates, so an odd value such as 71 decodes as 35 dB.
            return new Measurement(new Decibel(FixHearingLevelIfNeeded(value / 2)), hasNoResponse);
        }

        private static int FixHearingLevelIfNeeded(int hearingLevel)
        {
            if (MinimumHearingLevelValue <= hearingLevel && hearingLevel <= MaximumHearingLevelValue)
            {
                return hearingLevel;
            }

            var originalValue = hearingLevel;
            // Out-of-range values are clamped, so 120 becomes 100 and -15 becomes -10.
            hearingLevel = Math.Min(Math.Max(hearingLevel, MinimumHearingLevelValue), MaximumHearingLevelValue);
            Logger.Warn($"Hearing level value of {originalValue} is outside of allowed range of {MinimumHearingLevelValue} to {MaximumHearingLevelValue}; the value was adjusted to {hearingLevel}.");
            return hearingLevel;
        }
    }
}
