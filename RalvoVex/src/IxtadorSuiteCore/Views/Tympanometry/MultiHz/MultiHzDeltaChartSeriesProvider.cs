/*
 * Fills a Telerik RadCartesianChart with one ScatterSplineSeries for each non-null chart line of a
 * MultiHzDeltaChartViewModel. AddSeries clears the chart and passes control to AddData only when
 * the provider object is that view model. AddData copies each line's points into a new series and
 * binds the series' stroke, thickness and dash pattern to the line, or to the view model's Ear for
 * the first line.
 */
using System.Windows;
using System.Windows.Data;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.MultiHz
{
    /// <summary>
    /// A Spline series provider for Multi Hz Delta Chart.
    /// </summary>
    public class MultiHzDeltaChartSeriesProvider : ISeriesProvider
    {
        /// <summary>
        /// This function gets called each time the seriesProvider property is set on the RadCartesianChart.
        /// It clears the Series and adds the searies according to the DataProvider.
        /// </summary>
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
        {
            // Clearing comes first so repeated calls never stack series, and so a provider of any
            // other type leaves an empty chart.
            chart.Series.Clear();

            var chartViewModel = seriesDataProvider as MultiHzDeltaChartViewModel;

            if (chartViewModel == null)
            {
                return;
            }

            AddData(chart, chartViewModel);
        }

        private static void AddData(RadCartesianChart chart,
            MultiHzDeltaChartViewModel chartViewModel)
        {
            var lineColorConverter = new EarColorConverter();

            // Stroke colour derived from the view model's Ear through EarColorConverter; it is
            // applied only to the first line, and only when a single ear is shown.
            var lineOneStrokeBinding = new Binding(MultiHzDeltaChartViewModel.GetPropertyName(x => x.Ear))
            {
                Source = chartViewModel,
                Converter = lineColorConverter
            };

            for (var i = 0; i < chartViewModel.ChartLines.Count; i++)
            {
                var chartLine = chartViewModel.ChartLines[i];

                // Null lines are skipped but still use up their index, so if entry 0 is null no
                // series gets the ear colour binding.
                if (chartLine == null)
                {
                    continue;
                }

                var lineStrokeBinding = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStroke))
                {
                    Source = chartLine,
                };

                var lineStrokeThicknessBinding = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStrokeThickness))
                {
                    Source = chartLine,
                };

                var lineDashArrayBinding = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineDashArray))
                {
                    Source = chartLine,
                };

                var scatterSplineSeries = new ScatterSplineSeries();

                if (chartLine.DataPointCollection != null)
                {
                    // Only X and Y are copied into new ScatterDataPoint objects. A line with a
                    // null collection yields an empty series that is still added to the chart.
                    foreach (var dataPoint in chartLine.DataPointCollection)
                    {
                        var newDataPoint = new ScatterDataPoint
                        {
                            XValue = dataPoint.XValue,
                            YValue = dataPoint.YValue
                        };

                        scatterSplineSeries.DataPoints.Add(newDataPoint);
                    }
                }

                // With Ear.Both the first line keeps its own LineStroke like every other line; for
                // a single ear it is drawn in that ear's colour from the converter.
                if (i == 0)
                {
                    scatterSplineSeries.SetBinding(ScatterSplineSeries.StrokeProperty,
                        chartViewModel.Ear.Equals(Ear.Both) ?
                            lineStrokeBinding : lineOneStrokeBinding);
                }
                else
                {
                    scatterSplineSeries.SetBinding(ScatterSplineSeries.StrokeProperty,
                        lineStrokeBinding);
                }

                scatterSplineSeries.SetBinding(ScatterSplineSeries.StrokeThicknessProperty, lineStrokeThicknessBinding);

                scatterSplineSeries.SetBinding(ScatterSplineSeries.DashArrayProperty, lineDashArrayBinding);

                chart.Series.Add(scatterSplineSeries);
                // FontSize is set inside the loop, so it is applied only when at least one
                // non-null line exists.
                chart.FontSize = chartViewModel.FontSize;
            }
        }
    }
}
