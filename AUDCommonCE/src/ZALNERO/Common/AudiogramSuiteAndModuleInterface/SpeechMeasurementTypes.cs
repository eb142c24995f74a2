/*
 * Sparse values: SRT is 0, then WR1 to WR3 are 3 to 5.
 */
namespace ZALNERO.Common.AudiogramSuiteAndModuleInterface
{
    public enum SpeechMeasurementTypes
    {
        Undefined = -1,
        SRT = 0,
        WR1 = 3,
        WR2 = 4,
        WR3 = 5
    }
}
