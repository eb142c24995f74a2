/*
 * Speech measurement types from -1 to 10; Undefined is -1, so
 * default(IXTADORSpeechMeasurementTypes) is SRT.
 */
namespace AUDCommonCE.Enums
{
    public enum IXTADORSpeechMeasurementTypes
    {
        Undefined = -1,
        SRT = 0,
        SDT = 1,
        WRS = 2,
        SRS = 3,
        MCL = 4,
        UCL = 5,
        WRSS = 6,
        WRSM = 7,
        QuickSin = 8,
        SRSA = 9,
        BKBSIN = 10
    }
}
