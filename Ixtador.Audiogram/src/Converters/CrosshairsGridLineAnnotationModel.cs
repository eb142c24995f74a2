namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Represents a model of an annotation for a crosshair with grid line for the audiogram.
    /// </summary>
    /// <seealso cref="Audiogram.Converters.AudiogramAnnotationModelBase"/>
    public class CrosshairsGridLineAnnotationModel : AudiogramAnnotationModelBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is a masking crosshair
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is a masking crosshair; otherwise, <c>false</c>.
        /// </value>
        public bool IsMasking { get; set; }
    }
}
