/*
 * Holds one frequency's wide band norm data: an observable value collection that raises change
 * events for bound views, four numbers, and the values' type.
 */
using System.Collections.ObjectModel;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Wide band norm values at one frequency.
    /// </summary>
    public interface IWideBandNormDataPoint
    {
        int Frequency { get; set; }
        ObservableCollection<double> Values { get; set; }
        double P1 { get; set; }
        double P2 { get; set; }
        double P3 { get; set; }
        double P4 { get; set; }
        WideBandNormDataPointType ValuesType { get; set; }
    }
}
