/*
 * Exposes the screening hearing range table configuration through a getter only, so callers cannot
 * assign it.
 */
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    public interface IScreeningHearingRangeTableComponent
    {
        ScreeningHearingRangeTableConfiguration Configuration { get; }
    }
}
