using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the AMCLASS table; its configuration is read-only to callers.
    /// </summary>
    public interface IAmclassTableComponent
    {
        AmclassTableConfiguration Configuration { get; }
    }
}
