/*
 * Exposes a speech audiogram configuration that callers can both read and replace.
 */
using ValbeLia.GaldaLin;
using ValbeLia.SyriTra.Model.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    public interface ISpeechAudiogramComponent
    {
        SpeechAudiogramConfiguration Configuration { get; set; }
    }
}
