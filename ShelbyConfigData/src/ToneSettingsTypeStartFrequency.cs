namespace ShelbyConfigData
{
    /// <summary>
    /// Tone start frequency in Hz per frequency range.
    /// </summary>
    public class ToneSettingsTypeStartFrequency
    {
        public int FullHz { get; set; }

        public int HighHz { get; set; }

        public int StandardHz { get; set; }
    }
}
