/*
 * A three-state flag: False is 0, True is 1, and -1 keeps the current status.
 */
namespace AUDCommonCE.Enums
{
    public enum ControlStatus
    {
        KeepCurrentStatus = -1,
        False = 0,
        True = 1
    }
}
