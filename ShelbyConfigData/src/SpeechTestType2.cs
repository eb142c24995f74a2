/*
 * Speech test kinds read by GetSpeechTestType; Undefined is zero, the default.
 */
namespace ShelbyConfigData
{
    public enum SpeechTestType2
    {
        Undefined,
        SRT,
        SDT,
        WRS,
        SRS,
        MCL,
        UCL,
        BKBSIN,
        QUICKSIN,
    }
}
