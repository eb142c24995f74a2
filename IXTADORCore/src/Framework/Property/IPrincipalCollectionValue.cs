/*
 * Raises OnDelete with the value that is being removed from a collection.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IPrincipalCollectionValue<TValue>
    {
        event Action<TValue> OnDelete;
    }
}
