/*
 * Date order kept in device settings and returned by GetDataTimeFormat.
 */
namespace ShelbyConfigData
{
    public enum DateFormatType
    {
        mmddyyyy,
        ddmmyyyy,
        yyyymmdd,
    }
}
