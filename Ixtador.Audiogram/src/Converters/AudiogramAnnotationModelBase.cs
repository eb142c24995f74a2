/*
 * Shared base for annotation models, carrying the axis each annotation belongs to.
 */
using Ixtador.Audiogram.Enums;

namespace Ixtador.Audiogram.Converters
{
    public class AudiogramAnnotationModelBase
    {
        public AudiogramGridLineAxis Axis { get; set; }
    }
}
