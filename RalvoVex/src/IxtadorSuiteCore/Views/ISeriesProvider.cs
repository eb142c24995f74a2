/*
 * Adds series to a Telerik RadCartesianChart from a data source typed only as object.
 */
using Telerik.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views
{
    public interface ISeriesProvider
    {
        void AddSeries(RadCartesianChart chart, object seriesDataProvider);
    }
}
