/*
 * Provides a property whose value is an observable collection of items that can delete themselves.
 * Each item's OnDelete event is hooked, so an item that deletes itself is removed from the
 * collection. Adds and removes in the collection mark the property changed, raise a Value
 * notification, and call optional caller hooks for each item. Moves only mark the property
 * changed. Dispose detaches everything and empties the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class PrincipalCollectionProperty<TValue> : Property<ObservableCollection<TValue>>, IDisposable
        where TValue : class, IPrincipalCollectionValue<TValue>
    {
        private readonly Action<TValue> onItemAddedHandler;
        private readonly Action<TValue> onItemRemovedHandler;
        public PrincipalCollectionProperty(string propertyName, ObservableCollection<TValue> initialValue = null,
            Action<TValue> onItemAddedHandler = null, Action<TValue> onItemRemovedHandler = null) : base(propertyName, initialValue)
        {
            this.onItemAddedHandler = onItemAddedHandler;
            this.onItemRemovedHandler = onItemRemovedHandler;
            // Items already present are hooked and reported to the added handler before
            // CollectionChanged is subscribed, so they are not reported a second time.
            if (initialValue != null)
            {
                foreach (TValue value in initialValue)
                {
                    value.OnDelete += OnValueDeleted;
                    onItemAddedHandler?.Invoke(value);
                }
            }
            Value.CollectionChanged += ValuesOnCollectionChanged;
        }

        private void ValuesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                // isChanged is set for adds, removes and moves, while Replace and Reset actions
                // are not handled.
                isChanged = true;
                RaisePropertyChangedEvent(TypeUtil.GetPropertyName<PrincipalCollectionProperty<TValue>>(x => x.Value));
                foreach (object obj in notifyCollectionChangedEventArgs.NewItems)
                {
                    (obj as TValue).OnDelete += OnValueDeleted;
                    onItemAddedHandler?.Invoke(obj as TValue);
                }
            }
            else if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                isChanged = true;
                RaisePropertyChangedEvent(TypeUtil.GetPropertyName<PrincipalCollectionProperty<TValue>>(x => x.Value));
                // Removed items are unhooked so that a later OnDelete from them no longer touches
                // this collection.
                foreach (object oldItem in notifyCollectionChangedEventArgs.OldItems)
                {
                    if (oldItem is TValue value)
                    {
                        value.OnDelete -= OnValueDeleted;
                        onItemRemovedHandler?.Invoke(value);
                    }
                }
            }
            else if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Move)
            {
                isChanged = true;
            }
        }

        /// <summary>
        /// Unhooks the item and removes it. The removal then raises a Remove event that unhooks it
        /// again, which is harmless, and calls the removed-item handler.
        /// </summary>
        private void OnValueDeleted(TValue value)
        {
            value.OnDelete -= OnValueDeleted;
            Value.Remove(value);
        }

        public void Dispose()
        {
            // CollectionChanged is detached first, so the Clear below raises no removal handlers
            // and calls no caller hooks.
            Value.CollectionChanged -= ValuesOnCollectionChanged;
            foreach (TValue value in Value)
            {
                value.OnDelete -= OnValueDeleted;
            }
            Value.Clear();
        }
    }
}
