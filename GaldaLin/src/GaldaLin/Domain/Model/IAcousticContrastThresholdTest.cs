using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     Interface for test to measure threshold level for speech recognition after noise
    /// </summary>
    /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.IKind" />
    /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.ITest" />
    /// <seealso cref="ValbeLia.GaldaLin.Domain.Model.IAudiometry" />
    public interface IAcousticContrastThresholdTest : IAudiometry
    {
        /// <summary>
        ///     Gets or sets the ear used with Signal Output 1.
        /// </summary>
        /// <value>The ear.</value>
        Ear Channel1EarSide { get; set; }

        /// <summary>
        ///     Gets or sets the ear used with Signal Output 2.
        /// </summary>
        /// <value>The ear.</value>
        Ear Channel2EarSide { get; set; }

        /// <summary>
        ///     Gets or sets the audiometer signal output type to which Channel 1 is assigned.
        /// </summary>
        SignalOutputType Channel1SignalOutput { get; set; }

        /// <summary>
        ///     Gets or sets the audiometer signal output type to which Channel 2 is assigned.
        /// </summary>
        SignalOutputType Channel2SignalOutput { get; set; }

        /// <summary>
        ///     Gets or sets the unique identifier of the Transducer used with Channel 1.
        /// </summary>
        string Channel1TransducerGuid { get; set; }

        /// <summary>
        ///     Gets or sets the unique identifier of the Transducer used with Channel 2.
        /// </summary>
        string Channel2TransducerGuid { get; set; }

        /// <summary>
        ///     The data indicating the threshold level for the right this point
        /// </summary>
        string RightAudiogramData { get; set; }

        /// <summary>
        ///     The data indicating the threshold value for the left this point
        /// </summary>
        string LeftAudiogramData { get; set; }

        /// <summary>
        ///     Left threshold
        /// </summary>
        int LeftIntensity { get; set; }

        /// <summary>
        ///     Right threshold
        /// </summary>
        int RightIntensity { get; set; }

        /// <summary>
        ///     Act Threshold
        /// </summary>
        double ACTThreshold { get; set; }

        /// <summary>
        ///     List of frequencies
        /// </summary>
        string Points { get; set; }
    }
}
