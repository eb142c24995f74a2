namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Represents a model of an annotation for an audiogram tick label.
    /// </summary>
    public class AudiogramTickLabelAnnotationModel : AudiogramLabelAnnotationModel
    {
        /// <summary>
        /// Gets or sets the display horizontal value.
        /// </summary>
        /// <value>
        /// The display horizontal value.
        /// </value>
        public double DisplayHorizontalValue { get; set; }
    }
}
