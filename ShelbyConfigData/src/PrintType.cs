namespace ShelbyConfigData
{
    /// <summary>
    /// Print section of the device settings: the logo and the printer settings.
    /// </summary>
    public class PrintType
    {
        public PrintLogoType PrintLogo { get; set; }

        public PrinterSettingsType PrinterSettings { get; set; }
    }
}
