namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    /// The numeric values are not in rate order: half rate is 3.
    /// </summary>
    public enum IxtadorCameraFrameRate
    {
        FullFrameRate    = 0,
        OneThirdFrameRate = 1,
        TwoThirdFrameRate = 2,
        HalfFrameRate     = 3,
        // The name the suite's live video uses for the full rate.
        High = FullFrameRate,
    }
}
