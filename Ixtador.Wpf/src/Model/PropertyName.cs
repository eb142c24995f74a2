/*
 * Gets the property that a lambda selector such as x => x.IsSelected reads, as a PropertyInfo or
 * as its name. GetPropertyName calls GetProperty, which calls the extension overload with
 * default(T). That overload reads only the expression tree and never uses its self argument. A
 * null result means the selector's body was not a property access.
 */
namespace Ixtador.Wpf.Model
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;

    public static class PropertyName
    {
        /// <summary>
        /// Returns the Property Name using Expressions
        /// Example: PropertyName.GetPropertyName<Foo>(x => x.IsTest);
        /// </summary>
        /// <typeparam name="T">Type of the Object</typeparam>
        /// <param name="propertyExpression">The selector expression</param>
        /// <returns>Name of the property, If fails then returns null.</returns>
        public static string GetPropertyName<T>(Expression<Func<T, object>> propertyExpression)
        {
            var propInfo = GetProperty(propertyExpression);

            return propInfo != null ? propInfo.Name : null;
        }

        public static PropertyInfo GetProperty<T>(Expression<Func<T, object>> propertyExpression)
        {
            // default(T) only selects the extension overload, because self is never read there.
            return GetProperty<T>(default(T), propertyExpression);
        }

        public static PropertyInfo GetProperty<T>(this T self, Expression<Func<T, object>> propertyExpression)
        {
            var lambda = propertyExpression as LambdaExpression;
            MemberExpression memberExpression;
            // For a value-type property such as bool, the compiler wraps the access in a Convert
            // node to box it to object, so the member access sits in the operand. A reference-type
            // property gives the MemberExpression directly.
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = lambda.Body as UnaryExpression;
                memberExpression = unaryExpression.Operand as MemberExpression;
            }
            else
            {
                memberExpression = lambda.Body as MemberExpression;
            }

            // This is null for bodies that are not a member access, such as x => x.ToString().
            if (memberExpression == null)
            {
                return null;
            }

            // A field access is also a MemberExpression, but its Member is a FieldInfo, so the
            // as-cast yields null there too.
            return memberExpression.Member as PropertyInfo;
        }
    }
}
