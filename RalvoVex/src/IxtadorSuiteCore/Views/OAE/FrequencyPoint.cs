using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    /// <summary>
    /// Represents a single point in a frequency graph.
    /// </summary>
    public class FrequencyPoint
    {
        public FrequencyPoint(string frequency, double y)
        {
            Frequency = frequency;
            YValue = y;
        }

        /// <summary>
        /// The String Frequency label i.e. 1K, 2K
        /// </summary>
        public string Frequency { get; set; }

        /// <summary>
        /// A numeric representation of Frequency
        /// </summary>
        public double XValue
        {
            get
            {
                double value = 0.0;
                // The success flag of the parse is ignored, so a label that does not parse still
                // yields whatever the parser left in value.
                ParseUtil.TryParseDouble(Frequency, out value);
                return value;
            }
        }

        /// <summary>
        /// The Y value
        /// </summary>
        public double YValue { get; set; }

        public override string ToString()
        {
            return $"({Frequency},{YValue})";
        }
    }

    public class EarColorPoint : FrequencyPoint
    {
        public EarColorPoint(string frequency, double y, Ear ear) : base(frequency, y)
        {
            Ear = ear;
        }

        public Ear Ear { get; set; }
    }

    /// <summary>
    /// This is a non-generic list type so that XAML can declare the brush list passed as the
    /// converter parameter.
    /// </summary>
    public class BrushCollection : List<Brush> {}

    /// <summary>
    /// Represents a single point in a frequency graph together with its Result.
    /// </summary>
    public class ResultPoint : FrequencyPoint
    {
        public ResultPoint(string frequency, double y, Result result, bool enabled) : base(frequency, y)
        {
            Result = result;
            MinAmplitudeEnabled = enabled;
        }

        /// <summary>
        /// Related Result enum representing whether the point "Passes" or "Refers"
        /// </summary>
        public Result Result { get; set; }

        public bool MinAmplitudeEnabled { get; set; }
    }

    /// <summary>
    /// Converts a chart data point holding a ResultPoint to a brush based on the related Result.
    /// </summary>
    [ValueConversion(typeof(ResultPoint), typeof(SolidColorBrush))]
    public class ResultPointToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is expected to pass a CategoricalDataPoint as the value and a
            // BrushCollection as the parameter.
            CategoricalDataPoint point = value as CategoricalDataPoint;
            BrushCollection brushes = parameter as BrushCollection;

            // This is the fallback brush: the third entry, or gray when fewer than three brushes
            // are given. It applies to items that are not a ResultPoint and to points with
            // MinAmplitudeEnabled false.
            Brush brush = brushes == null || brushes.Count < 3 ? Brushes.Gray : brushes[2];

            var frequencyPoint = point.DataItem as ResultPoint;
            if (frequencyPoint != null &&
                brushes != null &&
                frequencyPoint.MinAmplitudeEnabled &&
                brushes.Count >= 3)
            {
                // Brush order is [0] for Pass and [1] for every other result, including NoResult.
                brush = Equals(frequencyPoint.Result, Result.Pass) ? brushes[0] : brushes[1];
            }

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The brush is for display only, so converting back is not supported.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Selects a left or right ear template for a chart point - depending on the Ear of the series items.
    /// </summary>
    public class LinePointTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LeftEarPointTemplate { get; set; }

        public DataTemplate RightEarPointTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            LineSeries series = container as LineSeries;
            CategoricalDataPoint point = item as CategoricalDataPoint;

            if (series == null || point == null)
            {
                return null;
            }

            var values = series.ItemsSource;
            Ear ear = null;
            // Only the first item is inspected, so a series is taken to hold points of a single
            // ear. An empty source, or a first item that is not an EarColorPoint, gives null and
            // leaves the chart's default template.
            foreach (var value in values)
            {
                var frequencyPoint = value as EarColorPoint;
                if (frequencyPoint == null)
                {
                    break;
                }

                ear = frequencyPoint.Ear;
                break;
            }

            if (ear != null)
            {
                // Any ear other than Left gets the right ear template.
                return Equals(ear, Ear.Left) ? LeftEarPointTemplate : RightEarPointTemplate;
            }

            return null;
        }
    }
}
