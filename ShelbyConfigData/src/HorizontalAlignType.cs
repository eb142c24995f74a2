/*
 * Horizontal alignment choices, numbered implicitly from zero in declared order.
 */
namespace ShelbyConfigData
{
    public enum HorizontalAlignType
    {
        Left,
        Right,
        Center,
    }
}
