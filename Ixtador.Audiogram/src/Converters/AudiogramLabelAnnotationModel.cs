namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Represents a model of an annotation for an audiogram label.
    /// </summary>
    /// <seealso cref="Audiogram.Converters.AudiogramAnnotationModelBase"/>
    public class AudiogramLabelAnnotationModel : AudiogramAnnotationModelBase
    {
        /// <summary>
        /// Gets or sets the horizontal value for the annotation.
        /// </summary>
        /// <value>
        /// The horizontal value.
        /// </value>
        public double HorizontalValue { get; set; }

        /// <summary>
        /// Gets or sets the vertical value for the annotation.
        /// </summary>
        /// <value>
        /// The vertical value.
        /// </value>
        public double VerticalValue { get; set; }

        /// <summary>
        /// Gets or sets the text content for the annotation.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public string Content { get; set; }
    }
}
