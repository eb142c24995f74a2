/*
 * Supplies the test-information configuration that value choosers read when building the
 * component.
 */
using ValbeLia.IxtadorCoreReporting.Domain.Model;

namespace ValbeLia.AlriNex.Models.Components
{
    public interface IOaeTestInformationComponent
    {
        TestInformationConfiguration Configuration { get; }
    }
}
