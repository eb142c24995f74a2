/*
 * Start screen choice; Tone is zero, so it is the default value.
 */
namespace ShelbyConfigData
{
    public enum StartScreenType
    {
        Tone,
        Speech,
    }
}
