/*
 * Declares an empty class with only a public parameterless constructor and no state.
 */
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class MultiHzSavedTympnometry
    {
        public MultiHzSavedTympnometry()
        {
        }
    }
}
