/*
 * Four pulse types numbered 0 to 3, with Multi first.
 */
namespace AUDCommonCE.Enums
{
    public enum PulseType
    {
        Multi = 0,
        Single = 1,
        Continuous = 2,
        FM = 3,
    }
}
