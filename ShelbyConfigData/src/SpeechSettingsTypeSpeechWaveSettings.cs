namespace ShelbyConfigData
{
    /// <summary>
    /// Playback of recorded speech: play mode, the wait for an answer in milliseconds and the word
    /// limits.
    /// </summary>
    public class SpeechSettingsTypeSpeechWaveSettings
    {
        public SpeechPlayModeType Mode { get; set; }

        public int MsWaitForAnswer { get; set; }

        public string SpeechWordLimit { get; set; }

        public string SpeechWordLimits { get; set; }
    }
}
