/*
 * A WPF user control that wraps a Telerik chart named TheChart for a speech audiogram and exposes
 * the axis label text and the label font size as dependency properties. Setting LabelFontSize
 * copies the value into the shared AudiogramAnnotationStyleValues instance, so it reaches every
 * reader of that instance and not only this control. On Loaded the control subscribes to the
 * chart's UIUpdated event. The first update after that sets the chart visible and removes the
 * handler. Grid line annotations from the annotations provider get the grid-line z-order so they
 * sit below the plotted points.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Charting;
using Ixtador.Audiogram.Models;
using Ixtador.Audiogram.Enums;
using Ixtador.Audiogram.Converters;
using Ixtador.Audiogram.Helpers;
using Ixtador.Audiogram.Styles;

namespace Ixtador.Audiogram.Controls
{
    /// <summary>
    /// Interaction logic for SpeechAudiogramChart.xaml
    /// </summary>
    public partial class SpeechAudiogramChart : UserControl
    {
        #region Fields

        public static readonly DependencyProperty BottomAxisLabelProperty = DependencyProperty.Register(
            nameof(BottomAxisLabel),
            typeof(string),
            typeof(SpeechAudiogramChart),
            new PropertyMetadata(null)
        );

        public static readonly DependencyProperty LeftAxisLabelProperty = DependencyProperty.Register(
            nameof(LeftAxisLabel),
            typeof(string),
            typeof(SpeechAudiogramChart), 
            new PropertyMetadata(null)
        );

        /// <summary>
        /// The default is 0.0, and WPF runs the callback only when the value changes, so setting 0
        /// on a fresh control leaves the shared label size untouched.
        /// </summary>
        public static readonly DependencyProperty LabelFontSizeProperty =
            DependencyProperty.Register(
                nameof(LabelFontSize), 
                typeof(double), 
                typeof(SpeechAudiogramChart),
                new PropertyMetadata(default(double), OnLabelFontSizeChanged)
            );
        #endregion Fields

        #region Properties
        public string BottomAxisLabel
        {
            get => (string)GetValue(BottomAxisLabelProperty);
            set => SetValue(BottomAxisLabelProperty, value);
        }

        public string LeftAxisLabel
        {
            get => (string)GetValue(LeftAxisLabelProperty);
            set => SetValue(LeftAxisLabelProperty, value);
        }

        public double LabelFontSize
        {
            get => (double)this.GetValue(LabelFontSizeProperty);
            set => this.SetValue(LabelFontSizeProperty, value);
        }

        private static void OnLabelFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The sender d is ignored, so with several charts the last font size set on any of
            // them wins.
            AudiogramAnnotationStyleValues.Instance.SpeechAudiogramLabelSize = (double)e.NewValue;
        }

        #endregion

        #region Constructor
        public SpeechAudiogramChart()
        {
            InitializeComponent();
        }
        #endregion private methods

        /// <summary>
        /// Only CartesianGridLineAnnotation instances are changed; every other annotation keeps the
        /// z-index the provider gave it.
        /// </summary>
        private void ChartAnnotationsProvider_OnAnnotationCreated(object sender, ChartAnnotationCreatedEventArgs e)
        {
            // Move Gridlines under points
            if (e.Annotation is CartesianGridLineAnnotation)
            {
                ((ChartElementPresenter)e.Annotation).ZIndex = AudiogramChartSeriesZOrders.GridLines;
            }
        }

        /// <summary>
        /// Each Loaded raise adds the handler again; the handler removes itself after the next
        /// UIUpdated.
        /// </summary>
        private void AudiogramChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.TheChart.UIUpdated += OnTheChartUIUpdated;
        }

        private void OnTheChartUIUpdated(object sender, EventArgs e)
        {
            this.TheChart.UIUpdated -= OnTheChartUIUpdated; // Only need this event one time when loading
            TheChart.Visibility = Visibility.Visible;
        }
    }
}
