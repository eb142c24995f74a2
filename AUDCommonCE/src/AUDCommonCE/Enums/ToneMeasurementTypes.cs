/*
 * Tone measurement types HL, MCL, UCL and Tinn as 0 to 3, with Undefined as -1.
 */
namespace AUDCommonCE.Enums
{
    public enum ToneMeasurementTypes
    {
        Undefined = -1, 
        HL = 0, 
        MCL = 1, 
        UCL = 2, 
        Tinn = 3
    }
}
