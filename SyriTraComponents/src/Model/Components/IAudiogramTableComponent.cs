using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the audiogram table; its configuration is read-only to callers.
    /// </summary>
    public interface IAudiogramTableComponent
    {
        AudiogramTableConfiguration Configuration { get; }
    }
}
