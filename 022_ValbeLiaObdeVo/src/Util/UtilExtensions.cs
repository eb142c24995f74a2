using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// The extension forms in which callers use the TypeUtil, StringUtil and ObjectUtil helpers,
    /// e.g. <c>expression.GetPropertyName()</c>, <c>snapshot.CommaSeparate(more)</c>,
    /// <c>list.Clone()</c> and <c>values.CalculateHashCode()</c>.
    /// </summary>
    public static class UtilExtensions
    {
        public static string GetPropertyName<T>(this Expression<Func<T, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public static string CommaSeparate(this string s0, string s1)
        {
            return StringUtil.CommaSeparate(s0, s1);
        }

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
