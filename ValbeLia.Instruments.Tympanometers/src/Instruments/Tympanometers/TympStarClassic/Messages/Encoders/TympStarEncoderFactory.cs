/*
 * Supplies one shared encoder factory for TympStar Classic messages, loaded with the ear (L/R) and
 * on/off encoders. TympStarInputFieldFactory falls back to it when the input-specific factory has
 * no encoder.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Encoders
{
    /// <summary>
    /// Creates the encoders shared by the TympStar Classic messages.
    /// </summary>
    public sealed class TympStarEncoderFactory : EncoderFactory
    {
        /// <summary>
        /// The constructor is private, so the only instance is the one SingletonHelper creates.
        /// </summary>
        private TympStarEncoderFactory()
        {
            Add(EarEncoder.Instance);
            Add(OnOffEncoder.Instance);
        }

        /// <summary>
        /// The nested class's type initialization creates the instance exactly once and is
        /// thread-safe.
        /// </summary>
        public static TympStarEncoderFactory Instance
        {
            get { return SingletonHelper.instance; }
        }

        #region Nested Types

        private class SingletonHelper
        {
            public SingletonHelper() 
            {}

            internal static readonly TympStarEncoderFactory instance = new TympStarEncoderFactory();
        }
        #endregion
    }
}
