/*
 * Holds a Telerik scatter data point and a message string, both null until set.
 */
using Telerik.Charting;

namespace ValbeLia.IxtadorSuiteCore.Graphing
{
    public class CenteredTextAnnotationViewModel
    {
        public ScatterDataPoint DataPoint { get; set; }
        public string Message { get; set; }
    }
}
