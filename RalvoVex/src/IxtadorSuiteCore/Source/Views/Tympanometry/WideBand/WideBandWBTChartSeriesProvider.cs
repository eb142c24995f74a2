/*
 * Builds the series of a Telerik cartesian chart for a wideband absorbance test from a chart view
 * model, and draws a peak marker on top when peaks are to be shown. Each chart line in the model
 * becomes a spline series whose stroke, thickness and dash pattern stay bound to that line.
 * AddSeries always empties the chart first and fills it only when it is given a
 * WideBandWBTChartViewModel. AddData reads line types from the test's average-peak data, or from a
 * user tab when the model shows user data, and pairs them with chart lines by position. The peak
 * comes from the WBT average peak, or from the custom frequency average when only that curve is
 * shown; extreme int and double values count as no peak and suppress the marker.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand
{
    /// <summary>
    /// Series Data Provider Class for Wideband WBT Tests
    /// </summary>
    public class WideBandWBTChartSeriesProvider : ISeriesProvider
    {
        /// <summary>
        /// Height of the marker's tip above the peak value, in Y units (percent absorbance).
        /// </summary>
        private const int AbovePeak = 2;
        /// <summary>
        /// Horizontal half-width of the peak marker in pressure-axis units; the arms end this far
        /// to the left and right of the peak pressure.
        /// </summary>
        private const int XInterval=7;
         /// <summary>
         /// Height of the arm ends above the peak value; because it is one more than AbovePeak, the
         /// arms slope upward from the tip.
         /// </summary>
         private const int YInterval=3;
        /// <summary>
        /// Add Data to Series Data Provider.
        /// </summary>
        /// <param name="chart">Tympanometry chart.</param>
        /// <param name="seriesDataProvider">chart series data provider.</param>
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
        {
            // Clearing happens before the type check, so any other object leaves an empty chart
            // rather than stale series.
            chart.Series.Clear();
            if (!(seriesDataProvider is WideBandWBTChartViewModel chartViewModel))
            {
                return;
            }

            AddData(chart, chartViewModel);
        }

        private static void AddData(RadCartesianChart chart, WideBandWBTChartViewModel chartViewModel)
        {
            // One binding is shared by every series coloured by ear; the converter turns the
            // model's Ear value into the stroke.
            var ear = new Binding(WideBandWBTChartViewModel.GetPropertyName(x => x.Ear)) { Source = chartViewModel, Converter = new EarColorConverter() };
            var wideBandTympanometryTest = chartViewModel.GetWideBandTympanometryTest();
            List<WideBandGraphLine> wideBandGraphLines = null;
            if (!chartViewModel.IsWideBandUserData)
            {
                wideBandGraphLines = wideBandTympanometryTest?.WbtAveragePeak?.WideBandGraphLines?.ToList();
            }
            else
            {
                // UserTabIndex is treated as 1-based, so tab 1 reads WBUserTabs[0]. If WBUserTabs
                // is null, the lifted comparison is false and no line types are read.
                var index = chartViewModel.UserTabIndex - 1;
                if (index < wideBandTympanometryTest?.WBUserTabs?.Count)
                {
                    wideBandGraphLines = wideBandTympanometryTest?.WBUserTabs[index].WbtAveragePeak?.WideBandGraphLines?.ToList();
                }
            }
            //populate all the chart lines
            for (var i = 0; i < chartViewModel.ChartLines.Count; i++)
            {
                // Line types are matched to chart lines by position; a chart line past the end of
                // the graph-line list keeps None and so gets the ear-based stroke and the lower
                // ZIndex.
                var wbAbsGraphLineType = WbAbsGraphLineType.None;
                if (wideBandGraphLines != null && wideBandGraphLines.Count > i)
                {
                    wbAbsGraphLineType = wideBandGraphLines?[i].WbAbsGraphLineType;
                }

                var chartLine = chartViewModel.ChartLines[i];
                if (chartLine == null)
                {
                    continue;
                }

                // These bindings let the series follow later changes to the chart line's stroke,
                // thickness and dash values without being rebuilt.
                var lineStroke = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStroke))
                {
                    Source = chartLine
                };
                var lineStrokeThickness = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStrokeThickness))
                {
                    Source = chartLine
                };
                var lineStrokeDashArray = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineDashArray))
                {
                    Source = chartLine
                };

                var series = new ScatterSplineSeries();
                if (chartLine.DataPointCollection != null)
                {
                    foreach (var scatterDataPoint in chartLine.DataPointCollection)
                    {
                        // Each point is copied into a new ScatterDataPoint, so later changes to
                        // the model's collection appear only after AddSeries runs again.
                        series.DataPoints.Add(new ScatterDataPoint { XValue = scatterDataPoint.XValue, YValue = scatterDataPoint.YValue });
                    }
                }

                // A custom-average line always keeps its own stroke. Other lines use their own
                // stroke only when both ears are shown; otherwise they take the single ear's
                // colour, so all curves for one ear share a colour.
                if (Equals(wbAbsGraphLineType, WbAbsGraphLineType.WBTCustAvgLine))
                {
                    series.SetBinding(ScatterLineSeries.StrokeProperty, lineStroke);
                }
                else
                {
                    series.SetBinding(ScatterLineSeries.StrokeProperty, Equals(chartViewModel.Ear, Ear.Both) ? lineStroke : ear);
                }
                // The WBT average line sits above the other curves (9 against 6), and both sit
                // above the peak-marker series at ZIndex 1.
                series.ZIndex = Equals(wbAbsGraphLineType, WbAbsGraphLineType.WBTAvgLine) ? 9 : 6;
                series.SetBinding(ScatterLineSeries.StrokeThicknessProperty, lineStrokeThickness);
                series.SetBinding(ScatterLineSeries.DashArrayProperty, lineStrokeDashArray);
                chart.Series.Add(series);
                // This is set inside the loop, so the font size is applied only when at least one
                // non-null chart line exists.
                chart.FontSize = chartViewModel.FontSize;
            }

            // Everything from here on only adds the peak marker; the curves are already on the
            // chart.
            if (wideBandTympanometryTest == null || !wideBandTympanometryTest.DisplayPeaks)
            {
                return;
            }

            //Peak points are displayed only in the below conditions.
            if (wideBandTympanometryTest?.WbtAveragePeak == null)
            {
                return;
            }

            // For the WBT curve, an extreme int pressure or an extreme double absorbance, raw or
            // scaled by 100, is treated as no peak, and no marker is drawn.
            if (wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve)
            {
                if (wideBandTympanometryTest.WbtAveragePeak.Pressure == int.MinValue || wideBandTympanometryTest.WbtAveragePeak.Pressure == int.MaxValue)
                {
                    return;
                }
            }
            if (wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve)
            {
                if (Equals(wideBandTympanometryTest.WbtAveragePeak.Absorbance, double.MinValue)
                       || Equals(wideBandTympanometryTest.WbtAveragePeak.Absorbance, double.MaxValue))
                {
                    return;
                }
            }
            if (wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve)
            {
                if (Equals(wideBandTympanometryTest.WbtAveragePeak.Absorbance * 100, double.MinValue)
                       || Equals(wideBandTympanometryTest.WbtAveragePeak.Absorbance * 100, double.MaxValue))
                {
                    return;
                }
            }

            // When neither curve is shown there is no peak to mark.
            if (!wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve && !wideBandTympanometryTest.WbtAveragePeak.ShowCustAvgCurve)
            {
                return;
            }

            // When only the custom-average curve is shown, its peak comes from WBCustomFreqAvg,
            // which must exist and pass the same extreme-value checks.
            if (!wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve && wideBandTympanometryTest.WbtAveragePeak.ShowCustAvgCurve)
            {
                if (wideBandTympanometryTest.WBCustomFreqAvg == null)
                {
                    return;
                }
            }

            if (!wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve && wideBandTympanometryTest.WbtAveragePeak.ShowCustAvgCurve)
            {
                if (Equals(wideBandTympanometryTest.WBCustomFreqAvg.PeakPressure, int.MinValue)
                    || Equals(wideBandTympanometryTest.WBCustomFreqAvg.PeakPressure, int.MaxValue))
                {
                    return;
                }
            }

            if (!wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve && wideBandTympanometryTest.WbtAveragePeak.ShowCustAvgCurve)
            {
                if (Equals(wideBandTympanometryTest.WBCustomFreqAvg.PeakAbsorbance, double.MinValue)
                    || Equals(wideBandTympanometryTest.WBCustomFreqAvg.PeakAbsorbance, double.MaxValue))
                {
                    return;
                }
            }
            if (!wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve && wideBandTympanometryTest.WbtAveragePeak.ShowCustAvgCurve)
            {
                if (Equals(wideBandTympanometryTest.WBCustomFreqAvg.PeakAbsorbance * 100, double.MinValue) ||
                    Equals(wideBandTympanometryTest.WBCustomFreqAvg.PeakAbsorbance * 100, double.MaxValue))
                {
                    return;
                }
            }
            var wideBandWBTX = double.NaN;
            double? wideBandWBTY = null;
            // Absorbance is scaled by 100 to fit the 0–100 Y range that the vertical line spans;
            // for example, pressure -50 and absorbance 0.62 give a peak at (-50, 62).
            if (wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve)
            {
                wideBandWBTX = Convert.ToDouble(wideBandTympanometryTest.WbtAveragePeak.Pressure);
                wideBandWBTY = wideBandTympanometryTest.WbtAveragePeak?.Absorbance * 100;
            }
            if (!wideBandTympanometryTest.WbtAveragePeak.ShowWbtCurve && wideBandTympanometryTest.WbtAveragePeak.ShowCustAvgCurve)
            {
                wideBandWBTX = Convert.ToDouble(wideBandTympanometryTest.WBCustomFreqAvg.PeakPressure);
                wideBandWBTY = wideBandTympanometryTest.WBCustomFreqAvg.PeakAbsorbance * 100;
            }
            // object.Equals on two doubles treats NaN as equal to NaN, so this test catches an X
            // that was never assigned.
            if (Equals(wideBandWBTX, double.NaN) || !wideBandWBTY.HasValue)
            {
                return;
            }
            if (!wideBandTympanometryTest.DisplayPeaks)
            {
                return;
            }
            // FindResource throws when the key is not in the application resources, and the cast
            // gives null if the resource is not a Style.
            var shape1 = (Application.Current.FindResource("WideBandWBTPeakIndicatorSolidStyle1") as Style);
            var shape2 = (Application.Current.FindResource("WideBandWBTPeakIndicatorSolidStyle2") as Style);
            var lineXAxisPoint = new ScatterLineSeries();
            var lineYAxisPointAbove = new ScatterLineSeries();
            var lineYAxisPointBelow = new ScatterLineSeries();

            // Draws a vertical line through the peak pressure across the full 0–100 range.
            lineXAxisPoint.DataPoints.Add(new ScatterDataPoint { XValue = wideBandWBTX, YValue = 0 });
            lineXAxisPoint.DataPoints.Add(new ScatterDataPoint { XValue = wideBandWBTX, YValue = 100 });
            lineXAxisPoint.StrokeShapeStyle = shape1;
            lineXAxisPoint.ZIndex = 1;
            chart.Series.Add(lineXAxisPoint);

            // Left arm of a V-shaped marker above the peak; with the example peak (-50, 62) it
            // runs from (-50, 64) to (-57, 65).
            lineYAxisPointAbove.DataPoints.Add(new ScatterDataPoint { XValue = wideBandWBTX, YValue = wideBandWBTY + AbovePeak });
            lineYAxisPointAbove.DataPoints.Add(new ScatterDataPoint { XValue = wideBandWBTX - XInterval, YValue = wideBandWBTY + YInterval });
            lineYAxisPointAbove.StrokeShapeStyle = shape2;
            lineYAxisPointAbove.ZIndex = 1;
            chart.Series.Add(lineYAxisPointAbove);

            // The right arm mirrors the left, running from (-50, 64) to (-43, 65), so the two arms
            // meet at the tip and form the V.
            lineYAxisPointBelow.DataPoints.Add(new ScatterDataPoint { XValue = wideBandWBTX, YValue = wideBandWBTY + AbovePeak });
            lineYAxisPointBelow.DataPoints.Add(new ScatterDataPoint { XValue = wideBandWBTX + XInterval, YValue = wideBandWBTY + YInterval });
            lineYAxisPointBelow.StrokeShapeStyle = shape2;
            lineYAxisPointBelow.ZIndex = 1;
            chart.Series.Add(lineYAxisPointBelow);
        }
    }
}
