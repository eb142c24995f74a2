/*
 * Wraps an optional source object so that each property type can be given a value function. Each
 * Choose overload turns an accessor on the source into a Func<string, T> that reads the source
 * each time it is called, or yields a fixed default for that type when no source was given.
 * ScaleRange passes one of these to its property factory, so all of its constructors share one
 * setup path whether the start values come from fixed numbers or from another range. The source is
 * set once in the constructor and never replaced, so every function built by one chooser agrees on
 * whether defaults apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    public class DelegateValueChooser<TOther> : IValueChooser<TOther>
        where TOther : class
    {
        /// <summary>
        /// Null when the parameterless constructor is used; every Choose result tests this at call
        /// time to pick between the accessor and the type's default.
        /// </summary>
        private readonly TOther other;

        /// <summary>
        /// Constructs a new instance of Delegate Value Chooser.
        /// </summary>
        /// <param name="other">The other.</param>
        public DelegateValueChooser(TOther other)
        {
            // Only the reference is kept, so the accessors read whatever state the source has when
            // the returned function runs, not when Choose is called.
            this.other = other;
        }

        /// <summary>
        /// With no source object, every value takes its fixed default.
        /// </summary>
        public DelegateValueChooser() : this(null)
        {
        }

        #region IValueChooser<TOther> Members

        public Func<string, Pressure> Choose(Func<TOther, Pressure> f)
        {
            // The accessor runs lazily inside the returned function; with a source present and f
            // null, calling the function throws a NullReferenceException.
            return s => other == null ? null : f(other);
        }

        public Func<string, string> Choose(Func<TOther, string> f)
        {
            return s => other == null ? null : f(other);
        }

        public Func<string, ShortText> Choose(Func<TOther, ShortText> f)
        {
            return s => other == null ? null : f (other);
        }

        public Func<string, VerboseDescription> Choose(Func<TOther, VerboseDescription> f)
        {
            return s => other == null ? null : f (other);
        }

        public Func<string, Millisecond> Choose(Func<TOther, Millisecond> f)
        {
            return s => other == null ? null : f (other);
        }

        public Func<string, DateTime> Choose(Func<TOther, DateTime> f)
        {
            // DateTime is a value type, so the default is DateTime.MinValue instead of null.
            return s => other == null ? DateTime.MinValue : f(other);
        }

        public Func<string, Percent> Choose(Func<TOther, Percent> f)
        {
            // Numeric unit wrappers such as Percent, SignalToNoiseRatio, Decibel and Hertz default
            // to a fresh instance holding zero.
            return s => other == null ? new Percent(0) : f (other);
        }

        public Func<string, SignalToNoiseRatio> Choose(Func<TOther, SignalToNoiseRatio> f)
        {
            return s => other == null ? new SignalToNoiseRatio(0) : f (other);
        }

        public Func<string, Guid> Choose (Func<TOther, Guid> f)
        {
            return s => other == null ? Guid.Empty : f (other);
        }

        public Func<string, Point> Choose(Func<TOther, Point> f)
        {
            // A default Point is (0, 0).
            return s => other == null ? new Point() : f(other);
        }

        public Func<string, XyPair> Choose (Func<TOther, XyPair> f)
        {
            return s => other == null ? new XyPair () : f (other);
        }

        public Func<string, ScaleRange> Choose (Func<TOther, ScaleRange> f)
        {
            // With no source this builds a ScaleRange from its parameterless constructor, giving
            // Minimum 0 and Maximum 100. That constructor passes a non-null Initializer to its own
            // chooser, so this default does not recurse.
            return s => other == null ? new ScaleRange () : f (other);
        }

        public Func<string, System.Globalization.CultureInfo> Choose (Func<TOther, System.Globalization.CultureInfo> f)
        {
            // Defaults to the neutral English culture, created anew on each call of the returned
            // function.
            return s => other == null ? new System.Globalization.CultureInfo("en") : f (other);
        }

        public Func<string, TResult> Choose<TResult>(Func<TOther, TResult> f) where TResult : Enumeration<TResult>
        {
            // Yields default(TResult) for enumeration types when there is no source.
            return s => other == null ? default(TResult) : f(other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, double> Choose(Func<TOther, double> f)
        {
            // Plain numeric types default to zero; their nullable forms default to null.
            return s => other == null ? 0.0d : f(other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, double?> Choose(Func<TOther, double?> f)
        {
            return s => other == null ? null : f(other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, int> Choose(Func<TOther, int> f)
        {
            return s => other == null ? 0 : f(other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, int?> Choose(Func<TOther, int?> f)
        {
            return s => other == null ? null : f(other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, uint> Choose(Func<TOther, uint> f)
        {
            return s => other == null ? 0 : f(other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, decimal> Choose (Func<TOther, decimal> f)
        {
            return s => other == null ? decimal.Zero : f (other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, bool> Choose(Func<TOther, bool> f)
        {
            // Short-circuits, so f is not called and the result is false when there is no source.
            return s => other != null && f(other);
        }

        /// <summary>
        /// Chooses the specified f.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public Func<string, List<TResult>> Choose<TResult>(Func<TOther, IEnumerable<TResult>> f)
        {
            // Unlike the other overloads, this one never returns null; the sequence is copied into
            // a new list each time the function is called.
            return s =>
            {
                if (other == null)
                {
                    // No source gives an empty list, not null.
                    return new SequenceList<TResult>();
                }

                IEnumerable<TResult> result = f(other);
                // A null sequence from the accessor also gives an empty list; otherwise the items
                // are copied in enumeration order.
                return result == null ? new SequenceList<TResult>() : new SequenceList<TResult>(result);
            };
        }

        /// <summary>
        /// Chooses the specified func.
        /// </summary>
        /// <param name="func">The func.</param>
        /// <returns></returns>
        public Func<string, Decibel> Choose(Func<TOther, Decibel> func)
        {
            return s => other == null ? new Decibel(0.0d) : func(other);
        }

        public Func<string, Hertz> Choose(Func<TOther, Hertz> func)
        {
            return s => other == null ? new Hertz(0.0d) : func(other);
        }

        public Func<string, ObservableCollection<TResult>> ChooseCollection<TCollection, TResult> (Func<TOther, ObservableCollection<TResult>> func)
            where TCollection : ObservableCollection<TResult>
        {
            // Collections default to null, not to an empty collection.
            return s => other == null ? null : func (other);
        }

        public Func<string, ObservableCollection<TResult>> ChooseCollection<TCollection, TResult>(Func<TOther, ObservableCollection<TResult>> func, Dictionary<string, object> mappings)
            where TCollection : ObservableCollection<TResult>
        {
            return s => other == null ? null : func(other);
        }


        public Func<string, TResult> ChooseSerializable<TResult>(Func<TOther, TResult> func)
            where TResult : class
        {
            // Reference results default to null.
            return s => other == null ? default(TResult) : func(other);
        }

        public Func<string, TResult> ChooseSerializable<TResult>(Func<TOther, TResult> func, Type type)
            where TResult : class
        {
            return s => other == null ? default(TResult) : func(other);
        }

        public Func<string, TResult> ChooseSerializable<TResult>(Func<TOther, TResult> func, Type type, Dictionary<string, object> mappings)
            where TResult : class
        {
            return s => other == null ? default(TResult) : func(other);
        }

        public Func<string, byte[]> Choose(Func<TOther, byte[]> func)
        {
            return s => other == null ? null : func(other);
        }

        public Func<string, HorizontalAlignment> Choose (Func<TOther, HorizontalAlignment> func)
        {
            // The alignment default is Center, not the enum's zero value.
            return s => other == null ? HorizontalAlignment.Center : func (other);
        }

        public Func<string, IntegerValue> Choose (Func<TOther, IntegerValue> func)
        {
            // Defaults to an IntegerValue holding zero.
            return s => other == null ? new IntegerValue (0) : func (other);
        }

        #endregion
    }

}
