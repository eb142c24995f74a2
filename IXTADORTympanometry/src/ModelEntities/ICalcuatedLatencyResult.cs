/*
 * Calculated latency result: named arguments, a label, a time whose reference is given as a
 * string, and a validity flag.
 */
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public interface ICalcuatedLatencyResult
    {
        IEnumerable<LatencyArgument> CalculatedLatencyArguments { get; set; }
        LatencyLabel Label { get; set; }
        string TimeFrom { get; set; }
        int Time { get; set; }
        bool IsValid { get; set; }
    }
}
