using ValbeLia.GaldaLin.Threshold;
using ValbeLia.IxtadorCore.Component;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Types.Graphs;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the Stenger test; its configuration is read-only to callers.
    /// </summary>
    public interface IStengerComponent
    {
        StengerConfiguration Configuration { get; }
    }
}
