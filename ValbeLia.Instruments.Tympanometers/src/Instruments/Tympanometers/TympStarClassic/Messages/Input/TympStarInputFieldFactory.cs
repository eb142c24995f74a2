/*
 * A field factory for messages sent to the TympStar. Its encoder lookup prefers the input-specific
 * encoders and falls back to the shared TympStar ones.
 */
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Encoders;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Encoders;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input
{
    public class TympStarInputFieldFactory : FieldFactory
    {
        /// <summary>
        /// This is static, so every field factory instance shares one lookup object.
        /// </summary>
        private static readonly IEncoderFactory InputFieldEncoders = new FieldEncoders();

        public TympStarInputFieldFactory() : base(InputFieldEncoders)
        {
        }

        private class FieldEncoders : IEncoderFactory
        {
            private static readonly IEncoderFactory GeneralEncoderFactory = TympStarEncoderFactory.Instance;
            private static readonly IEncoderFactory SpecificEncoderFactory = TympStarInputEncoderFactory.Instance;

            public IEncoder<TType> CreateEncoder<TType>()
            {
                // A null from the specific factory means it has no encoder for TType, so the
                // general factory is asked next. A type that both factories define gets the
                // input-specific encoder.
                return SpecificEncoderFactory.CreateEncoder<TType>() ??
                       GeneralEncoderFactory.CreateEncoder<TType>();
            }
        }
    }
}
