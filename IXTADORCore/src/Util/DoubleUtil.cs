/*
 * Formatting and null-safe access helpers for doubles; NaN formats as empty, and a null source
 * yields the given default.
 */
using System;

namespace ValbeLia.IxtadorCore.Util;

public static class DoubleUtil
{
    public static string Format(this double d, string format)
    {
        return !double.IsNaN(d)
            ? d.ToString(format, null)
            : string.Empty;
    }

    public static double GetValue<T>(this T t, Func<T, double> f, double defaultValue) where T : class
    {
        // ReSharper disable CompareNonConstrainedGenericWithNull
        return t != null
            ? f(t)
            : defaultValue;
        // ReSharper restore CompareNonConstrainedGenericWithNull
    }

    /// <summary>
    /// Adds half the span to min. Example: Mid(2, 10) gives 4 + 2 = 6.
    /// </summary>
    public static double Mid(double min, double max)
    {
        return (max - min) / 2 + min;
    }
}
