/*
 * Five Option values for the OAE graph parts: ValueGraph, NormData, BarChart, DataTable and
 * ChartLegend.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration
{
    public interface IOaeGraphOptions
    {
        Option ValueGraph { get; set; }
        Option NormData { get; set; }
        Option BarChart { get; set; }
        Option DataTable { get; set; }
        Option ChartLegend { get; set; }
    }
}
