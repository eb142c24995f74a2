/*
 * Forwards a property-selecting lambda expression to TypeUtil.GetPropertyName and returns the name
 * it yields.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GalvoTor
{
    public class PropertyUtil
    {
        public static string GetPropertyName<TType>(Expression<Func<TType, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
