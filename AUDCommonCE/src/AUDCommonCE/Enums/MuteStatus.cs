/*
 * A two-state mute flag in which Muted is 0, the default value.
 */
namespace AUDCommonCE.Enums
{
    public enum MuteStatus
    {
        Muted = 0,
        NotMuted = 1
    }
}
