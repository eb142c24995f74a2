using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// The short form of IValueChooser.ChooseCollection that callers use,
    /// <c>chooser.ChooseCollection(x => x.Items)</c>: the collection type is the plain
    /// ObservableCollection of the items.
    /// </summary>
    public static class ValueChooserExtensions
    {
        public static Func<string, ObservableCollection<TResult>> ChooseCollection<TType, TResult>(this IValueChooser<TType> chooser, Func<TType, ObservableCollection<TResult>> f)
        {
            return chooser.ChooseCollection<ObservableCollection<TResult>, TResult>(f);
        }

        public static Func<string, ObservableCollection<TResult>> ChooseCollection<TType, TResult>(this IValueChooser<TType> chooser, Func<TType, ObservableCollection<TResult>> f, Dictionary<string, object> initializer)
        {
            return chooser.ChooseCollection<ObservableCollection<TResult>, TResult>(f, initializer);
        }
    }
}
