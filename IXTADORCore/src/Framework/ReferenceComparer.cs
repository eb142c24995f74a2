using System.Collections.Generic;
using System.Runtime.CompilerServices;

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
            // Null hashes to 0; otherwise the object's identity hash is used.
            return ReferenceEquals(obj, default(T)) ? 0 : RuntimeHelpers.GetHashCode(obj);
        }
    }
}
