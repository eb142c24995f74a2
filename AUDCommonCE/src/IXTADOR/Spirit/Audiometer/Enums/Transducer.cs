namespace IXTADOR.Spirit.Audiometer.Enums
{
    /// <summary>
    /// Broad transducer family returned by GetAsTransducer.
    /// </summary>
    public enum Transducer
    {
        Undefined = -1,
        Phone = 0,
        Bone = 1,
        BoneForehead = 2,
        Speaker = 3,
        Insert = 4,
        HFPhone = 5,
        // The names of the remote commands (AC, BC, BF, HPF) and of the test logic (TDH, EAR3A,
        // SF, EarphoneHF) for the transducers above; the command names round-trip through them.
        UnSet = Undefined,
        AC = Phone,
        TDH = Phone,
        BC = Bone,
        BoneMastoid = Bone,
        BF = BoneForehead,
        SF = Speaker,
        EAR3A = Insert,
        HPF = HFPhone,
        HighFrequencyPhone = HFPhone,
        EarphoneHF = HFPhone,
        MLR = 6,
        RadioEar1 = 7,
        RadioEar2 = 8,
        MAAdaptorBoard1 = 9
    }
}
