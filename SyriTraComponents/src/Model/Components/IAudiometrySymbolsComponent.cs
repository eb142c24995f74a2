using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the audiometry symbols legend; its configuration is read-only to callers.
    /// </summary>
    public interface IAudiometrySymbolsComponent
    {
        AudiometryLegendConfiguration Configuration { get; }
    }
}
