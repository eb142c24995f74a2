/*
 * Builds spline series for a wide-band difference chart from a view model, one per non-null chart
 * line. Each series has its stroke, thickness and dash pattern bound to its line, and a horizontal
 * zero line is laid under the data. AddSeries clears the chart and checks the provider type before
 * AddData runs; AddData does no clearing of its own, so it relies on that order.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using System.Windows;
using System.Windows.Data;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand {
    public class WideBandDiffChartSeriesProvider: ISeriesProvider {
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider) {
            chart.Series.Clear();

            // A provider of any other type, or null, leaves the chart empty, because the clear
            // above has already run.
            var chartViewModel = seriesDataProvider as WideBandDiffChartViewModel;
            if (chartViewModel == null) return;

            AddData(chart, chartViewModel);

        }

        private static void AddData(RadCartesianChart chart, WideBandDiffChartViewModel chartViewModel) {
            var earColor = new Binding(WideBandDiffChartViewModel.GetPropertyName(x => x.Ear)) {
                Source = chartViewModel,
                Converter = new EarColorConverter()
            };

            // Add Data Series
            for (var i = 0; i < chartViewModel.ChartLines.Count; ++i) {
                var chartLine = chartViewModel.ChartLines[i];
                if (chartLine == null) continue;

                Binding rightStroke = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStroke)) {
                    Source = chartLine
                };
                Binding lineStrokeThickness = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStrokeThickness)) {
                    Source = chartLine
                };
                Binding dashArray = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineDashArray)) {
                    Source = chartLine
                };

                var chartSeries = new ScatterSplineSeries();
                if (chartLine.DataPointCollection != null) {
                    foreach (var point in chartLine.DataPointCollection) {
                        chartSeries.DataPoints.Add(new ScatterDataPoint {
                            XValue = point.XValue,
                            YValue = point.YValue
                        });
                    }
                }

                // Every series follows the same stroke rule. It uses the line's own LineStroke
                // when both ears are shown, and otherwise the colour converted from the view
                // model's Ear, so all lines of a single-ear chart share one colour.
                chartSeries.SetBinding(ScatterSplineSeries.StrokeProperty, Equals(chartViewModel.Ear, Ear.Both) ? rightStroke : earColor);
                chartSeries.SetBinding(ScatterSplineSeries.StrokeThicknessProperty, lineStrokeThickness);
                chartSeries.SetBinding(ScatterSplineSeries.DashArrayProperty, dashArray);
                chartSeries.ZIndex = 9;
                chart.Series.Add(chartSeries);

                // Apply chart font size to control
                chart.FontSize = chartViewModel.FontSize;

                // Add X-Axis
                var axisStyle = Application.Current.FindResource("WideBandDiffLineSolidStyle") as Style;
                // The reference line runs at Y 0 from X 250 to X 8000, with ZIndex 1 below the
                // data at 9. Because it is built inside the loop, one such line is added per
                // non-null chart line, so three chart lines give six series. FindResource throws
                // if the style key cannot be found.
                var lineSeries = new ScatterLineSeries {
                    DataPoints = {
                        new ScatterDataPoint {XValue = 250, YValue = 0.0},
                        new ScatterDataPoint {XValue = 8000, YValue = 0.0}
                    },
                    StrokeShapeStyle = axisStyle,
                    ZIndex = 1
                };
                chart.Series.Add(lineSeries);
            }
        }
    }
}
