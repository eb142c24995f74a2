/*
 * An ObservableCollection whose RefreshFilter methods raise a Reset notification, which tells
 * bound views to discard their state and re-read every item; adding or removing items still
 * notifies as the base class does.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ValbeLia.IxtadorCore.Framework
{
	public class FilteredObservableCollection<T> : ObservableCollection<T>
	{
		public void RefreshFilter()
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void RefreshFilter(T changedobject, NotifyCollectionChangedAction action)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public FilteredObservableCollection(IEnumerable<T> collection)
			: base(collection)
		{
		}
	}
}
