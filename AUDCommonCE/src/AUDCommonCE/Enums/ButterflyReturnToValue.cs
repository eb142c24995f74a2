/*
 * Two choices, numbered 0 and 1, for the butterfly return value.
 */
namespace AUDCommonCE.Enums
{
    public enum ButterflyReturnToValue
    {
        DefaultIntensity = 0,
        ThressholdIntensity = 1,
    }
}
