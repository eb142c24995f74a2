/*
 * Lists time units from Year down to Millisecond, numbered 0 to 6.
 */
namespace ValbeLia.IxtadorCore.Extensions
{
    public enum TimeInterval
    {
        Year = 0,
        Month = 1,
        Day = 2,
        Hour = 3,
        Minute = 4,
        Second = 5,
        Millisecond = 6
    }
}
