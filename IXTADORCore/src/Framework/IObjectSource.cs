/*
 * Retrieves typed values by name from a named source. Each Choose overload takes a name and
 * returns a bool alongside an out parameter, following the try-pattern shape, with one overload
 * per supported type. The types include domain measurement types, primitives and their nullable
 * forms, WPF types, lists, observable collections and serializable objects. The collection and
 * serializable variants can also take an extra Type and an initializer dictionary.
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
    public interface IObjectSource
    {
        /// <summary>
        /// Identifies the source itself, separate from the names of the values it holds.
        /// </summary>
        string Name { get; }

        bool Choose(string name, out DateTime value);
        bool Choose(string name, out Hertz value);
        bool Choose(string name, out Decibel value);
        bool Choose(string name, out Percent value);
        bool Choose(string name, out ShortText value);
        bool Choose(string name, out SignalToNoiseRatio value);
        bool Choose(string name, out VerboseDescription value);
        bool Choose(string name, out IntegerValue value);
        bool Choose(string name, out Pressure value);
        bool Choose(string name, out Millisecond value);
        bool Choose(string name, out string value);
        bool Choose(string name, out double value);
        bool Choose(string name, out double? value);
        bool Choose(string name, out int value);
        bool Choose(string name, out int? value);
        bool Choose(string name, out decimal value);
        bool Choose(string name, out uint value);
        bool Choose(string name, out bool value);
        bool Choose(string name, out Guid value);
        bool Choose(string name, out Point value);
        bool Choose(string name, out ScaleRange value);
        bool Choose(string name, out XyPair value);
        bool Choose(string name, out CultureInfo value);
        /// <summary>
        /// The self-referencing constraint admits only types that derive from Enumeration of
        /// themselves.
        /// </summary>
        bool Choose<TResult>(string name, out TResult value) where TResult : Framework.Enumeration<TResult>;
        /// <summary>
        /// Reads a list under a single name; the next two overloads read it from several names or
        /// without any name.
        /// </summary>
        bool Choose<TResult>(string name, out List<TResult> valueses);
        bool Choose<TResult>(IEnumerable<string> names, out List<TResult> values);
        bool Choose<TResult>(out List<TResult> values);
        bool ChooseCollection<TResult>(string name, out List<TResult> value);
        bool ChooseCollection<TResult>(string name, out ObservableCollection<TResult> value);
        /// <summary>
        /// The initializer dictionary is passed alongside the name and is keyed by string with
        /// arbitrary object values.
        /// </summary>
        bool ChooseCollection<TResult>(string name, Dictionary<string, Object> initializer, out ObservableCollection<TResult> value);
        bool ChooseSerializable<TResult>(string name, out TResult value) where TResult : class;
        /// <summary>
        /// Takes a Type separately from TResult, so the runtime type given can differ from the
        /// declared result type.
        /// </summary>
        bool ChooseSerializable<TResult>(string name, Type t, out TResult value) where TResult : class;
        bool ChooseSerializable<TResult>(string name, Type t, Dictionary<string, Object> initializer, out TResult value) where TResult : class;
        bool Choose(string name, out byte[] value);
        bool Choose(string name, out HorizontalAlignment value);
    }
}
