/*
 * Wave speech types in which Numbers is 0 and Words is 1, the reverse of SpeechMaterial.
 */
namespace AUDCommonCE.Enums
{
    public enum WaveSpeechType
    {
        Undefined = -1,
        Numbers = 0,
        Words = 1,
        Sentences = 2,
        QuickSIN = 3,
        BkbSIN = 4,
        Amtas = 5,
    }
}
