/*
 * Exposes the screening test details table configuration through a getter only, so callers cannot
 * assign it.
 */
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    public interface IScreeningTestDetailsTableComponent
    {
        ScreeningTestDetailsTableConfiguration Configuration { get; }
    }
}
