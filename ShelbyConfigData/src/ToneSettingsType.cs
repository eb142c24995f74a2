/*
 * Plain tone settings holder with get/set properties and no logic. Both channels share one
 * defaults type, and unset array properties stay null rather than empty.
 */
namespace ShelbyConfigData
{
    /// <summary>
    /// Tone audiometry settings of the protocol.
    /// </summary>
    public class ToneSettingsType
    {
        public ToneChannelDefaultsType Ch1Default { get; set; }

        public ToneChannelDefaultsType Ch2Default { get; set; }

        public ToneSettingsTypeStartFrequency StartFrequency { get; set; }

        public ToneViewModeType ViewMode { get; set; }

        public bool AllowMaskedUnmaskedCohabit { get; set; }

        public int dBStep { get; set; }

        public RangeType Range { get; set; }

        public ToneSettingsTypeDefaultSignal DefaultSignal { get; set; }

        /// <summary>
        /// The two frequency lists are separate arrays; either may be null or of any length.
        /// </summary>
        public int[] PtaAcFrequencies { get; set; }

        public int[] PtaBcFrequencies { get; set; }

        public AutoFrequencyType AutoFrequency { get; set; }
    }
}
