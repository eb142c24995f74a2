/*
 * Chart layers: Graf is 0, the rest are negative, and no member takes -5.
 */
namespace AUDCommonCE.Enums
{
    public enum ChartLayer
    {
        Graf = 0,
        Phonemes = -1,
        SoundExamples = -2,
        BannanaOverlay = -3,
        SeverityOverlay = -4,
        MaxTestableValues = -6
    }
}
