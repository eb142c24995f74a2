namespace ShelbyConfigData
{
    /// <summary>
    /// The audiometry test protocol: tone and speech settings.
    /// </summary>
    public class AudTestProtocolType
    {
        public ToneSettingsType ToneSettings { get; set; }

        public SpeechSettingsType SpeechSettings { get; set; }
    }
}
