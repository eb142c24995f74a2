/*
 * Transducer models numbered 0 to 15, with Undefined as 0, the default value; the last three
 * members are free-field entries.
 */
namespace AUDCommonCE.Enums
{
    public enum TransducerTypes
    {
        Undefined = 0,
        TDH39 = 1,
        HDA200 = 2,
        HDA280 = 3,
        B71 = 4,
        A20 = 5,
        EAR3A = 6,
        EAR5A = 7,
        CIR22 = 8,
        KossR80 = 9,
        Holmco8103 = 10,
        DD45 = 11,
        BKH10 = 12,
        FreeFieldPower = 13,
        FreeFieldLine = 14,
        FreeFieldSpeaker = 15,
    }
}
