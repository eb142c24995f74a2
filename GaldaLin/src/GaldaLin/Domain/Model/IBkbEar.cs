using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     interface that constains BKB Ear SNR data
    /// </summary>
    public interface IBkbEar : ICustomSerializable
    {
        /// <summary>
        ///     Gets the total SNR for the ear
        /// </summary>
        SignalToNoiseRatio TotalSNR { get; }

        /// <summary>
        ///     Gets the 50% SNR for the ear
        /// </summary>
        SignalToNoiseRatio Snr50 { get; }

        /// <summary>
        ///     Gets the intensity hl.
        /// </summary>
        Decibel IntensityHL { get; }

        /// <summary>
        ///     Gets the type of the transducer.
        /// </summary>
        string TransducerType { get; }
    }
}
