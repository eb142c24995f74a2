namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Represents a model of an annotation for an audiogram label, that displays an icon.
    /// </summary>
    /// <seealso cref="Audiogram.Converters.AudiogramLabelAnnotationModel"/>
    public class AudiogramIconLabelAnnotationModel : AudiogramLabelAnnotationModel
    {
        /// <summary>
        /// Gets or sets the resource key to lookup the icon.
        /// </summary>
        /// <value>
        /// The icon resource key.
        /// </value>
        public string IconResourceKey { get; set; }
    }
}
