/*
 * Turns value selectors into functions that look values up by name. Each Choose overload takes a
 * function that reads one type from a TType and returns a function from a string to that type. Its
 * overloads cover much the same types as IObjectSource, including the Enumeration constraint,
 * collections with initializers, and serializable objects with an optional Type. Because TType
 * only appears as the input of the selector parameters, it can be declared covariant.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// With the out modifier, a chooser over a derived type can be used where a chooser over its
    /// base type is expected.
    /// </summary>
    public interface IValueChooser<out TType>
    {
        Func<string, DateTime> Choose(Func<TType, DateTime> f);
        Func<string, Decibel> Choose(Func<TType, Decibel> f);
        Func<string, Hertz> Choose(Func<TType, Hertz> f);
        Func<string, Percent> Choose(Func<TType, Percent> f);
        Func<string, ShortText> Choose(Func<TType, ShortText> f);
        Func<string, VerboseDescription> Choose(Func<TType, VerboseDescription> f);
        Func<string, Millisecond> Choose(Func<TType, Millisecond> f);
        Func<string, Pressure> Choose(Func<TType, Pressure> f);
        Func<string, SignalToNoiseRatio> Choose(Func<TType, SignalToNoiseRatio> f);
        Func<string, ScaleRange> Choose(Func<TType, ScaleRange> f);
        Func<string, XyPair> Choose(Func<TType, XyPair> f); 
        Func<string, string> Choose(Func<TType, string> f);
        Func<string, double> Choose(Func<TType, double> f);
        Func<string, double?> Choose(Func<TType, double?> f);
        Func<string, int> Choose(Func<TType, int> f);
        Func<string, int?> Choose(Func<TType, int?> f);
        Func<string, uint> Choose(Func<TType, uint> f);
        Func<string, decimal> Choose(Func<TType, decimal> f);        
        Func<string, bool> Choose(Func<TType, bool> f);
        Func<string, Point> Choose(Func<TType, Point> f);
        Func<string, IntegerValue> Choose(Func<TType, IntegerValue> f); 
        Func<string, Guid> Choose(Func<TType, Guid> f);
        Func<string, CultureInfo> Choose(Func<TType, CultureInfo> f);
        Func<string, TResult> Choose<TResult>(Func<TType, TResult> f) where TResult : Framework.Enumeration<TResult>;
        /// <summary>
        /// Takes a selector that returns any IEnumerable, but the returned function produces a
        /// List.
        /// </summary>
        Func<string, List<TResult>> Choose<TResult>(Func<TType, IEnumerable<TResult>> f);
        /// <summary>
        /// TCollection must be an ObservableCollection of TResult, which lets a derived collection
        /// type be named while the returned function still produces the base collection type.
        /// </summary>
        Func<string, ObservableCollection<TResult>> ChooseCollection<TCollection, TResult>(Func<TType, ObservableCollection<TResult>> f) where TCollection : ObservableCollection<TResult>;
        /// <summary>
        /// The dictionary i is an initializer, matching the one IObjectSource.ChooseCollection
        /// takes.
        /// </summary>
        Func<string, ObservableCollection<TResult>> ChooseCollection<TCollection, TResult>(Func<TType, ObservableCollection<TResult>> f, Dictionary<string, Object> i) where TCollection : ObservableCollection<TResult>;
        Func<string, TResult> ChooseSerializable<TResult>(Func<TType, TResult> f) where TResult : class;
        /// <summary>
        /// The extra Type is supplied alongside the selector, in the same way as in
        /// IObjectSource.ChooseSerializable.
        /// </summary>
        Func<string, TResult> ChooseSerializable<TResult>(Func<TType, TResult> f, Type type) where TResult : class;
        Func<string, TResult> ChooseSerializable<TResult>(Func<TType, TResult> f, Type type, Dictionary<string, Object> i) where TResult : class;
        Func<string, byte[]> Choose(Func<TType, byte[]> f);
        Func<string, HorizontalAlignment> Choose(Func<TType, HorizontalAlignment> f);
    }
}
