/*
 * Gives screening components a read-only ScreeningConfiguration, the one member a consumer of this
 * interface can rely on.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
namespace ValbeLia.SyteRio.Model.Components
{
    public interface ITympanometryScreeningComponent
    {
        ScreeningConfiguration Configuration { get; }
    }
}
