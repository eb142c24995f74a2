using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Encoders
{
    /// <summary>
    /// The encoders that every IXTADOR 61 message shares; numbers and text take the field
    /// factory's own.
    /// </summary>
    public sealed class Ixtador61EncoderFactory : EncoderFactory
    {
        public static readonly Ixtador61EncoderFactory Instance = new Ixtador61EncoderFactory();

        private Ixtador61EncoderFactory()
        {
            Add(OnOffEncoder.Instance);
        }
    }
}
