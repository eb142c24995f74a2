/*
 * Fills a Telerik RadCartesianChart with tympanometry curves for a diagnostic report, taking its
 * data from a TympanometryChartViewModel. AddSeries is the entry point. It empties the chart, adds
 * one spline series per chart line through AddData, then adds the normative data, and, when the
 * view model asks for it, adds a wide-band peak marker for the first and second ear.
 * AddWideBandPeakIndicator draws the marker for Y and B admittance, and AddWideBandPeakIndicatorBG
 * draws it for G and Bg; both read peak pressure and compliance from the view model and styles
 * from application resources. Each marker is a full-height vertical line at the peak pressure plus
 * a small V of two strokes just above the peak compliance.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Diagnostic
{
    /// <summary>
    /// This class provides the functionality for adding tympanometry chart data to the diagnostic report chart.
    /// </summary>
    public class DiagnosticChartSeriesProvider : TympanometryChartSeriesProvider, ISeriesProvider
    {
        /// <summary>
        /// Adds the series.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="seriesDataProvider">The series data provider. This object contains all information pertaining to plotting the points on the
        /// tympanometry chart.</param>
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
        {
            // Clearing comes before the type check, so a provider that is not a
            // TympanometryChartViewModel, including null, leaves the chart empty instead of
            // keeping the previous report's series.
            chart.Series.Clear();
            if (!(seriesDataProvider is TympanometryChartViewModel chartViewModel))
                return;
            // Curves go in first, then the normative data, then the peak markers; series are
            // appended in this order and nothing here reorders them.
            AddData(chart, chartViewModel);
            AddNormativeData(chart, chartViewModel);
            if (chartViewModel.DisplayWideBandPeakIndicator)
            {
                // Only indices 0 and 1 assign admittance, for the first and second ear; a line at
                // index 2 or later keeps the status read for index 1.
                AdmittanceStatus admittance = null;
                for (int i = 0; i < chartViewModel.ChartLines.Count; i++)
                {
                    if (i == 0)
                        admittance = chartViewModel.WideBandStdTympAdmittaceStatus;
                    if (i == 1)
                        admittance = chartViewModel.WideBandStdTympAdmittaceStatus2ndEar;
                    // Y and B draw a single marker from the standard peak, and G and Bg go through
                    // the BG variant, which also uses the separate G peak; any other status, or
                    // null, draws nothing for that line.
                    if (Equals(admittance, AdmittanceStatus.Y) || Equals(admittance, AdmittanceStatus.B))
                        AddWideBandPeakIndicator(chart, chartViewModel, i);
                    else if (Equals(admittance, AdmittanceStatus.G) || Equals(admittance, AdmittanceStatus.Bg))
                        AddWideBandPeakIndicatorBG(chart, chartViewModel, admittance, i);
                }
            }
        }

        /// <summary>
        /// Adds the wide band peak indicator.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="chartViewModel">The chart view model.</param>
        /// <param name="chartLineIndex">Index of the chart line.</param>
        private static void AddWideBandPeakIndicator(RadCartesianChart chart, TympanometryChartViewModel chartViewModel, int chartLineIndex)
        {
            // FindResource throws when the key is not in the application's resources, and the as
            // cast yields null if the resource is not a Style; Style1 is for the vertical line and
            // Style2 for the two arrow strokes.
            var style = Application.Current.FindResource("WideBandWBTPeakIndicatorSolidStyle1") as Style;

            var style2 = Application.Current.FindResource("WideBandWBTPeakIndicatorSolidStyle2") as Style;

            var line1 = new ScatterLineSeries();
            var line2 = new ScatterLineSeries();
            var line3 = new ScatterLineSeries();
            double xValue = double.NaN;
            double? compliance = null;
            // An index other than 0 or 1 matches no case, so xValue stays NaN and the check after
            // the switch returns without drawing.
            switch (chartLineIndex)
            {
                case 0:
                    // Every rejection happens before any series is added, so this marker is either
                    // drawn whole or not at all.
                    if (chartViewModel.WideBandStdTympPeakPressure is not { } pressure)
                        return;

                    if (chartViewModel.WideBandStdTympPeakCompliance is not { } complianceValue)
                        return;

                    // object.Equals boxes both values and uses double.Equals, which, unlike ==,
                    // treats NaN as equal to NaN, so this test does detect a NaN compliance.
                    if (Equals(chartViewModel.WideBandStdTympPeakCompliance, double.NaN))
                        return;

                    // double.MinValue and double.MaxValue are rejected like NaN; the pressure
                    // itself is only checked for null here, and a NaN pressure is caught by the
                    // xValue check after the switch.
                    if (Equals(chartViewModel.WideBandStdTympPeakCompliance, double.MinValue) || Equals(chartViewModel.WideBandStdTympPeakCompliance, double.MaxValue))
                        return;

                    xValue = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressure);
                    compliance = chartViewModel.WideBandStdTympPeakCompliance;
                    break;
                case 1:
                    // Same checks as case 0, applied to the second-ear properties.
                    if (chartViewModel.WideBandStdTympPeakPressure2ndEar is not { } pressure2ndEar)
                        return;

                    if (chartViewModel.WideBandStdTympPeakCompliance2ndEar is not { } complianceValue2ndEar)
                        return;

                    if (Equals(chartViewModel.WideBandStdTympPeakCompliance2ndEar, double.NaN))
                        return;

                    if (Equals(chartViewModel.WideBandStdTympPeakCompliance2ndEar, double.MinValue) || Equals(chartViewModel.WideBandStdTympPeakCompliance2ndEar, double.MaxValue))
                        return;

                    xValue = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressure2ndEar);
                    compliance = chartViewModel.WideBandStdTympPeakCompliance2ndEar;
                    break;
            }

            if (Equals(xValue, double.NaN))
                return;

            if (compliance is not { } complianceD)
                return;

            // offset is one percent of the Y-axis maximum and sets how far the arms of the V rise;
            // with a maximum of 3.0 it is 0.03.
            var offset = chartViewModel.YAxisRange.Maximum / 100;
            // Vertical line spanning the whole Y-axis range at the peak pressure.
            line1.DataPoints.Add(new ScatterDataPoint
            {
                XValue = xValue,
                YValue = chartViewModel.YAxisRange.Minimum
            });
            line1.DataPoints.Add(new ScatterDataPoint
            {
                XValue = xValue,
                YValue = chartViewModel.YAxisRange.Maximum
            });
            line1.StrokeShapeStyle = style;
            line1.ZIndex = 1;
            chart.Series.Add(line1);
            // line2 and line3 share the point (pressure, compliance + 0.2) and end 7 pressure
            // units to the left and right, offset higher, forming a V just above the peak: for
            // pressure -50, compliance 1.0 and Y maximum 3.0, the apex is (-50, 1.2) and the arms
            // end at (-57, 1.23) and (-43, 1.23).
            line2.DataPoints.Add(new ScatterDataPoint()
            {
                XValue = xValue,
                YValue = compliance + 0.2
            });
            line2.DataPoints.Add(new ScatterDataPoint()
            {
                XValue = (xValue - 7),
                YValue = compliance + 0.2 + offset
            });
            line2.StrokeShapeStyle = style2;
            line2.ZIndex = 1;
            chart.Series.Add(line2);
            line3.DataPoints.Add(new ScatterDataPoint()
            {
                XValue = xValue,
                YValue = compliance + 0.2
            });
            line3.DataPoints.Add(new ScatterDataPoint()
            {
                XValue = xValue + 7,
                YValue = compliance + 0.2 + offset
            });
            line3.StrokeShapeStyle = style2;
            line3.ZIndex = 1;
            chart.Series.Add(line3);
        }

        /// <summary>
        /// Adds the wide band peak indicator B or G.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="chartViewModel">The chart view model.</param>
        /// <param name="admittance">The admittance style</param>
        /// <param name="chartLineIndex">Index of the chart line.</param>
        private static void AddWideBandPeakIndicatorBG(RadCartesianChart chart, TympanometryChartViewModel chartViewModel, AdmittanceStatus admittance, int chartLineIndex)
        {
            // Start at NaN so that the B values stay NaN when the status is G; only the Bg path
            // fills them.
            double xValueB = double.NaN;
            double? complianceVB = double.NaN;
            double xValueG = double.NaN;
            double? complianceVG = double.NaN;
            var AdmitanceG = Equals(admittance, AdmittanceStatus.G);
            var AdmitanceBG = Equals(admittance, AdmittanceStatus.Bg);

            // The checks per ear cover the G peak pressure and compliance and the status; any
            // failure returns before a series is added.
            switch (chartLineIndex)
            {
                case 0:
                    if (chartViewModel.WideBandStdTympPeakPressureG is not { } inputPressureG)
                        return;

                    if (chartViewModel.WideBandStdTympPeakComplianceG is not { } inputComplianceG)
                        return;

                    if (Equals(chartViewModel.WideBandStdTympPeakComplianceG, double.NaN))
                        return;

                    if (Equals(chartViewModel.WideBandStdTympPeakComplianceG, double.MinValue) || Equals(chartViewModel.WideBandStdTympPeakComplianceG, double.MaxValue))
                        return;

                    if (admittance is not { })
                        return;
                    break;
                case 1:
                    if (chartViewModel.WideBandStdTympPeakPressureG2ndEar is not { } inputPressureG2ndEar)
                        return;

                    if (chartViewModel.WideBandStdTympPeakComplianceG2ndEar is not { } inputComplianceG2ndEar)
                        return;

                    if (Equals(chartViewModel.WideBandStdTympPeakComplianceG2ndEar, double.NaN))
                        return;

                    if (Equals(chartViewModel.WideBandStdTympPeakComplianceG2ndEar, double.MinValue) || Equals(chartViewModel.WideBandStdTympPeakComplianceG2ndEar, double.MaxValue))
                        return;

                    if (admittance is not { })
                        return;
                    break;
            }

            // Reset to NaN, then fill from the first-ear properties: Bg takes both the standard
            // (B) peak and the G peak, while G takes only the G peak.
            if (chartLineIndex == 0)
            {
                xValueB = double.NaN;
                complianceVB = double.NaN;
                xValueG = double.NaN;
                complianceVG = double.NaN;
                if (AdmitanceBG)
                {
                    xValueB = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressure);
                    complianceVB = chartViewModel.WideBandStdTympPeakCompliance;
                    xValueG = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressureG);
                    complianceVG = chartViewModel.WideBandStdTympPeakComplianceG;

                }
                if (AdmitanceG)
                {
                    xValueG = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressureG);
                    complianceVG = chartViewModel.WideBandStdTympPeakComplianceG;
                }
            }
            // Second-ear counterpart of the block above, reading the 2ndEar properties.
            if (chartLineIndex == 1)
            {
                xValueB = double.NaN;
                complianceVB = double.NaN;
                xValueG = double.NaN;
                complianceVG = double.NaN;
                if (AdmitanceBG)
                {
                    xValueB = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressure2ndEar);
                    complianceVB = chartViewModel.WideBandStdTympPeakCompliance2ndEar;
                    xValueG = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressureG2ndEar);
                    complianceVG = chartViewModel.WideBandStdTympPeakComplianceG2ndEar;
                }
                if (AdmitanceG)
                {
                    xValueG = Convert.ToDouble(chartViewModel.WideBandStdTympPeakPressureG2ndEar);
                    complianceVG = chartViewModel.WideBandStdTympPeakComplianceG2ndEar;
                }
            }
            // Same one-percent arm rise as the single marker.
            var offset = chartViewModel.YAxisRange.Maximum / 100;

            var bStyle1 = Application.Current.FindResource("WideBandWBTPeakIndicatorSolidStyle1") as Style;

            var bStyle2 = Application.Current.FindResource("WideBandWBTPeakIndicatorSolidStyle2") as Style;

            // Style3 marks the vertical lines when the B and G peaks sit at different pressures;
            // Style1 and Style2 match the single marker.
            var gStyle3 = Application.Current.FindResource("WideBandWBTPeakIndicatorSolidStyle3") as Style;

            if ((AdmitanceBG))
            {
                var lineB1 = new ScatterLineSeries();
                var lineB2 = new ScatterLineSeries();
                var lineB3 = new ScatterLineSeries();
                lineB1.DataPoints.Add(new ScatterDataPoint
                {
                    XValue = xValueB,
                    YValue = chartViewModel.YAxisRange.Minimum
                });
                lineB1.DataPoints.Add(new ScatterDataPoint
                {
                    XValue = xValueB,
                    YValue = chartViewModel.YAxisRange.Maximum
                });
                // This is an exact double comparison. When the B and G pressures are identical,
                // the B line takes Style1 and the separate G vertical line below is skipped, so
                // one line marks both peaks; when they differ, both vertical lines take Style3.
                lineB1.StrokeShapeStyle = Equals(xValueB, xValueG) ? bStyle1 : gStyle3;
                lineB1.ZIndex = 1;
                chart.Series.Add(lineB1);
                // V above the B peak compliance, built the same way as in AddWideBandPeakIndicator
                // with Style2.
                lineB2.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xValueB,
                    YValue = complianceVB + 0.2
                });
                lineB2.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = (xValueB - 7),
                    YValue = complianceVB + 0.2 + offset
                });
                lineB2.StrokeShapeStyle = bStyle2;
                lineB2.ZIndex = 1;
                chart.Series.Add(lineB2);
                lineB3.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xValueB,
                    YValue = complianceVB + 0.2
                });
                lineB3.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xValueB + 7,
                    YValue = complianceVB + 0.2 + offset
                });
                lineB3.StrokeShapeStyle = bStyle2;
                lineB3.ZIndex = 1;
                chart.Series.Add(lineB3);
            }
            if (AdmitanceBG || AdmitanceG)
            {
                var lineG1 = new ScatterLineSeries();
                var lineG2 = new ScatterLineSeries();
                var lineG3 = new ScatterLineSeries();
                // A separate G vertical line is only added for Bg when its pressure differs from
                // the B pressure; for equal pressures the B line already stands there.
                if (AdmitanceBG && (!Equals(xValueB, xValueG)))
                {
                    lineG1.DataPoints.Add(new ScatterDataPoint
                    {
                        XValue = xValueG,
                        YValue = chartViewModel.YAxisRange.Minimum
                    });
                    lineG1.DataPoints.Add(new ScatterDataPoint
                    {
                        XValue = xValueG,
                        YValue = chartViewModel.YAxisRange.Maximum
                    });
                    lineG1.StrokeShapeStyle = gStyle3;
                    lineG1.ZIndex = 1;
                    chart.Series.Add(lineG1);
                }
                // For G alone the vertical line uses Style1, the same look as the single Y/B
                // marker. The two if-blocks cannot both run, because the status is either G or Bg,
                // so lineG1 is added at most once.
                if (AdmitanceG)
                {
                    lineG1.DataPoints.Add(new ScatterDataPoint
                    {
                        XValue = xValueG,
                        YValue = chartViewModel.YAxisRange.Minimum
                    });
                    lineG1.DataPoints.Add(new ScatterDataPoint
                    {
                        XValue = xValueG,
                        YValue = chartViewModel.YAxisRange.Maximum
                    });
                    lineG1.StrokeShapeStyle = bStyle1;
                    lineG1.ZIndex = 1;
                    chart.Series.Add(lineG1);
                }
                // The V above the G peak is drawn for both G and Bg, even when the G vertical line
                // was skipped because it coincides with the B line.
                lineG2.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xValueG,
                    YValue = complianceVG + 0.2
                });
                lineG2.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = (xValueG - 7),
                    YValue = complianceVG + 0.2 + offset
                });
                lineG2.StrokeShapeStyle = bStyle2;
                lineG2.ZIndex = 1;
                chart.Series.Add(lineG2);
                lineG3.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xValueG,
                    YValue = complianceVG + 0.2
                });
                lineG3.DataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xValueG + 7,
                    YValue = complianceVG + 0.2 + offset
                });
                lineG3.StrokeShapeStyle = bStyle2;
                lineG3.ZIndex = 1;
                chart.Series.Add(lineG3);
            }
        }


        /// <summary>
        /// Adds the data.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="chartViewModel">The chart view model.</param>
        private static void AddData(RadCartesianChart chart, TympanometryChartViewModel chartViewModel)
        {
            // One binding to the view model's Ear, turned into a colour by EarColorConverter, is
            // shared by every curve.
            var earBinding = new Binding(TympanometryChartViewModel.GetPropertyName(x => x.Ear)) { Source = chartViewModel, Converter = new Converters.EarColorConverter() };
            foreach (var tympanometryChartLine in chartViewModel.ChartLines)
            {
                // Null entries are skipped and add no series.
                if (tympanometryChartLine is null)
                    continue;
                var colorBinding = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStroke)) { Source = tympanometryChartLine };
                var thicknessBinding = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineStrokeThickness)) { Source = tympanometryChartLine };
                var dashArrayBinding = new Binding(TympanometryChartLine.GetPropertyName(x => x.LineDashArray)) { Source = tympanometryChartLine };
                // Points are copied into new ScatterDataPoint objects, so the series does not hold
                // the chart line's own point instances; a null collection gives an empty series
                // that is still added with its bindings.
                var dataPoints = new ScatterSplineSeries();
                if (tympanometryChartLine.DataPointCollection is not null)
                    foreach (ScatterDataPoint dataPoint in tympanometryChartLine.DataPointCollection)
                        dataPoints.DataPoints.Add(new ScatterDataPoint { XValue = dataPoint.XValue, YValue = dataPoint.YValue });

                // When the view model's Ear is Both, each curve takes its own LineStroke;
                // otherwise all curves take the ear colour. The choice is made once, from Ear's
                // value at this moment, so a later change of Ear updates the ear colour but does
                // not switch between the two bindings.
                dataPoints.SetBinding(ScatterLineSeries.StrokeProperty, Equals(chartViewModel.Ear, IxtadorCore.Domain.Model.Ear.Both) ? colorBinding : earBinding);
                // Thickness and dash pattern always come from the line itself, whatever the ear.
                dataPoints.SetBinding(ScatterLineSeries.StrokeThicknessProperty, thicknessBinding);
                dataPoints.SetBinding(ScatterLineSeries.DashArrayProperty, dashArrayBinding);

                chart.Series.Add(dataPoints);
            }
        }
    }
}
