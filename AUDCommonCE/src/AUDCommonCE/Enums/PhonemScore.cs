/*
 * Phoneme scores from 0 to 3, each value equal to its name.
 */
namespace AUDCommonCE.Enums
{
    public enum PhonemScore
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
    }
}
