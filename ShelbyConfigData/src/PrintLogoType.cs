namespace ShelbyConfigData
{
    /// <summary>
    /// The PrintLogo node of the print settings. The Queries hand it on as a whole and no caller
    /// reads a member of it, so none is written.
    /// </summary>
    public class PrintLogoType
    {
    }
}
