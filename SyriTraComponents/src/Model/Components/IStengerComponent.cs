/*
 * Exposes the Stenger configuration, which implementers supply and callers cannot assign.
 */
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    public interface IStengerComponent
    {
        StengerConfiguration Configuration { get; }
    }
}
