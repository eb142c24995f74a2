/*
 * Exposes the screening frequency response table configuration, which callers can read but not
 * assign.
 */
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    public interface IScreeningFrequencyResponseTableComponet
    {
        ScreeningFrequencyResponseTableConfiguration Configuration { get; }
    }
}
