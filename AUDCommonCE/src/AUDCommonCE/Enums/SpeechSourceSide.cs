/*
 * Two speech source sides, A as 0 and B as 1.
 */
namespace AUDCommonCE.Enums
{
    public enum SpeechSourceSide
    {
        A = 0, B = 1
    }
}
