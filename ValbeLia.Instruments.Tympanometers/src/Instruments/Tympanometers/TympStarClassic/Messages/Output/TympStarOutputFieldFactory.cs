/*
 * Supplies the field factory used by TympStar output messages, whose encoders come from an
 * output-specific encoder factory with the general TympStar encoder factory as a fallback. All
 * instances share one static encoder lookup.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Encoders;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class TympStarOutputFieldFactory : FieldFactory
    {
        public TympStarOutputFieldFactory() : base(OutputFieldEncoders)
        {
        }

        /// <summary>
        /// Uses DateTimeEncoder directly instead of the lookup, then Add registers the field so
        /// that the factory includes it.
        /// </summary>
        public void Create(out Field<DateTime> field)
        {
            field = new Field<DateTime>(DateTimeEncoder.Instance);

            Add(field);
        }
        
        /// <summary>
        /// Static, so every factory instance uses the same lookup object.
        /// </summary>
        private static readonly IEncoderFactory OutputFieldEncoders = new FieldEncoders();

        private class FieldEncoders : IEncoderFactory
        {
            private static readonly IEncoderFactory GeneralEncoderFactory = TympStarEncoderFactory.Instance;

            private static readonly IEncoderFactory SpecificEncoderFactory = TympStarOutputEncoderFactory.Instance;

            /// <summary>
            /// Asks the output-specific factory first and falls back to the general one only when
            /// it returns null; if both return null, null is returned.
            /// </summary>
            public IEncoder<TType> CreateEncoder<TType>()
            {
                return SpecificEncoderFactory.CreateEncoder<TType>()
                       ?? GeneralEncoderFactory.CreateEncoder<TType>();
            }
        }
    }
}
