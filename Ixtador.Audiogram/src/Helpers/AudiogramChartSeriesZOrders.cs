namespace Ixtador.Audiogram.Helpers
{
    /// <summary>
    /// Z-index of each kind of audiogram chart content, lowest drawn first: shading at the back,
    /// then grid lines, the overlays, and the results on top.
    /// </summary>
    public static class AudiogramChartSeriesZOrders
    {
        public const int HearingLossShading = 0;
        public const int GridLines = 10;
        public const int SpeechBanana = 20;
        public const int CommonSounds = 30;
        public const int Phonemes = 40;
        public const int HearingLossText = 50;
        public const int AudiogramPoints = 100;
    }
}
