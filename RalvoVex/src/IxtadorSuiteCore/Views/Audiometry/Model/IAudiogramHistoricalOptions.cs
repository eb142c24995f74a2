/*
 * Wraps a single Option for showing historical audiograms.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model
{
    public interface IAudiogramHistoricalOptions
    {
        Option ShowHistoricalAudiograms { get; set; }
    }
}
