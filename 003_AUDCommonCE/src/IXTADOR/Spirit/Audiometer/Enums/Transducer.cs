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
        HFPhone = 5
    }
}
