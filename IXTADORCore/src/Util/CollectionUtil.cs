using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.IxtadorCore.Util
{
    public static class CollectionUtil
    {
        /// <summary>
        /// Add an item to a collection, but only if the item is not null.
        /// </summary>
        /// <param name="collection">the input collection that may receive the item</param>
        /// <param name="itemToAdd">the item that may be added</param>
        /// <returns>the input collection that's had an item added, otherwise the original collection</returns>
        /// <remarks>
        /// Intended as an extension method for <see cref="ICollection{T}"/> types.  The method invoked is
        /// ICollection{T}.Add(T).
        /// </remarks>
        /// <example>
        /// var someStrings = new List{string}();
        /// someStrings.AddIfNotNull(someNullableString);
        /// </example>
        public static ICollection<TValue> AddIfNotNull<TValue>(this ICollection<TValue> collection, TValue itemToAdd) 
            where TValue:class
        {
            // A null collection is returned as null rather than throwing.
            if (collection == null || itemToAdd == null)
            {
                return collection;
            }

            collection.Add(itemToAdd);
            return collection;
        }

        /// <summary>
        /// Allocate and build a new array type with the current collection and additional items.  
        /// </summary>
        /// <remarks>
        /// This method allocates an list of the supplied array, adds in the variadic argument, then
        /// returns a new array of these items.
        /// </remarks>
        /// <typeparam name="TType">the generic argument from the actual argument(s)</typeparam>
        /// <param name="array">the actual argument serving as the initial input to the new array</param>
        /// <param name="ts">the variadic argument additional items</param>
        /// <returns>a new array instance of a cloned (shallow copy) of a new array object</returns>
        public static TType[] CloneAndAdd<TType>(this IEnumerable<TType> array, params TType[] ts)
        {
            // Always builds a new array, even when ts is empty; the source is not modified. A null
            // source throws from ToList.
            List<TType> results = array.ToList();
            results.AddRange(ts);
            return results.ToArray();
        }

    }
}
