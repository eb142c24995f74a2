/*
 * Filter mode for speech word lists, returned by GetSpeechFilterMode.
 */
namespace ShelbyConfigData
{
    public enum SpeechFilterModeType
    {
        Linear,
        FF_Equiv,
        Non_Linear,
    }
}
