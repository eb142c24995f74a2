/*
 * Report component category whose GetComponentTypes returns a new empty list on every call, so it
 * yields no component types.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.ElreBex.Model.Components
{
    public class GeneralReportComponentCategory : Category
    {
        public IEnumerable<ValbeLia.IxtadorCoreReporting.Interfaces.IReportComponentType> GetComponentTypes()
        {
            return new List<ValbeLia.IxtadorCoreReporting.Interfaces.IReportComponentType>();
        }
    }
}
