/*
 * Step sizes whose underlying values equal their names, 0 to 40 in fives, with Off as 0.
 */
namespace AUDCommonCE.Enums
{
    public enum IntensityDecreseFrequencySteps
    {
        Off = 0,
        Five = 5,
        Ten = 10,
        Fifteen = 15,
        Twenty = 20,
        TwentyFive = 25,
        Thirty = 30,
        ThirtyFive = 35,
        Fourty = 40
    }
}
