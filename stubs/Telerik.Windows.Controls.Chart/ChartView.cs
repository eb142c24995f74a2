// Stand-in for Telerik UI for WPF's chart view (namespaces Telerik.Windows.Controls and
// Telerik.Windows.Controls.ChartView, not served here). The chart is a renderer: these are plain WPF
// controls that hold the series, axes and annotations the project's code gives them, with the members
// that the code and XAML use. They draw nothing.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Windows.Controls
{
    /// <summary>A chart with a horizontal and a vertical axis; series given in XAML go to Series.</summary>
    [ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        /// <summary>
        /// Holds the series, axes and annotations it is given as plain WPF objects and draws none
        /// of them. Series and axes are made logical children of the chart so that their bindings
        /// inherit its DataContext. Setting AnnotationsProvider hands the chart to the provider,
        /// which rebuilds its annotations from Source, and UIUpdated fires after every arrange
        /// pass.
        /// </summary>
        private CartesianAxis horizontalAxis;
        private CartesianAxis verticalAxis;

        public static readonly DependencyProperty AnnotationsProviderProperty =
            DependencyProperty.Register("AnnotationsProvider", typeof(ChartAnnotationsProvider), typeof(RadCartesianChart),
                new PropertyMetadata(null, OnAnnotationsProviderChanged));

        public RadCartesianChart()
        {
            Series = new ObservableCollection<CartesianSeries>();
            Series.CollectionChanged += OnSeriesChanged;
            Annotations = new ObservableCollection<CartesianChartAnnotation>();
        }

        /// <summary>Raised after each layout pass of the chart.</summary>
        public event EventHandler UIUpdated;

        public ObservableCollection<CartesianSeries> Series { get; }

        public ObservableCollection<CartesianChartAnnotation> Annotations { get; }

        /// <summary>The axes are logical children of the chart, so their bindings see its DataContext.</summary>
        public CartesianAxis HorizontalAxis
        {
            get { return horizontalAxis; }
            set { ReplaceLogicalChild(ref horizontalAxis, value); }
        }

        public CartesianAxis VerticalAxis
        {
            get { return verticalAxis; }
            set { ReplaceLogicalChild(ref verticalAxis, value); }
        }

        public ChartAnnotationsProvider AnnotationsProvider
        {
            get { return (ChartAnnotationsProvider)GetValue(AnnotationsProviderProperty); }
            set { SetValue(AnnotationsProviderProperty, value); }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = base.ArrangeOverride(arrangeBounds);
            UIUpdated?.Invoke(this, EventArgs.Empty);
            return size;
        }

        private void ReplaceLogicalChild(ref CartesianAxis axis, CartesianAxis value)
        {
            if (axis != null)
            {
                RemoveLogicalChild(axis);
            }
            axis = value;
            if (axis != null)
            {
                AddLogicalChild(axis);
            }
        }

        /// <summary>The series are logical children of the chart too, so their bindings see its DataContext.</summary>
        private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var series in e.OldItems ?? new object[0])
            {
                RemoveLogicalChild(series);
            }
            foreach (var series in e.NewItems ?? new object[0])
            {
                AddLogicalChild(series);
            }
        }

        private static void OnAnnotationsProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (RadCartesianChart)d;
            (e.OldValue as ChartAnnotationsProvider)?.SetChart(null);
            (e.NewValue as ChartAnnotationsProvider)?.SetChart(chart);
        }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>Base of the chart's series and annotations.</summary>
    public abstract class ChartElementPresenter : Control
    {
        public int ZIndex
        {
            get { return Panel.GetZIndex(this); }
            set { Panel.SetZIndex(this, value); }
        }
    }

    public abstract class ChartSeries : ChartElementPresenter
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ChartSeries), new PropertyMetadata(null));

        protected ChartSeries()
        {
            LabelDefinitions = new ObservableCollection<ChartSeriesLabelDefinition>();
        }

        public bool ShowLabels { get; set; }

        public ObservableCollection<ChartSeriesLabelDefinition> LabelDefinitions { get; }

        public Style DefaultVisualStyle { get; set; }

        public DataTemplate PointTemplate { get; set; }

        public DataTemplateSelector PointTemplateSelector { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
    }

    /// <summary>A series placed on the chart's axes, or on its own axes when they are set.</summary>
    public abstract class CartesianSeries : ChartSeries
    {
        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }
    }

    public class ScatterPointSeries : CartesianSeries
    {
        public ScatterPointSeries()
        {
            DataPoints = new DataPointCollection<ScatterDataPoint>();
        }

        public DataPointCollection<ScatterDataPoint> DataPoints { get; }

        public Size PointSize { get; set; }

        /// <summary>The names of the ItemsSource items' properties that give a point's X and Y values.</summary>
        public string XValueBinding { get; set; }

        public string YValueBinding { get; set; }
    }

    public class ScatterLineSeries : ScatterPointSeries
    {
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(ScatterLineSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ScatterLineSeries), new PropertyMetadata(1.0));

        public static readonly DependencyProperty DashArrayProperty =
            DependencyProperty.Register("DashArray", typeof(DoubleCollection), typeof(ScatterLineSeries), new PropertyMetadata(null));

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public DoubleCollection DashArray
        {
            get { return (DoubleCollection)GetValue(DashArrayProperty); }
            set { SetValue(DashArrayProperty, value); }
        }

        public Style StrokeShapeStyle { get; set; }
    }

    public class ScatterSplineSeries : ScatterLineSeries
    {
    }

    public class ScatterAreaSeries : ScatterLineSeries
    {
        public Brush Fill { get; set; }

        public AreaSeriesStrokeMode StrokeMode { get; set; }
    }

    /// <summary>A series over a categorical horizontal axis, its points made from ItemsSource.</summary>
    public abstract class CategoricalSeries : CartesianSeries
    {
    }

    public class LineSeries : CategoricalSeries
    {
    }

    public class AreaSeries : LineSeries
    {
    }

    /// <summary>How the labels of a series' points are placed.</summary>
    public class ChartSeriesLabelDefinition : DependencyObject
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public Style DefaultVisualStyle { get; set; }
    }

    public abstract class Axis : Control
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Axis), new PropertyMetadata(null));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public DataTemplate TitleTemplate { get; set; }

        public Style LabelStyle { get; set; }

        public Style MajorTickStyle { get; set; }

        public int MajorTickOffset { get; set; }

        public int LabelInterval { get; set; } = 1;

        public AxisLastLabelVisibility LastLabelVisibility { get; set; }
    }

    public abstract class CartesianAxis : Axis
    {
        public AxisHorizontalLocation HorizontalLocation { get; set; }

        public AxisVerticalLocation VerticalLocation { get; set; }
    }

    public abstract class NumericalAxis : CartesianAxis
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(NumericalAxis), new PropertyMetadata(double.NegativeInfinity));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(NumericalAxis), new PropertyMetadata(double.PositiveInfinity));

        public static readonly DependencyProperty MajorStepProperty =
            DependencyProperty.Register("MajorStep", typeof(double), typeof(NumericalAxis), new PropertyMetadata(0.0));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double MajorStep
        {
            get { return (double)GetValue(MajorStepProperty); }
            set { SetValue(MajorStepProperty, value); }
        }

        public bool IsInverse { get; set; }
    }

    public class LinearAxis : NumericalAxis
    {
    }

    public class LogarithmicAxis : NumericalAxis
    {
        public double LogarithmBase { get; set; } = 10;
    }

    public class CategoricalAxis : CartesianAxis
    {
    }

    public abstract class ChartAnnotation : ChartElementPresenter
    {
        public bool ClipToPlotArea { get; set; } = true;
    }

    public abstract class CartesianChartAnnotation : ChartAnnotation
    {
        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }
    }

    /// <summary>Content placed at a point of the plot area.</summary>
    public class CartesianCustomAnnotation : CartesianChartAnnotation
    {
        public object HorizontalValue { get; set; }

        public object VerticalValue { get; set; }

        public object Content { get; set; }

        public DataTemplate ContentTemplate { get; set; }
    }

    /// <summary>A line across the plot area at Value of Axis.</summary>
    public class CartesianGridLineAnnotation : CartesianChartAnnotation
    {
        public CartesianAxis Axis { get; set; }

        public object Value { get; set; }
    }

    /// <summary>Describes the annotation to make for one item of a provider's Source.</summary>
    public class ChartAnnotationDescriptor : DependencyObject
    {
    }

    /// <summary>Picks the descriptor for an item of an annotations provider; the base picks none.</summary>
    public class ChartAnnotationDescriptorSelector
    {
        public virtual ChartAnnotationDescriptor SelectDescriptor(ChartAnnotationsProvider provider, object context)
        {
            return null;
        }
    }

    public class ChartAnnotationCreatedEventArgs : EventArgs
    {
        public ChartAnnotationCreatedEventArgs(ChartAnnotation annotation)
        {
            Annotation = annotation;
        }

        public ChartAnnotation Annotation { get; }
    }

    /// <summary>
    /// Makes one annotation for each item of Source, raises AnnotationCreated for it and puts it on the
    /// chart.
    /// </summary>
    public class ChartAnnotationsProvider : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(ChartAnnotationsProvider),
                new PropertyMetadata(null, (d, e) => ((ChartAnnotationsProvider)d).Refresh()));

        private readonly Collection<CartesianChartAnnotation> created = new Collection<CartesianChartAnnotation>();
        private RadCartesianChart chart;

        public event EventHandler<ChartAnnotationCreatedEventArgs> AnnotationCreated;

        public IEnumerable Source
        {
            get { return (IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        internal void SetChart(RadCartesianChart owner)
        {
            chart = owner;
            Refresh();
        }

        private void Refresh()
        {
            foreach (var annotation in created)
            {
                chart?.Annotations.Remove(annotation);
            }
            created.Clear();
            if (chart == null || Source == null)
            {
                return;
            }
            foreach (var item in Source)
            {
                // Each Source item always becomes a CartesianCustomAnnotation with the item as
                // both Content and DataContext, and no descriptor or selector is consulted. In
                // Telerik, the descriptor chosen for an item decides which kind of annotation is
                // made.
                var annotation = new CartesianCustomAnnotation { Content = item, DataContext = item };
                AnnotationCreated?.Invoke(this, new ChartAnnotationCreatedEventArgs(annotation));
                created.Add(annotation);
                chart.Annotations.Add(annotation);
            }
        }
    }
}
