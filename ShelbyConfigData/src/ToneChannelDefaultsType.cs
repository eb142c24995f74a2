namespace ShelbyConfigData
{
    /// <summary>
    /// Default input and level of a tone channel; the level is given per frequency range.
    /// </summary>
    public class ToneChannelDefaultsType
    {
        public InputType Input { get; set; }

        public int FullHzLevel { get; set; }

        public int HighHzLevel { get; set; }

        public int StandardHzLevel { get; set; }
    }
}
