using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     IBkbCalculated
    /// </summary>
    public interface IBkbCalculated : ICustomSerializable
    {
        /// <summary>
        ///     Gets the SNR loss for right ear
        /// </summary>
        SignalToNoiseRatio RightSnrLossAverage { get; }

        /// <summary>
        ///     Gets the SNR loss for left ear
        /// </summary>
        SignalToNoiseRatio LeftSnrLossAverage { get; }

        /// <summary>
        ///     Gets the SNR loss for both ears
        /// </summary>
        SignalToNoiseRatio BothSnrLossAverage { get; }
    }
}
