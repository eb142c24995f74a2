namespace AUDCommonCE.Enums
{
    /// <summary>
    /// Undefined is -1.
    /// </summary>
    public enum PresentationState
    {
        Undefined = -1,
        Manual = 0,
        Reverse = 1,
        Simultanious = 2,
        Alternate = 3,
        // The tone presentation of the test logic, plain or pulsed.
        ToneOff = 4,
        ToneOn = 5,
        PulsedToneOff = 6,
        PulsedToneOn = 7
    }
}
