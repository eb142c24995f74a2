/*
 * Octave fractions, from 1/24 at 0 up to 1/2 at 4.
 */
namespace AUDCommonCE.Enums
{
    public enum MultiFrequencyResolution
    {
        Octave_1_24 = 0,
        Octave_1_12 = 1,
        Octave_1_6 = 2,
        Octave_1_3 = 3,
        Octave_1_2 = 4
    }
}
