/*
 * Speech source: Undefined is -1, Internal is 0 and External is 1.
 */
namespace AUDCommonCE.Enums
{
    public enum SpeechSourceType
    {
        Undefined = -1,
        Internal = 0,
        External = 1
    }
}
