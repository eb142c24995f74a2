/*
 * Kinds of speech material, from -1 to 5, with All as 3.
 */
namespace AUDCommonCE.Enums
{
    public enum SpeechMaterial
    {
        Unknown = -1,
        Words = 0,
        Numbers = 1,
        Sentences = 2,
        All = 3,
        QuickSIN = 4,
        BkbSIN = 5
    }
}
