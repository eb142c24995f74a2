namespace ShelbyConfigData
{
    /// <summary>
    /// The NormCurves node of the speech settings. The Queries hand it on as a whole and no caller
    /// reads a member of it, so none is written.
    /// </summary>
    public class SpeechSettingsTypeNormCurves
    {
    }
}
