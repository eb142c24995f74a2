/*
 * Small list helpers. One wraps a value in a new list, one adds an item and returns it typed as
 * itself, and the rest join a sequence into text. All ToDelimitedString overloads end in the
 * four-argument one. By default, null elements become empty strings and the current culture's list
 * separator is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValbeLia.IxtadorCore.Util
{
  public static class ListUtil
  { 
    public static List<TValue> CreateList<TValue>(TValue value)
    {
      return new List<TValue> {value};
    }

    /// <summary>
    /// Returns the value with its own derived type, so a subclass can be added to a base-type list
    /// and still used as the subclass in the same expression.
    /// </summary>
    public static TValue AddItem<TBase, TValue>(this List<TBase> list, TValue value) where TValue: TBase
    {
        list.Add(value);

        return value;
    }
    
    public static string ToDelimitedString<T>(this IEnumerable<T> enumerable)
    {
      return ToDelimitedString(enumerable, x => !Equals(null, x) ? x.ToString() : string.Empty, CultureInfo.CurrentCulture.TextInfo.ListSeparator);
    }

    public static string ToDelimitedString<T>(this IEnumerable<T> enumerable, Func<T, string> converter)
    {
      return ToDelimitedString(enumerable, converter, CultureInfo.CurrentCulture.TextInfo.ListSeparator);
    }

    public static string ToDelimitedString<T>(this IEnumerable<T> enumerable, string separator)
    {
      return ToDelimitedString(enumerable, x => Equals(null, x) ? string.Empty : x.ToString(), separator);
    }

    public static string ToDelimitedString<T>(this IEnumerable<T> enumerable, Func<T, string> converter, string separator)
    {
      // A null sequence gives an empty string. A converter passed by the caller receives null
      // elements as they are.
      if (enumerable == null)
      {
        return string.Empty;
      }

      var converted = enumerable.Select(converter).ToArray();

      // For example, new int?[] {1, null, 3} with ", " gives "1, , 3".
      return string.Join(separator, converted);
    }
  }
}
