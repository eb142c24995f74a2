using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     Interface that says that this measured property will have QuickSin methods
    /// </summary>
    /// <seealso cref="ICustomSerializable" />
    public interface IQuickSinMeasured : ICustomSerializable
    {
        /// <summary>
        ///     Ear Side
        /// </summary>
        /// <value>
        ///     EarSide
        /// </value>
        Ear EarSide { get; }

        /// <summary>
        ///     Sentences / GRoup name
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
        ///     Type of the QuickSin Sentence
        /// </summary>
        /// <value>
        ///     Type
        /// </value>
        string SentenceType { get; }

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
