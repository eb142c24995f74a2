/*
 * Three graph orientation choices, numbered implicitly from zero in declared order.
 */
namespace ShelbyConfigData
{
    public enum GraphOrientationType
    {
        LeftRight,
        RightLeft,
        Combined,
    }
}
