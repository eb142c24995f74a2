/*
 * Extends the observable collection so that changes inside its items reach listeners through one
 * event, and so that a batch of items can be added with a single notification. Every path that
 * puts an item in subscribes to the item's PropertyChanged, and every path that takes one out
 * unsubscribes, so the collection stops forwarding changes from items it no longer holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// An observable collection that also passes on its items' property changes through
    /// <see cref="ItemPropertyChanged"/>, and adds many items with one notification.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        /// <summary>
        /// Writes to Items directly, which skips InsertItem and its per-item event, so it
        /// subscribes each item itself. Afterwards it sends one Count notice, one indexer notice
        /// and one Reset, even when items is empty.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Items.Add(item);
                Subscribe(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ForEach(Action<T> action)
        {
            foreach (var item in this)
            {
                action(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Subscribe(item);
        }

        protected override void SetItem(int index, T item)
        {
            // The old item is unsubscribed before it is replaced, while this[index] still returns
            // it.
            Unsubscribe(this[index]);
            base.SetItem(index, item);
            Subscribe(item);
        }

        protected override void RemoveItem(int index)
        {
            Unsubscribe(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Unsubscribes while the items are still present; after base.ClearItems there would be
            // nothing left to walk.
            foreach (var item in this)
            {
                Unsubscribe(item);
            }
            base.ClearItems();
        }

        private void Subscribe(T item)
        {
            // Items without change notification are held but never forwarded. An item added twice
            // is subscribed twice, so each of its changes is forwarded twice.
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnItemPropertyChanged;
            }
        }

        private void Unsubscribe(T item)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        /// <summary>
        /// Passes the item itself on as sender, so listeners know which item changed.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
