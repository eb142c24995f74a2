/*
 * Fills a Telerik cartesian chart for tympanometry screening from a ScreeningChartViewModel.
 * AddSeries empties the chart, adds one scatter spline series per chart line, and then calls the
 * inherited AddNormativeData. Each series copies its points once. Its stroke, thickness and dash
 * pattern are bound to live properties, so those follow later property changes while the points do
 * not.
 */
using System.Windows.Data;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;


namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening
{
    public class ScreeningChartSeriesProvider :
        TympanometryChartSeriesProvider, ISeriesProvider
    {
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
        {
            // Clearing comes before the type check, so a null or wrong provider leaves the chart
            // empty rather than showing stale series.
            chart.Series.Clear();

            var tympanometryChartViewModel = seriesDataProvider as ScreeningChartViewModel;
            if (tympanometryChartViewModel == null)
                return;

            AddData(chart, tympanometryChartViewModel);
            AddNormativeData(chart, tympanometryChartViewModel);
        }

        private void AddData(RadCartesianChart chart, ScreeningChartViewModel chartViewModel)
        {
            // This single ear-colored binding is shared by every series; EarColorConverter turns
            // the view model's Ear into the stroke value.
            var scatterLineSeriesStrokeColor = new Binding(
                ScreeningChartViewModel.GetPropertyName(x => x.Ear))
                {
                    Source = chartViewModel,
                    Converter = new EarColorConverter()
                };

            foreach (var chartLine in chartViewModel.ChartLines)
            {
                // Null lines are skipped, so the chart can hold fewer series than ChartLines has
                // entries.
                if (chartLine == null)
                    continue;
                var line = chartLine;
                var lineStrokeColor = new Binding(
                TympanometryChartLine.GetPropertyName(
                x => x.LineStroke))
                {
                    Source = line
                };

                var scatterLinesStrokeThickness = new Binding(
                    TympanometryChartLine.GetPropertyName(
                        x => x.LineStrokeThickness))
                {
                    Source = line
                };

                var lineDashArray = new Binding(
                    TympanometryChartLine.GetPropertyName(
                        x => x.LineDashArray))
                {
                    Source = line
                };

                var cartesianSeries = new ScatterSplineSeries();

                // A line without a point collection still gets an empty series that carries the
                // line's styling.
                if (line.DataPointCollection != null)
                {
                    foreach (var point in line.DataPointCollection)
                    {
                        cartesianSeries.DataPoints.Add(new ScatterDataPoint
                        {
                            XValue = point.XValue,
                            YValue = point.YValue
                        });
                    }
                }

                // The Ear test runs once, when the series is built. For Both, each line keeps its
                // own LineStroke; otherwise every line takes the ear color. A later change to Ear
                // updates that color through the binding but does not switch between the two modes
                // until AddSeries runs again.
                cartesianSeries.SetBinding(
                    ScatterLineSeries.StrokeProperty,
                    object.Equals(chartViewModel.Ear, Ear.Both) ?
                    lineStrokeColor : scatterLineSeriesStrokeColor);
                cartesianSeries.SetBinding(
                    ScatterLineSeries.StrokeThicknessProperty,
                    scatterLinesStrokeThickness);
                cartesianSeries.SetBinding(
                    ScatterLineSeries.DashArrayProperty,
                    lineDashArray);

                // Series are added in ChartLines order, ahead of the normative data.
                chart.Series.Add(cartesianSeries);
            }
        }
    }
}
