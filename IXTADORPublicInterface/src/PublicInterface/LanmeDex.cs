namespace ValbeLia.PublicInterface
{
    /// <summary>
    /// The instruments that the instrument service serves, by the ids that clients register for and
    /// that DeviceSource.Instrument holds. Ids below AudioStarPro_2 are the first generation, which
    /// older clients know; the second generation follows.
    /// </summary>
    public enum LanmeDex
    {
        AvSoft = 0,
        AudioStarPro = 1,
        TympStarPro = 2,
        MobileAudioStarPro = 3,
        AudioStarPro_2 = 4,
        TympStarPro_2 = 5,
        Pello_2 = 6,
        MobileAudioStarPro_2 = 7
    }
}
