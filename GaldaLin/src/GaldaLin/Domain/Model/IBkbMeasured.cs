using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     Interface that says that this measured property will have BKB methods
    /// </summary>
    /// <seealso cref="ICustomSerializable" />
    public interface IBkbMeasured : ICustomSerializable
    {
        /// <summary>
        ///     Ear Side
        /// </summary>
        /// <value>
        ///     EarSide
        /// </value>
        Ear EarSide { get; }

        /// <summary>
        ///     Sentences / Group name
        /// </summary>
        string GroupID { get; }

        /// <summary>
        ///     Total SNR
        /// </summary>
        /// <value>
        ///     SNR
        /// </value>
        SignalToNoiseRatio TotalSNR { get; }

        /// <summary>
        ///     SNR50
        /// </summary>
        /// <value>
        ///     SNR50
        /// </value>
        SignalToNoiseRatio Snr50 { get; }

        /// <summary>
        ///     Gets the Intensity HL
        /// </summary>
        /// <value>
        ///     Intensity HL
        /// </value>
        Decibel IntensityHl { get; }

        /// <summary>
        ///     Transducter type
        /// </summary>
        /// <value>
        ///     naem of the transducter
        /// </value>
        string TransducerType { get; }

        /// <summary>
        ///     Sentences used?
        /// </summary>
        /// <value>
        ///     sentences
        /// </value>
        string WordList { get; }
    }
}
