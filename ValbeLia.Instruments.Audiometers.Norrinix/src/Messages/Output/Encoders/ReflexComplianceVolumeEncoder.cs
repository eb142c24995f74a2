using System;
using System.Globalization;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders
{
    /// <summary>
    /// Encodes the intra-message volume measurements for <see cref="TympanometryAndReflexTestResults226HzMessage"/> into text.
    /// </summary>
    public class ReflexComplianceVolumeEncoder : IEncoder<Volume>
    {
        private const int numberOfCharacters = 4;

        private const double ScalingFactor = 64;

        /// <summary>
        /// Gets the (fixed) number of characters delivered by the encoded object.
        /// </summary>
        public int NumberOfCharacters
        {
            get
            {
                return numberOfCharacters;
            }
        }

        /// <summary>
        /// Encodes the given object to the given TextWriter.
        /// </summary>
        /// <param name="textWriter">TextWriter containing encoded data of the object, if any.</param>
        /// <param name="volume">The volume.</param>
        public void Encode(TextWriter textWriter, Volume volume)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Decodes the given TextWriter, constructing an instance of the intra-message volume measurements for <see cref="TympanometryAndReflexTestResults226HzMessage"/>.
        /// </summary>
        /// <param name="textReader">TextReader containing encoded data that is to be decoded into an object.</param>
        /// <returns>ReflexComplianceVolumeEncoder</returns>
        public Volume Decode(TextReader textReader)
        {
            if (textReader == null)
            {
                return null;
            }

            string intraHexVolume = StreamUtil.ReadCharacters(textReader, numberOfCharacters);
            // Bit 15 is masked off and the rest divided by 64, rounded to 2 places. For example,
            // "0040" gives 1.0 and "8080" gives 2.0.
            double doubleVolume = Math.Round((uint.Parse(intraHexVolume, NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite) & 0x7FFF) / ScalingFactor, 2, MidpointRounding.AwayFromZero);
            return new Volume(doubleVolume);
        }
    }
}
