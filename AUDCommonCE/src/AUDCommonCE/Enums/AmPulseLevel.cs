/*
 * Pulse levels whose underlying values equal their names: 0, 1, 2 and 5.
 */
namespace AUDCommonCE.Enums
{
    public enum AmPulseLevel
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Five = 5
    }
}
