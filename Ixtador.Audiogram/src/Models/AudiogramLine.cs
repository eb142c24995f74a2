using System.Collections.Generic;
using System.Windows.Media;

namespace Ixtador.Audiogram.Models
{
    /// <summary>
    /// A line segment of an audiogram chart between two points.
    /// </summary>
    public class AudiogramLine
    {
        public AudiogramLine(AudiogramSeriesPoint source, AudiogramSeriesPoint destination, Brush stroke, bool isDashed)
        {
            LineDataPoints = new List<AudiogramSeriesPoint> { source, destination };
            Stroke = stroke;
            IsDashed = isDashed;
        }

        /// <summary>
        /// The start and the end of the segment, in that order.
        /// </summary>
        public IReadOnlyList<AudiogramSeriesPoint> LineDataPoints { get; }

        public Brush Stroke { get; }

        public bool IsDashed { get; }

        /// <summary>
        /// Tells which curve the segment belongs to, e.g. a speech curve id or the norm curve id.
        /// </summary>
        public object Tag { get; set; }
    }
}
