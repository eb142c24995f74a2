namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Represents a model of an annotation for an audiogram tick and/or grid line.
    /// </summary>
    /// <seealso cref="Audiogram.Converters.AudiogramAnnotationModelBase"/>
    public class AudiogramGridLineAnnotationModel : AudiogramAnnotationModelBase
    {
        /// <summary>
        /// Gets or sets the display value.
        /// </summary>
        /// <value>
        /// The display value.
        /// </value>
        public double DisplayValue { get; set; }

        /// <summary>
        /// Gets or sets the logical value.
        /// </summary>
        /// <value>
        /// The logical value.
        /// </value>
        public double LogicalValue { get; set; }
    }
}
