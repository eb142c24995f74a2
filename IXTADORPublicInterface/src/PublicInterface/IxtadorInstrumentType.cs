namespace ValbeLia.PublicInterface
{
    /// <summary>
    /// The Spirit USB instruments that the instrument service watches, by the instrument id that
    /// each one's device source holds: AudioStar, TympStar and Pello run 1.x firmware, Shelby,
    /// RoadRunner and Cuda are the second generation (firmware 2 and up).
    /// </summary>
    public enum IxtadorInstrumentType
    {
        AudioStar = LanmeDex.AudioStarPro,
        TympStar = LanmeDex.TympStarPro,
        Shelby = LanmeDex.AudioStarPro_2,
        RoadRunner = LanmeDex.TympStarPro_2,
        Pello = LanmeDex.Pello_2,
        Cuda = LanmeDex.MobileAudioStarPro_2
    }
}
