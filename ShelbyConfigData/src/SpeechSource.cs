/*
 * Speech source kept in speech settings and returned by GetSpeechSource.
 */
namespace ShelbyConfigData
{
    public enum SpeechSource
    {
        Internal,
        External,
        Mic,
    }
}
