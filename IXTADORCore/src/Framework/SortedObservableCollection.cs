#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Provides the basis for a sortable observable collection
    /// </summary>
    public class SortedObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Sorts the specified key selector.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="keySelector">The key selector.</param>
        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            // The sort key order comes from OrderBy, which is stable, so equal keys keep their
            // current relative order.
            InternalSort(Items.OrderBy(keySelector));
        }

        /// <summary>
        /// Sorts the descending.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="keySelector">The key selector.</param>
        public void SortDescending<TKey>(Func<T, TKey> keySelector)
        {
            InternalSort(Items.OrderByDescending(keySelector));
        }

        /// <summary>
        /// Sorts the specified key selector.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="keySelector">The key selector.</param>
        /// <param name="comparer">The comparer.</param>
        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            InternalSort(Items.OrderBy(keySelector, comparer));
        }

        /// <summary>
        /// Sorts the descending.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="keySelector">The key selector.</param>
        /// <param name="comparer">The comparer.</param>
        public void SortDescending<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            InternalSort(Items.OrderByDescending(keySelector, comparer));
        }

        /// <summary>
        /// Internals the sort.
        /// </summary>
        /// <param name="sortedItems">The sorted items.</param>
        private void InternalSort(IEnumerable<T> sortedItems)
        {
            // Materialized first because Move changes the collection that OrderBy reads from.
            List<T> sortedItemsList = sortedItems.ToList();

            for (int i = 0; i < sortedItemsList.Count; i++)
            {
                // Each Move raises a collection-changed notification, so bound views update item
                // by item rather than being reset. Positions before i are already final, so the
                // search for the item starts at i.
                int oldIndex = i;
                while (!EqualityComparer<T>.Default.Equals(Items[oldIndex], sortedItemsList[i]))
                {
                    oldIndex++;
                }
                Move(oldIndex, i);
            }
        }
    }
}
