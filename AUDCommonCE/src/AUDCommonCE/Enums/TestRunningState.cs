/*
 * Started is 1 and Stopped is 2; no member has 0, the default value.
 */
namespace AUDCommonCE.Enums
{
    public enum TestRunningState
    {
        Started = 1,
        Stopped = 2
    }
}
