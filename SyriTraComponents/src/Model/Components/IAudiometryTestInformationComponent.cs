using ValbeLia.IxtadorCoreReporting.Domain.Model;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the audiometry test information; its configuration is read-only to callers.
    /// </summary>
    public interface IAudiometryTestInformationComponent
    {
        TestInformationConfiguration Configuration { get; }
    }
}
