/*
 * Sub-measurement types from -1 to 12; casting SpeechMeasurementTypes.WR1 (3) to this enum gives
 * TT, not WR1, which is 4 here.
 */
namespace ZALNERO.Common.AudiogramSuiteAndModuleInterface
{
    public enum SubMeasurementTypes
    {
        Undefined = -1,
        HL = 0,
        MCL = 1,
        UCL = 2,
        TT = 3,
        WR1 = 4,
        WR2 = 5,
        WR3 = 6,
        TENNoise = 7,
        MCLBlack = 8,
        UCLBlack = 9,
        HlSpeakerBilateral = 10,
        Tinn = 11,
        TinnBlack = 12,
    }
}
