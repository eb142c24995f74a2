/*
 * Groups audiogram display settings: the format, an Ear value used as the layout, and three option
 * objects for general, overlay and historical display.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration
{
    public interface IAudiogramConfiguration
    {
        AudiogramFormat AudiogramFormat { get; set; }

        Ear AudiogramLayout { get; set; }
        AudiogramOptions AudiogramOptions { get; set; }
        AudiogramOverlayOptions AudiogramOverlayOptions { get; set; }
        AudiogramHistoricalOptions AudiogramHistoricalOptions { get; set; }
    }
}
