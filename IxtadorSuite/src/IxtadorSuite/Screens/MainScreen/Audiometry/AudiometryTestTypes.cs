/*
 * Six audiometry test kinds with no explicit values, so Audiogram is 0 and is the enum's default.
 */
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry
{
    public enum AudiometryTestTypes
    {
        Audiogram,

        FineResolution,

        SpeechTables,

        SpeechAudiogram,

        Screening,

        Ambient,
    }
}
