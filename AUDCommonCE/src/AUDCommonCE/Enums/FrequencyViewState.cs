/*
 * Frequency view states, with Unknown as 0, the default value of a new field.
 */
namespace AUDCommonCE.Enums
{
    public enum FrequencyViewState
    {
        Unknown = 0,
        Normal = 1,
        HighFrequency = 2,
        HighFrequencyZoom = 3
    }
}
