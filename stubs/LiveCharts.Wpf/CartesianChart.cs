// Stand-in for LiveCharts 0.9 for WPF (namespaces LiveCharts, LiveCharts.Wpf and
// LiveCharts.Wpf.Charts.Base, not served here). The chart is a renderer: a plain WPF control that holds
// its axes and series, with the members the report code uses. It draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace LiveCharts
{
    /// <summary>The series shown by a chart.</summary>
    public class SeriesCollection : ObservableCollection<object>
    {
    }
}

namespace LiveCharts.Wpf
{
    public class Separator
    {
        /// <summary>The distance between two separators; NaN lets the chart choose.</summary>
        public double Step { get; set; } = double.NaN;
    }

    public class Axis : FrameworkElement
    {
        public double MinValue { get; set; } = double.NaN;

        public double MaxValue { get; set; } = double.NaN;

        public Separator Separator { get; set; } = new Separator();

        public Func<double, string> LabelFormatter { get; set; }

        public string Title { get; set; }
    }

    public class AxesCollection : ObservableCollection<Axis>
    {
    }

    public class CartesianChart : LiveCharts.Wpf.Charts.Base.Chart
    {
    }
}

namespace LiveCharts.Wpf.Charts.Base
{
    public abstract class Chart : UserControl
    {
        public AxesCollection AxisX { get; set; } = new AxesCollection();

        public AxesCollection AxisY { get; set; } = new AxesCollection();

        public SeriesCollection Series { get; set; } = new SeriesCollection();

        /// <summary>Redraws the chart from its axes and series.</summary>
        public void Update(bool restartView, bool force)
        {
            InvalidateVisual();
        }
    }
}
