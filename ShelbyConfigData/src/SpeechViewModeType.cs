/*
 * View mode kept in speech settings and returned by GetSpeechViewMode.
 */
namespace ShelbyConfigData
{
    public enum SpeechViewModeType
    {
        Graph,
        Status,
        GraphWithRollOverTable,
    }
}
