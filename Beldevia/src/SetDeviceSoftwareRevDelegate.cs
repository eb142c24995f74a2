namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    /// <summary>
    /// Receives the software revision the instrument reports.
    /// </summary>
    public delegate void SetDeviceSoftwareRevDelegate(string softwareRevision);
}
