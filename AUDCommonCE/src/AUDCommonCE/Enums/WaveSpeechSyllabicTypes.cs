/*
 * Syllabic types Multi as 0 and Single as 1, with Undefined as -1.
 */
namespace AUDCommonCE.Enums
{
    public enum WaveSpeechSyllabicTypes
    {
        Undefined = -1,
        Multi = 0,
        Single = 1
    }
}
