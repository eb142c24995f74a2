using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the audiogram; its configuration is read-only to callers.
    /// </summary>
    public interface IAudiogramComponent
    {
        AudiogramConfiguration Configuration { get; }
    }
}
