/*
 * Undefined is 3, so default(HzRange) is HighRange.
 */
namespace AUDCommonCE.Enums
{
    public enum HzRange
    {
        HighRange = 0,
        HighNormalRange = 1,
        FullRange = 2,
        Undefined = 3,
    }
}
