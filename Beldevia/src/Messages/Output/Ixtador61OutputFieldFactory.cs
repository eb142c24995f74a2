/*
 * Field factory for output messages. Its encoder lookup tries the output-specific encoder factory
 * first and falls back to the general one, so types without a dedicated output encoder can still
 * be encoded. A single static lookup instance serves every factory created here.
 */
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Encoders;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output.Encoders;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output
{
    public class Ixtador61OutputFieldFactory : FieldFactory
    {
        public Ixtador61OutputFieldFactory() : base(OutputFieldEncoders)
        {
        }

        private static readonly IEncoderFactory OutputFieldEncoders = new EncoderFactory();

        private class EncoderFactory : IEncoderFactory
        {
            private static readonly IEncoderFactory SpecificEncoderFactory = Ixtador61OutputEncoderFactory.Instance;
            private static readonly IEncoderFactory GeneralEncoderFactory = Ixtador61EncoderFactory.Instance;

            public IEncoder<TType> CreateEncoder<TType>()
            {
                // A null from the specific factory means it has no encoder for TType, which sends
                // the lookup to the general factory.
                return SpecificEncoderFactory.CreateEncoder<TType>() ?? GeneralEncoderFactory.CreateEncoder<TType>();
            }
        }
    }
}
