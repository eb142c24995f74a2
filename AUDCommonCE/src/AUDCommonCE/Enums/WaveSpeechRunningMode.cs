/*
 * Wave speech running modes Manual, TimeOut and AutoPlay, numbered 0 to 2.
 */
namespace AUDCommonCE.Enums
{
    public enum WaveSpeechRunningMode
    {
        Manual = 0,
        TimeOut = 1,
        AutoPlay = 2
    }
}
