namespace ShelbyConfigData
{
    /// <summary>
    /// <para>
    /// Refers to source.
    /// </para>
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// Implicit values start at 0, so Tone is the default when unset; keep the member order
        /// stable.
        /// </summary>
        Tone,
        Mic,
        IntA,
        IntB,
        ExtA,
        ExtB,
        NbNoise,
        SpeechNoise,
        WhiteNoise,
    }
}
