/*
 * Selects between the displayed frequencies and the valid test frequencies.
 */
namespace AUDCommonCE.Enums
{
    public enum Frequencies
    {
        DisplayedFrequencies = 0,
        ValidTestFrequencies = 1
    }
}
