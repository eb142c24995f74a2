using System.Collections.Generic;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// Orders reflex tests by EntityId, the EntityIdComparer of the threshold, growth, decay and
    /// ARLT tests. Two nulls compare equal and a null sorts before any test, as in
    /// ReflexGrowthTympanometry's own EntityIdComparerImpl.
    /// </summary>
    public class ReflexComparer<T> : IComparer<T>
        where T : ReflexTympanometry
    {
        public int Compare(T x, T y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            return x.EntityId.CompareTo(y.EntityId);
        }
    }
}
