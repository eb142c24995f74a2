using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    /// Graph and overlay settings for audiograms; each Default list holds the values the matching
    /// IEnumerable can be reset to.
    /// </summary>
    public interface IAudiometryConfigurationBase
    {
        /// <summary>
        /// Gets or sets a value that indicates whether unconnected plot points within an audiometry configuration segment are drawn.
        /// </summary>
        bool AreGraphsFullyConnected { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether unconnected bone symbols within an audiometry configuration segment are connected.
        /// </summary>
        bool UseBoneSymbolConnection { get; set; }

        /// <summary>
        /// Gets or sets list of Hearing Loss Boundaries outlining the specified degree of loss, e.g., Mild, Moderate and Profound.
        /// </summary>
        IEnumerable<IHearingLossBoundary> HearingLossBoundaries { get; set; }

        /// <summary>
        /// Gets or sets list of Speech Banana Top Edge Points outlining the speech banana region.
        /// </summary>
        IEnumerable<ISpeechBananaPoint> SpeechBananaTopEdgePoints { get; set; }

        /// <summary>
        /// Gets or sets list of Speech Banana Bottom Edge Points outlining the speech banana region.
        /// </summary>
        IEnumerable<ISpeechBananaPoint> SpeechBananaBottomEdgePoints { get; set; }

        /// <summary>
        /// Gets or sets list of Phoneme Points to plot on the speech banana region.
        /// </summary>
        IEnumerable<IPhonemePoint> PhonemePoints { get; set; }

        /// <summary>
        /// Gets or sets list of Default Speech Banana Top Edge Points outlining the speech banana region.
        /// </summary>
        List<ISpeechBananaPoint> DefaultSpeechBananaTopEdgePoints { get; set; }

        /// <summary>
        /// Gets or sets list of Default Speech Banana Bottom Edge Points outlining the speech banana region.
        /// </summary>
        List<ISpeechBananaPoint> DefaultSpeechBananaBottomEdgePoints { get; set; }

        /// <summary>
        /// Gets or sets list of Default Phoneme Points to plot on the speech banana region.
        /// </summary>
        List<IPhonemePoint> DefaultPhonemePoints { get; set; }

        /// <summary>
        /// Gets or sets list of Default Hearing Loss Boundaries outlining the specified degree of loss, e.g., Mild, Moderate and Profound.
        /// </summary>
        List<IHearingLossBoundary> DefaultHearingLossBoundaries { get; set; }
    }
}
