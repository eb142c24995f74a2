/*
 * Play mode from speech wave settings, read by GetSpeechPlayModeType.
 */
namespace ShelbyConfigData
{
    public enum SpeechPlayModeType
    {
        Wait,
        TimeExpireCorrect,
        WTimeExpireIncorrectRS,
        TimeExpireNoScore,
    }
}
