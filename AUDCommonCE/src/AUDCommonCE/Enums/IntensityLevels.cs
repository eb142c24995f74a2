/*
 * Levels are stored as ordinals 0 to 13, not as their named numbers: MinusTen is 0, Fifty is 12
 * and Off is 13.
 */
namespace AUDCommonCE.Enums
{
    public enum IntensityLevels
    {
        MinusTen = 0,
        MinusFive = 1,
        Zero = 2,
        Five = 3,
        Ten = 4,
        Fifteen = 5,
        Twenty = 6,
        TwentyFive = 7,
        Thirty = 8,
        ThirtyFive = 9,
        Fourty = 10,
        FourtyFive = 11,
        Fifty = 12,
        Off = 13
    }
}
