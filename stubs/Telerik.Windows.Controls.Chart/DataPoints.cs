// Stand-in for Telerik UI for WPF's chart data model (namespace Telerik.Charting, not served here):
// plain data holders with the members that the project's code uses.
using System.Collections.ObjectModel;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ChartView")]

namespace Telerik.Charting
{
    /// <summary>One point of a series; DataItem is the object it was made from.</summary>
    public abstract class DataPoint
    {
        public object DataItem { get; set; }

        public object Label { get; set; }
    }

    /// <summary>A point with a numeric X and a Y that may be missing.</summary>
    public class ScatterDataPoint : DataPoint
    {
        public double XValue { get; set; }

        public double? YValue { get; set; }
    }

    /// <summary>A point on a categorical axis.</summary>
    public class CategoricalDataPoint : DataPoint
    {
    }

    public class DataPointCollection<T> : ObservableCollection<T> where T : DataPoint
    {
    }

    public enum AreaSeriesStrokeMode
    {
        All,
        Points
    }

    public enum AxisLastLabelVisibility
    {
        Visible,
        Hidden
    }

    public enum AxisHorizontalLocation
    {
        Left
    }

    public enum AxisVerticalLocation
    {
        Bottom,
        Top
    }
}
