using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    /// <summary>
    ///     version 1.2 implementation
    /// </summary>
    public interface IQuickSinTest11
    {
        /// <summary>
        ///     gets the left ear SNR
        /// </summary>
        SignalToNoiseRatio LeftEarSignalToNoiseRatio { get; }

        /// <summary>
        ///     gets the right ear SNR
        /// </summary>
        SignalToNoiseRatio RightEarSignalToNoiseRatio { get; }

        /// <summary>
        ///     gets the both ear SNR
        /// </summary>
        SignalToNoiseRatio BothEarsSignalToNoiseRatio { get; }
    }
}
