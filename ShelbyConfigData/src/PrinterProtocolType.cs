/*
 * Printer protocol read from print settings by GetPrinterProtocol.
 */
namespace ShelbyConfigData
{
    public enum PrinterProtocolType
    {
        HpPcl3,
        HpPcl5E,
        HpPcl3Gui,
        Pdf,
        PcPrint,
        PcFolder,
        IxtadorCloud,
    }
}
