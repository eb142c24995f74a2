using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the ACT test; its configuration is read-only to callers.
    /// </summary>
    public interface IACTTestComponent
    {
        ACTTestConfiguration Configuration { get; }
    }
}
