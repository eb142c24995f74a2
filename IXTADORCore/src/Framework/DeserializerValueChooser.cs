/*
 * Turns each property read into a deferred lookup: every Choose, ChooseCollection and
 * ChooseSerializable overload returns a function that takes a property name, maps it through the
 * new-to-old name dictionary with FindName, and reads a value of the matching type from the
 * IObjectSource given at construction. The selector argument of each overload is never invoked;
 * its return type only picks the overload, and with it the out-parameter form of the object source
 * that gets called. Nothing is read until the returned function runs. ChooseAll skips name
 * mapping, and OnCompletion is an empty virtual hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    public class DeserializerValueChooser<TOther> : IValueChooser<TOther>
    {
        public DeserializerValueChooser(IObjectSource objectSource)
        {
            this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
            // With an empty map FindName returns every name unchanged, so properties are read
            // under exactly the names callers ask for.
            newNameToOldNameDictionary = new Dictionary<string, string>();
        }

        public DeserializerValueChooser(IObjectSource objectSource, IDictionary<string, string> newNameToOldNameDictionary)
        {
            this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
            // A null map becomes an empty one, and a non-null map is copied into a new Dictionary,
            // so later changes to the caller's dictionary do not change how names are translated.
            this.newNameToOldNameDictionary = newNameToOldNameDictionary == null ? new Dictionary<string, string>() : new Dictionary<string, string>(newNameToOldNameDictionary);
        }

        /// <summary>
        /// The result is whatever objectSource.Choose leaves in its out parameter; any return value
        /// of that call is ignored, so this method raises nothing of its own when a property is
        /// absent. The compile-time type of toReturn selects the object source overload, which is
        /// why each value type needs its own method here.
        /// </summary>
        public virtual Func<string, ShortText> Choose(Func<TOther, ShortText> f1)
        { return name => { objectSource.Choose(FindName(name), out ShortText toReturn); return toReturn; }; }

        public Func<string, VerboseDescription> Choose(Func<TOther, VerboseDescription> f1)
        { return name => { objectSource.Choose(FindName(name), out VerboseDescription toReturn); return toReturn; }; }

        public virtual Func<string, string> Choose(Func<TOther, string> f1)
        { return name => { objectSource.Choose(FindName(name), out string toReturn); return toReturn; }; }

        public virtual Func<string, DateTime> Choose(Func<TOther, DateTime> f1)
        { return name => { objectSource.Choose(FindName(name), out DateTime toReturn); return toReturn; }; }

        public Func<string, Guid> Choose(Func<TOther, Guid> f)
        { return name => { objectSource.Choose(FindName(name), out Guid toReturn); return toReturn; }; }

        public Func<string, Point> Choose(Func<TOther, Point> f)
        { return name => { objectSource.Choose(FindName(name), out Point toReturn); return toReturn; }; }

        public Func<string, ScaleRange> Choose(Func<TOther, ScaleRange> f)
        { return name => { objectSource.Choose(FindName(name), out ScaleRange toReturn); return toReturn; }; }

        public Func<string, Domain.Model.XyPair> Choose(Func<TOther, Domain.Model.XyPair> f)
        { return name => { objectSource.Choose(FindName(name), out Domain.Model.XyPair toReturn); return toReturn; }; }

        public Func<string, CultureInfo> Choose(Func<TOther, CultureInfo> f)
        { return name => { objectSource.Choose(FindName(name), out CultureInfo toReturn); return toReturn; }; }

        /// <summary>
        /// The constraint admits only types derived from Enumeration of themselves; reading them is
        /// left to the object source's generic Choose.
        /// </summary>
        public Func<string, TResult> Choose<TResult>(Func<TOther, TResult> f) where TResult : Enumeration<TResult>
        { return name => { objectSource.Choose(FindName(name), out TResult toReturn); return toReturn; }; }

        public Func<string, double> Choose(Func<TOther, double> f)
        { return name => { objectSource.Choose(FindName(name), out double toReturn); return toReturn; }; }

        public Func<string, int> Choose(Func<TOther, int> f)
        { return name => { objectSource.Choose(FindName(name), out int toReturn); return toReturn; }; }

        public Func<string, bool> Choose(Func<TOther, bool> f)
        { return name => { objectSource.Choose(FindName(name), out bool toReturn); return toReturn; }; }

        public Func<string, double?> Choose(Func<TOther, double?> f)
        { return name => { objectSource.Choose(FindName(name), out double? toReturn); return toReturn; }; }

        public Func<string, int?> Choose(Func<TOther, int?> f)
        { return name => { objectSource.Choose(FindName(name), out int? toReturn); return toReturn; }; }

        public Func<string, uint> Choose(Func<TOther, uint> f)
        { return name => { objectSource.Choose(FindName(name), out uint toReturn); return toReturn; }; }

        public Func<string, decimal> Choose(Func<TOther, decimal> f)
        { return name => { objectSource.Choose(FindName(name), out decimal toReturn); return toReturn; }; }

        /// <summary>
        /// The selector returns an IEnumerable, but the produced function hands back the List that
        /// the object source fills.
        /// </summary>
        public virtual Func<string, List<TResult>> Choose<TResult>(Func<TOther, IEnumerable<TResult>> f)
        { return name => { objectSource.Choose(FindName(name), out List<TResult> toReturn); return toReturn; }; }

        /// <summary>
        /// Unlike the Choose overloads, the names reach the object source untranslated, and the
        /// read happens at once instead of through a returned function.
        /// </summary>
        public List<TResult> ChooseAll<TResult>(IEnumerable<string> names)
        {
            objectSource.Choose(names, out List<TResult> toReturn);
            return toReturn;
        }

        /// <summary>
        /// No names are given, so the object source's name-free overload decides which values of
        /// TResult come back; no mapping is involved.
        /// </summary>
        public List<TResult> ChooseAll<TResult>()
        {
            objectSource.Choose(out List<TResult> toReturn);
            return toReturn;
        }

        public Func<string, Percent> Choose(Func<TOther, Percent> f)
        { return name => { objectSource.Choose(FindName(name), out Percent toReturn); return toReturn; }; }

        public Func<string, SignalToNoiseRatio> Choose(Func<TOther, SignalToNoiseRatio> f)
        { return name => { objectSource.Choose(FindName(name), out SignalToNoiseRatio toReturn); return toReturn; }; }

        public Func<string, Domain.Model.Decibel> Choose(Func<TOther, Domain.Model.Decibel> f)
        { return name => { objectSource.Choose(FindName(name), out Domain.Model.Decibel toReturn); return toReturn; }; }

        public Func<string, Domain.Model.Hertz> Choose(Func<TOther, Domain.Model.Hertz> f)
        { return name => { objectSource.Choose(FindName(name), out Domain.Model.Hertz toReturn); return toReturn; }; }

        public Func<string, Millisecond> Choose(Func<TOther, Millisecond> f)
        { return name => { objectSource.Choose(FindName(name), out Millisecond toReturn); return toReturn; }; }

        public Func<string, Pressure> Choose(Func<TOther, Pressure> f)
        { return name => { objectSource.Choose(FindName(name), out Pressure toReturn); return toReturn; }; }

        /// <summary>
        /// TCollection appears only in the constraint and is not used in the body; the value is
        /// read and typed as ObservableCollection&lt;TResult&gt;.
        /// </summary>
        public Func<string, ObservableCollection<TResult>> ChooseCollection<TCollection, TResult>(Func<TOther, ObservableCollection<TResult>> f) where TCollection : ObservableCollection<TResult>
        { return name => { objectSource.ChooseCollection(FindName(name), out ObservableCollection<TResult> toReturn); return toReturn; }; }

        /// <summary>
        /// The initializer dictionary i is captured by reference in the returned function and
        /// passed on at each call, so entries added to it before the function runs are seen.
        /// </summary>
        public Func<string, ObservableCollection<TResult>> ChooseCollection<TCollection, TResult>(Func<TOther, ObservableCollection<TResult>> f, Dictionary<string, object> i) where TCollection : ObservableCollection<TResult>
        { return name => { objectSource.ChooseCollection(FindName(name), i, out ObservableCollection<TResult> toReturn); return toReturn; }; }

        public Func<string, List<TResult>> ChooseCollection<TCollection, TResult>(Func<TOther, List<TResult>> f) where TCollection : List<TResult>
        { return name => { objectSource.ChooseCollection(FindName(name), out List<TResult> toReturn); return toReturn; }; }

        public Func<string, TResult> ChooseSerializable<TResult>(Func<TOther, TResult> f) where TResult : class
        { return name => { objectSource.ChooseSerializable(FindName(name), out TResult toReturn); return toReturn; }; }

        public virtual Func<string, TResult> ChooseSerializable<TResult>(Func<TOther, TResult> f, Type t) where TResult : class
        { return name => { objectSource.ChooseSerializable(FindName(name), t, out TResult toReturn); return toReturn; }; }

        public Func<string, TResult> ChooseSerializable<TResult>(Func<TOther, TResult> f, Type t, Dictionary<string, object> i) where TResult : class
        { return name => { objectSource.ChooseSerializable(FindName(name), t, i, out TResult toReturn); return toReturn; }; }

        public Func<string, byte[]> Choose(Func<TOther, byte[]> f)
        { return name => { objectSource.Choose(FindName(name), out byte[] toReturn); return toReturn; }; }

        public Func<string, HorizontalAlignment> Choose(Func<TOther, HorizontalAlignment> f)
        { return name => { objectSource.Choose(FindName(name), out HorizontalAlignment toReturn); return toReturn; }; }

        public Func<string, IntegerValue> Choose(Func<TOther, IntegerValue> f)
        { return name => { objectSource.Choose(FindName(name), out IntegerValue toReturn); return toReturn; }; }

        /// <summary>
        /// Example: if the map holds Title to Caption, FindName("Title") returns "Caption" and
        /// FindName("Size") returns "Size"; the map needs entries only for renamed properties.
        /// </summary>
        protected string FindName(string newName)
        {
            return newNameToOldNameDictionary.ContainsKey(newName) ? newNameToOldNameDictionary[newName] : newName;
        }

        /// <summary>
        /// The returned functions read this field and the map when they run, not when they were
        /// created, so a subclass that replaces either changes functions already handed out.
        /// </summary>
        protected IObjectSource objectSource;
        protected IDictionary<string, string> newNameToOldNameDictionary;

        /// <summary>
        /// Empty virtual hook taking the TOther instance; subclasses override it to act on that
        /// object.
        /// </summary>
        public virtual void OnCompletion(TOther session) { /* Implement if needed by object. */ }
    }
}
