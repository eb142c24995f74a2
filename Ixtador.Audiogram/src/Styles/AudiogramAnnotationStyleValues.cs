namespace Ixtador.Audiogram.Styles
{
    /// <summary>
    /// Style values shared by the audiogram charts' annotations.
    /// </summary>
    public class AudiogramAnnotationStyleValues
    {
        public static AudiogramAnnotationStyleValues Instance { get; } = new AudiogramAnnotationStyleValues();

        /// <summary>
        /// Font size of the speech audiogram's labels; the speech chart sets it.
        /// </summary>
        public double SpeechAudiogramLabelSize { get; set; }
    }
}
