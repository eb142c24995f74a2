/*
 * Exposes the graph configuration that a component of this kind carries.
 */
using ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration;

namespace ValbeLia.AlriNex.Models.Components
{
    public interface IOaeGraphComponent
    {
        OaeGraphConfiguration Configuration { get; }
    }
}
