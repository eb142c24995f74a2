using ValbeLia.IxtadorCore.Util;
using ValbeLia.DorbeNex.Domain.Model;

namespace ValbeLia.DorbeNex.Domain.ModelEntities
{
    /// <summary>
    /// Holds no state, and its only constructor takes no arguments.
    /// </summary>
    public class MultiHzSavedTympnometry
    {
        public MultiHzSavedTympnometry()
        {
        }
    }
}
