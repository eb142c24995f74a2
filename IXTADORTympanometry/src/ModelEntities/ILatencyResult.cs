/*
 * Measured latency result: named arguments, label, a time counted from a stimulus event, validity,
 * percent of maximum as a string, and a plotted point's position and type.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public interface ILatencyResult
    {
        IEnumerable<LatencyArgument> LatencyResultArguments { get; set; }
        LatencyLabel Label { get; set; }
        StimulusEvent TimeFrom { get; set; }
        int Time { get; set; }
        bool IsValid { get; set; }
        string PercentOfMax { get; set; }
        Millisecond XValue { get; set; }
        double YValue { get; set; }
        string PointType { get; set; }
    }
}
