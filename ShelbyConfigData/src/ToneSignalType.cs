/*
 * Tone signal kinds; Steady is zero, the type's default value.
 */
namespace ShelbyConfigData
{
    public enum ToneSignalType
    {
        Steady,
        FM,
        PedNoise,
    }
}
