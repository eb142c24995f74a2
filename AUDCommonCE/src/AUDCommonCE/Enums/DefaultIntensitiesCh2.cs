/*
 * Underlying values are ordinals 0 to 3, so Ten is stored as 3, not 10.
 */
namespace AUDCommonCE.Enums
{
    public enum DefaultIntensitiesCh2
    {
        Off = 0,
        Zero = 1,
        Five = 2,
        Ten = 3
    }

}
