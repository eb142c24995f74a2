/*
 * Symbol set kept in device settings and returned by GetSymbolSetType.
 */
namespace ShelbyConfigData
{
    public enum SymbolSetType
    {
        USA,
        Australia,
        China,
        HongKong,
        UK,
        Israel,
    }
}
