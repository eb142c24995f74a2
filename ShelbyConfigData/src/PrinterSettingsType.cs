namespace ShelbyConfigData
{
    /// <summary>
    /// Printer settings of the device.
    /// </summary>
    public class PrinterSettingsType
    {
        public PrinterProtocolType Protocol { get; set; }
    }
}
