using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the ambient noise table; its configuration is read-only to callers.
    /// </summary>
    public interface IAmbientNoiseComponent
    {
        AmbientTableConfiguration Configuration { get; }
    }
}
