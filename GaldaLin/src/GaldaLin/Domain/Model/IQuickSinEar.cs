using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     interface that constains QuiciSIN Ear SNR data
    /// </summary>
    public interface IQuickSinEar : ICustomSerializable
    {
        /// <summary>
        ///     Gets the basic snr loss avg.
        /// </summary>
        SignalToNoiseRatio BasicSNRLossAvg { get; }

        /// <summary>
        ///     Gets the basic HFE snr loss avg.
        /// </summary>
        SignalToNoiseRatio HfeSNRLossAvg { get; }

        /// <summary>
        ///     Gets the basic HFE LP snr loss avg.
        /// </summary>
        SignalToNoiseRatio HfeLpSNRLossAvg { get; }
    }
}
