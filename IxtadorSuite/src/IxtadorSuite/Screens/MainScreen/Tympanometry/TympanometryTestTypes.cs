/*
 * Eleven tympanometry test kinds with implicit values, from Screening at 0 to WideBand at 10.
 * Inserting or reordering members shifts every later value.
 */
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry
{
    public enum TympanometryTestTypes
    {
        Screening,

        Diagnostic,

        EtfIntact,

        EtfPerforated,

        Threshold,

        Decay,

        Growth,

        Arlt,

        MultiHz,

        EtfPatulous,

        WideBand,
    }
}
