namespace ShelbyConfigData
{
    /// <summary>
    /// The DefaultSignal node of the tone settings. The Queries hand it on as a whole and no caller
    /// reads a member of it, so none is written.
    /// </summary>
    public class ToneSettingsTypeDefaultSignal
    {
    }
}
