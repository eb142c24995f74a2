namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    /// <summary>
    /// The transducer models a device names in its transducer list, by name.
    /// </summary>
    public enum ShelbyTransducerType
    {
        TDH39,
        TDH50,
        HDA200,
        HDA280,
        HDA300,
        DD45,
        DD65,
        DD65v2,
        IP30,
        EAR3A,
        B71,
        B81
    }
}
