namespace ShelbyConfigData
{
    /// <summary>
    /// Automatic frequency stepping: whether it is on and the frequencies (Hz) it walks.
    /// </summary>
    public class AutoFrequencyType
    {
        public bool DoAutoFreq { get; set; }

        public int[] AutoFrequencyList { get; set; }
    }
}
