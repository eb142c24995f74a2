using System.IO;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders
{
    /// <summary>
    /// Encodes and decodes <see cref="EarHeadphoneAuto"/> instances.  The output encoding is a two-character hexadecimal value.
    /// </summary>
    public sealed class EarHeadphoneAutoEncoder : IEncoder<EarHeadphoneAuto>
    {
        /// <summary>
        /// Bit-wise encoder for <see cref="EarHeadphoneAuto"/> instances.
        /// </summary>
        public static readonly EarHeadphoneAutoEncoder Instance = new EarHeadphoneAutoEncoder();

        private static readonly HexadecimalEncoder Encoder = new HexadecimalEncoder(2, false);

        private EarHeadphoneAutoEncoder()
        {
        }

        /// <summary>
        /// Gets the (fixed) number of characters delivered by the encoded object.
        /// </summary>
        public int NumberOfCharacters
        {
            get
            {
                return Encoder.NumberOfCharacters;
            }
        }

        /// <summary>
        /// Encodes the given object to the given TextWriter.
        /// </summary>
        /// <param name="textWriter">TextWriter containing encoded data of the object, if any.</param>
        /// <param name="value">The value.</param>
        public void Encode(TextWriter textWriter, EarHeadphoneAuto value)
        {
            if (textWriter == null || value == null)
            {
                return;
            }

            // A missing ear or transducer is encoded as the left ear and phones.
            Ear ear = value.EarSide ?? Ear.Left;
            Transducer transducer = value.Transducer ?? Transducer.Phone;
            // Ear takes the low two bits (1 for left, 2 for right), inserts add 4 and auto hearing
            // level adds 8. For example, right ear with inserts and auto gives 0x0E.
            int valueToEncode = (ear == Ear.Left ? 0x1 : 0x2) + (transducer == Transducer.Insert ? 0x4 : 0x0) + (value.IsAutoHearingLevelActive ? 0x8 : 0x0);

            Encoder.Encode(textWriter, valueToEncode);
        }

        /// <summary>
        /// Decodes the given TextWriter, constructing an instance of <see cref="EarHeadphoneAuto"/>.
        /// </summary>
        /// <param name="textReader">TextReader containing encoded data that is to be decoded into an object.</param>
        /// <returns>EarHeadphoneAuto</returns>
        public EarHeadphoneAuto Decode(TextReader textReader)
        {
            if (textReader == null)
            {
                return null;
            }

            int decoded = Encoder.Decode(textReader);
            int bit1 = decoded & 0x3;
            // Codes 0 and 3 name neither ear, so decoding fails instead of guessing a side.
            if (bit1 != 0x1 && bit1 != 0x2)
            {
                throw new FrameworkException("Malformed encoded ear value; the value '{0}' does not specify either the left or right ear.", decoded);
            }

            bool useInserts = (decoded & 0x4) > 0;
            bool autoHearingLevel = (decoded & 0x8) > 0;
            Transducer transducer = useInserts ? Transducer.Insert : Transducer.Phone;
            return new EarHeadphoneAuto(bit1 == 0x1 ? Ear.Left : Ear.Right, transducer, autoHearingLevel);
        }
    }
}
