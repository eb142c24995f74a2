/*
 * Range picking tone levels and start frequency; Standard also catches any unlisted value.
 */
namespace ShelbyConfigData
{
    public enum RangeType
    {
        Full,
        High,
        Standard,
    }
}
