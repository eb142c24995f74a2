using System;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages.Output;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output.Encoders
{
    /// <summary>
    /// A measurement as four hexadecimal digits holding a signed count of half decibels, so 10.5 dB
    /// is "  15" and -2 dB is "FFFC". No response adds 300. A missing test-ear level is written
    /// as "8000" (not tested); a missing masking level beside a tested ear as "7FFF". Both read
    /// back as no measurement.
    /// </summary>
    public sealed class MeasurementEncoder : IEncoder<Measurement>
    {
        private const int NotTestedValue = -32768;
        private const int NotMaskedValue = 32767;
        private const int NoResponseOffset = 300;
        private const int MinimumNoResponseValue = 260;
        private const int MaximumNoResponseValue = 540;

        private static readonly HexadecimalEncoder Encoder = new HexadecimalEncoder(4, true);

        public static readonly MeasurementEncoder Instance = new MeasurementEncoder(NotTestedValue);

        public static readonly MeasurementEncoder MaskingInstance = new MeasurementEncoder(NotMaskedValue);

        private readonly int missingValue;

        private MeasurementEncoder(int missingValue)
        {
            this.missingValue = missingValue;
        }

        public int NumberOfCharacters => Encoder.NumberOfCharacters;

        public void Encode(TextWriter textWriter, Measurement value)
        {
            Encoder.Encode(
                textWriter,
                value == null
                    ? missingValue
                    : (int) Math.Round(2 * value.HearingLevel.Value) + (value.HasNoResponse ? NoResponseOffset : 0));
        }

        public Measurement Decode(TextReader textReader)
        {
            var value = Encoder.Decode(textReader);
            if (value == NotTestedValue || value == NotMaskedValue)
            {
                return null;
            }

            var hasNoResponse = MinimumNoResponseValue <= value && value <= MaximumNoResponseValue;
            return new Measurement(new Decibel((hasNoResponse ? value - NoResponseOffset : value) / 2.0), hasNoResponse);
        }
    }
}
