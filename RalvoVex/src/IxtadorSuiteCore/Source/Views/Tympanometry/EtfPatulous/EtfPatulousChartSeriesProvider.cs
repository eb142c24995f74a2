/*
 * Builds the chart content for the patulous test view: given an EtfPatulousChartViewModel, it
 * turns the view model's point list into one scatter spline series and puts it on the chart in
 * place of any existing series. The line colour is bound to the view model's Ear through
 * EarColorConverter, while the points are copied once per call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.IxtadorSuiteCore.Views;
using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.EtfPatulous
{
    public class EtfPatulousChartSeriesProvider : ISeriesProvider
    {
        public void AddSeries(Telerik.Windows.Controls.RadCartesianChart chart, object seriesDataProvider)
        {
            var seriesData = new List<CartesianSeries>();

            // Any other kind of provider object, including null, leaves seriesData empty, so the
            // chart ends up with no series at all.
            if (seriesDataProvider is EtfPatulousChartViewModel chartViewModel)
            {
                seriesData = GetSeries(chartViewModel).ToList();
            }

            // Clearing first makes each call a full replacement, so calling AddSeries again never
            // stacks duplicate series.
            chart.Series.Clear();

            foreach (var cartesianSeries in seriesData)
            {
                chart.Series.Add(cartesianSeries);
            }
        }

        private static IEnumerable<CartesianSeries> GetSeries(EtfPatulousChartViewModel chartViewModel)
        {
            var seriesData = new List<CartesianSeries>();

            // A null view model or a null Points collection gives an empty list instead of an
            // empty series.
            if (chartViewModel?.Points == null)
            {
                return seriesData;
            }
            
            // Because the stroke is bound rather than set once, a later change to Ear on the view
            // model recolours the line without rebuilding the series.
            var binding = new Binding(EtfPatulousChartViewModel.GetPropertyName(p => p.Ear))
            {
                Source = chartViewModel,
                Converter = new EarColorConverter(),
            };

            var series = new ScatterSplineSeries();
            series.SetBinding(ScatterSplineSeries.StrokeProperty, binding);

            // The points are copied into DataPoints at build time, so later edits to
            // chartViewModel.Points only show after AddSeries runs again.
            foreach (var point in chartViewModel.Points)
            {
                series.DataPoints.Add(
                    new Telerik.Charting.ScatterDataPoint
                    {
                        XValue = point.X,
                        YValue = point.Y,
                    });
            }

            series.StrokeThickness = 1;

            seriesData.Add(series);

            return seriesData;
        }
    }
}
