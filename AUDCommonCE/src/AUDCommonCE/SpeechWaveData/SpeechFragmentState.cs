/*
 * States of a speech fragment: playing, played, heard or not heard, with Undefined as 0.
 */
namespace AUDCommonCE.SpeechWaveData
{
    public enum SpeechFragmentState
    {
        Undefined = 0,
        Playing = 1,
        Played = 2,
        Heard = 3,
        NotHeard = 4
    }
}
