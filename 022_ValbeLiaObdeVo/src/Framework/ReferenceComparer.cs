using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Framework
{
    public sealed class ReferenceComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            // Null hashes to 0; otherwise the object's own hash is used.
            return ReferenceEquals(obj, default(T)) ? 0 : obj.GetHashCode();
        }
    }
}
