/*
 * Step sizes stored as ordinals 0 to 2, so Five_dB is 2, not 5.
 */
namespace ZALNERO.AUD.AUDCommon.Enums
{
    public enum IntensitySteps
    {
        One_dB = 0,
        Two_dB = 1,
        Five_dB = 2,
    }
}
