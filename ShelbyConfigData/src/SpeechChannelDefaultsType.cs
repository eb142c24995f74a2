namespace ShelbyConfigData
{
    /// <summary>
    /// Default input and level (dB) of a speech channel.
    /// </summary>
    public class SpeechChannelDefaultsType
    {
        public InputType Input { get; set; }

        public int Level { get; set; }
    }
}
