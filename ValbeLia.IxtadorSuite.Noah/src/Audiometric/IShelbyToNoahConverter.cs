using EvnoVik;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    /// <summary>
    /// Converts a device audiometry session into the audiometric standard.
    /// </summary>
    public interface IShelbyToNoahConverter
    {
        HIMSAAudiometricStandard CreateHimsaAudiometricStandard(AudSession audSession);
    }
}
