/*
 * Measurement types from -1 to 7, with SDS1 to SDS3 as 3 to 5.
 */
namespace ZALNERO.Common.AudiogramSuiteAndModuleInterface
{
    public enum MeasurementTypes
    {
        Undefined = -1, HL = 0, MCL = 1, UCL = 2, SDS1 = 3, SDS2 = 4,
        SDS3 = 5, SRT = 6, TT = 7
    }
}
