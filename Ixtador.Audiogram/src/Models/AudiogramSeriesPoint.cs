namespace Ixtador.Audiogram.Models
{
    /// <summary>
    /// One point of an audiogram chart series: its chart values and the names of the symbol (and of
    /// the symbol's addition) that the point templates look up.
    /// </summary>
    public class AudiogramSeriesPoint
    {
        public AudiogramSeriesPoint(double xValue, double yValue, string symbolTemplateName, string symbolAdditionTemplateName)
        {
            XValue = xValue;
            YValue = yValue;
            SymbolTemplateName = symbolTemplateName;
            SymbolAdditionTemplateName = symbolAdditionTemplateName;
        }

        public double XValue { get; }

        public double YValue { get; }

        /// <summary>
        /// Null for a point that draws no symbol, such as a line end.
        /// </summary>
        public string SymbolTemplateName { get; }

        public string SymbolAdditionTemplateName { get; }

        /// <summary>
        /// True when the point belongs to the secondary (selected, grey) series.
        /// </summary>
        public bool IsSecondary { get; set; }
    }
}
