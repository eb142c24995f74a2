/*
 * Turns a wide-band absorbance view model into Telerik chart series. Each measured chart line
 * becomes a spline series whose stroke, thickness and dash pattern stay bound to that line's own
 * properties. One or three normative lines become translucent area series drawn beneath the
 * measured lines. AddSeries is the entry point: it empties the chart, checks the provider type and
 * hands off to AddData, which builds the data series first and the norm series second. The norm
 * series carry their own hidden axes, built from the view model's X and Y ranges.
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
    public class WideBandAbsorbanceChartSeriesProvider: ISeriesProvider {
        /// <summary>
        /// Every call wipes the chart first, so a provider of another type, including null, leaves
        /// the chart with no series rather than stale ones.
        /// </summary>
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider) {
            chart.Series.Clear();

            var chartViewModel = seriesDataProvider as WideBandAbsorbanceChartViewModel;
            if (chartViewModel == null) return;

            AddData(chart, chartViewModel);
        }

        private static void AddData(RadCartesianChart chart, WideBandAbsorbanceChartViewModel chartViewModel) {
            if (chart.Series.Count > 0)
                chart.Series.Clear();

            // One binding on the view model's Ear, passed through a colour converter, serves the
            // first data series when a single ear is shown; with Ear.Both that series uses its own
            // line's stroke instead.
            var earColor = new Binding(WideBandAbsorbanceChartViewModel.GetPropertyName(x => x.Ear)) {
                Source = chartViewModel,
                Converter = new EarColorConverter()
            };

            // Only indices 0 to 3 pick a stroke source and stacking order; a series at index 4 or
            // above still gets points, thickness and dash bindings, but no stroke binding and no
            // ZIndex.
            for (var i = 0; i < chartViewModel.ChartLines.Count; ++i) {
                var chartLine = chartViewModel.ChartLines[i];

                // A null entry is skipped, but i still advances, so the next line keeps the stroke
                // and ZIndex of its own position.
                if (chartLine == null) continue;

                // These are bindings with the chart line as Source rather than copied values, so
                // the series reads LineStroke, LineStrokeThickness and LineDashArray from the line
                // through WPF data binding.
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

                // A line with a null point collection still produces an empty series, so it is
                // still added to the chart.
                if (chartLine.DataPointCollection != null) {
                    foreach (var point in chartLine.DataPointCollection) {
                        chartSeries.DataPoints.Add(new ScatterDataPoint {
                            XValue = point.XValue,
                            YValue = point.YValue
                        });
                    }
                }

                // With four lines the stacking from back to front is norm areas at 3, index 3 at
                // 5, index 1 at 6, index 2 at 7 and index 0 at 9, so the first line is drawn over
                // the others.
                if (i == 0) {
                    chartSeries.SetBinding(ScatterSplineSeries.StrokeProperty, Equals(chartViewModel.Ear, Ear.Both) ? rightStroke : earColor);
                    chartSeries.ZIndex = 9;

                }
                if (i == 1) {
                    chartSeries.SetBinding(ScatterSplineSeries.StrokeProperty, rightStroke);
                    chartSeries.ZIndex = 6;

                }
                if (i == 2) {
                    chartSeries.SetBinding(ScatterSplineSeries.StrokeProperty, rightStroke);
                    chartSeries.ZIndex = 7;
                }
                if (i == 3) {
                    chartSeries.SetBinding(ScatterSplineSeries.StrokeProperty, rightStroke);
                    chartSeries.ZIndex = 5;
                }

                chartSeries.SetBinding(ScatterSplineSeries.StrokeThicknessProperty, lineStrokeThickness);
                chartSeries.SetBinding(ScatterSplineSeries.DashArrayProperty, dashArray);
                chart.Series.Add(chartSeries);

                // Apply chart font size to control
                chart.FontSize = chartViewModel.FontSize;
            }
            // Only a count of exactly 1 or 3 produces norm areas; with 0, 2 or more than 3
            // entries, no norm series is added.
            var normSeries = chartViewModel.NormChartLines.Count;

            // Add Norm Series
            var normXAxis = new LogarithmicAxis {
                Minimum = chartViewModel.XAxisRange.Minimum,
                Maximum = chartViewModel.XAxisRange.Maximum,
                LogarithmBase = 2.0,
                Visibility = Visibility.Collapsed
            };

            // The collapsed X axis (base-2 logarithmic) and the collapsed Y axis take their limits
            // from the view model's ranges. All norm series share these two axes and plot against
            // them instead of the chart's visible axes.
            var normYAxis = new LinearAxis {
                Minimum = chartViewModel.YAxisRange.Minimum,
                Maximum = chartViewModel.YAxisRange.Maximum,
                Visibility = Visibility.Collapsed
            };

            // The loop replaces chartSeries for each non-null line, so only the last one built is
            // added. If the single entry is null, the empty area series created here, with no
            // brush or hidden axes, is added instead.
            if (normSeries == 1) {
                var chartSeries = new ScatterAreaSeries();

                for (var i = 0; i < chartViewModel.NormChartLines.Count; ++i) {
                    var chartLine = chartViewModel.NormChartLines[i];

                    if (chartLine == null) continue;

                    chartSeries = new ScatterAreaSeries {
                        Fill = chartViewModel.NormDualLineBrush,
                        Stroke = chartViewModel.NormDualLineBrush,
                        StrokeThickness = 1.0,
                        StrokeMode = AreaSeriesStrokeMode.Points,
                        Opacity = 0.6,
                        HorizontalAxis = normXAxis,
                        VerticalAxis = normYAxis
                    };

                    if (chartLine.DataPointCollection != null) {
                        foreach (var point in chartLine.DataPointCollection) {
                            chartSeries.DataPoints.Add(new ScatterDataPoint {
                                XValue = point.XValue,
                                YValue = point.YValue
                            });
                        }
                    }
                }

                // ZIndex 3 keeps the norm area below every data series that received a ZIndex of 5
                // or more.
                chartSeries.ZIndex = 3;
                chart.Series.Add(chartSeries);
            }

            // With three entries, the outer two use NormDualLineBrush and the middle one uses
            // NormQuadLineBrush. A null entry leaves its placeholder series empty and unstyled,
            // yet all three series are still added.
            if (normSeries == 3) {
                var chartSeries1 = new ScatterAreaSeries();
                var chartSeries2 = new ScatterAreaSeries();
                var chartSeries3 = new ScatterAreaSeries();


                for (var i = 0; i < chartViewModel.NormChartLines.Count; ++i) {
                    var chartLine = chartViewModel.NormChartLines[i];

                    if (chartLine == null) continue;

                    if (i == 0) {

                        chartSeries1 = new ScatterAreaSeries {
                            Fill = chartViewModel.NormDualLineBrush,
                            Stroke = chartViewModel.NormDualLineBrush,
                            StrokeThickness = 1.0,
                            StrokeMode = AreaSeriesStrokeMode.Points,
                            Opacity = 0.6,
                            HorizontalAxis = normXAxis,
                            VerticalAxis = normYAxis
                        };
                        if (chartLine.DataPointCollection != null) {
                            foreach (var point in chartLine.DataPointCollection) {
                                chartSeries1.DataPoints.Add(new ScatterDataPoint {
                                    XValue = point.XValue,
                                    YValue = point.YValue
                                });
                            }
                        }
                    }

                    if (i == 1) {
                        chartSeries2 = new ScatterAreaSeries {
                            Fill = chartViewModel.NormQuadLineBrush,
                            Stroke = chartViewModel.NormQuadLineBrush,
                            StrokeThickness = 1.0,
                            StrokeMode = AreaSeriesStrokeMode.Points,
                            Opacity = 0.6,
                            HorizontalAxis = normXAxis,
                            VerticalAxis = normYAxis
                        };
                        if (chartLine.DataPointCollection != null) {
                            foreach (var point in chartLine.DataPointCollection) {
                                chartSeries2.DataPoints.Add(new ScatterDataPoint {
                                    XValue = point.XValue,
                                    YValue = point.YValue
                                });
                            }
                        }
                    }

                    if (i == 2) {
                        chartSeries3 = new ScatterAreaSeries {
                            Fill = chartViewModel.NormDualLineBrush,
                            Stroke = chartViewModel.NormDualLineBrush,
                            StrokeThickness = 1.0,
                            StrokeMode = AreaSeriesStrokeMode.Points,
                            Opacity = 0.6,
                            HorizontalAxis = normXAxis,
                            VerticalAxis = normYAxis
                        };
                        if (chartLine.DataPointCollection != null) {
                            foreach (var point in chartLine.DataPointCollection) {
                                chartSeries3.DataPoints.Add(new ScatterDataPoint {
                                    XValue = point.XValue,
                                    YValue = point.YValue
                                });
                            }
                        }
                    }
                }

                // An equal ZIndex puts the three areas on one layer beneath the bound data series.
                chartSeries1.ZIndex = 3;
                chartSeries2.ZIndex = 3;
                chartSeries3.ZIndex = 3;

                chart.Series.Add(chartSeries1);
                chart.Series.Add(chartSeries2);
                chart.Series.Add(chartSeries3);
            }
        }
    }
}
