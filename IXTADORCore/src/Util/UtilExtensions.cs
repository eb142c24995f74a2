using System;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// The extension forms in which callers use the ObjectUtil helpers,
    /// e.g. <c>list.Clone()</c> and <c>values.CalculateHashCode()</c>.
    /// </summary>
    public static class UtilExtensions
    {
        public static List<TValue> Clone<TValue>(this IEnumerable<TValue> values)
        {
            return ObjectUtil.Clone(values);
        }

        public static int CalculateHashCode(this object[] values)
        {
            return ObjectUtil.CalculateHashCode(values);
        }
    }
}
