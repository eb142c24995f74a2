using ValbeLia.IxtadorCore.Domain.Persistence.AtlasDbService;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Shared;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry
{
    /// <summary>
    /// Test types offered on the audiometry screen; the order sets each underlying integer value.
    /// </summary>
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
