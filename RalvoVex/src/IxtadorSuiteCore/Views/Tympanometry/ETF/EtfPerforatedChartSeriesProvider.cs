/*
 * Turns an EtfPerforatedChartViewModel into Telerik scatter spline series on a cartesian chart.
 * AddSeries always empties the chart first, then hands a matching view model to AddData, which
 * copies the points of each non-null chart line into a series of its own. Series colour is bound
 * to the view model's Ear through EarColorConverter rather than taken from the line's own stroke
 * values.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ValbeLia.IxtadorSuiteCore.Converters;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.ETF {
    public class EtfPerforatedChartSeriesProvider : ISeriesProvider {
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider) {
            chart.Series.Clear();
            // Any other object, including null, leaves the chart with no series at all.
            if (!(seriesDataProvider is EtfPerforatedChartViewModel etfPerforatedChartViewModel)) return;
            AddData(chart, etfPerforatedChartViewModel);
        }

        private void AddData(RadCartesianChart chart, EtfPerforatedChartViewModel etfPerforatedChartViewModel) {
            var colorBinding = new Binding(EtfPerforatedChartViewModel.GetPropertyName(x => x.Ear)) { Source = etfPerforatedChartViewModel, Converter = new EarColorConverter() };
            // With no lines, one invisible series holding a single point at (0, 0) is added, so
            // the chart is not left without series.
            if (!etfPerforatedChartViewModel.ChartLines.Any()) {
                var series = new ScatterSplineSeries();
                series.Stroke = Brushes.Transparent;
                series.StrokeThickness = 0;
                series.DataPoints.Add(new ScatterDataPoint() { XValue = 0, YValue = 0 });
                chart.Series.Add(series);
            } else {
                foreach (var etfPerfLine in etfPerforatedChartViewModel.ChartLines) {
                    if (etfPerfLine != null) {
                        var series = new ScatterSplineSeries();
                        foreach (var point in etfPerfLine.DataPointCollection) {
                            series.DataPoints.Add(new ScatterDataPoint() {
                                XValue = point.XValue,
                                YValue = point.YValue
                            });
                        }

                        series.SetBinding(ScatterLineSeries.StrokeProperty, colorBinding);
                        // This binding has no path or source; when it yields no usable value, the
                        // thickness falls back to 1.0.
                        series.SetBinding(ScatterLineSeries.StrokeThicknessProperty, new Binding { FallbackValue = 1.0 });
                        chart.Series.Add(series);
                    }
                }
            }
        }
    }
}
