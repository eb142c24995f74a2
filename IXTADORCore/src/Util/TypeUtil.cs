/*
 * Reflection and expression-tree helpers that read member names and types from lambdas, for
 * example to build PropertyChangedEventArgs, plus a way to drop the version part from an
 * assembly-qualified name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace ValbeLia.IxtadorCore.Util
{
	/// <summary>
	/// Utility functions for .NET Types
	/// </summary>
	public static class TypeUtil
	{
		//------------------------------------------
		public static PropertyChangedEventArgs CreateArgs<T>(Expression<Func<T, object>> propertyExpression)
		{
			return new PropertyChangedEventArgs(GetPropertyName(propertyExpression));
		}

		//------------------------------------------
		public static string GetPropertyName<T>(this Expression<Func<T, object>> propertyExpression)
		{
			LambdaExpression lambda = propertyExpression;
			MemberExpression memberExpression;
			// A value-type property such as x => x.Count is boxed to object, so the body is a
			// Convert node wrapping the member access, and that node must be unwrapped.
			if (lambda.Body is UnaryExpression)
			{
				var unaryExpression = lambda.Body as UnaryExpression;
				memberExpression = unaryExpression.Operand as MemberExpression;
			}
			else
			{
				memberExpression = lambda.Body as MemberExpression;
			}

			// If the body is not a property access, memberExpression or propertyInfo is null, and
			// reading Name throws NullReferenceException.
			var propertyInfo = memberExpression.Member as PropertyInfo;

			return propertyInfo.Name;
		}

		//------------------------------------------
		public static string GetName<T>(Expression<Func<T>> e)
		{
			// Accepts a field or property access such as () => this.Title and returns its name.
			var member = e.Body as MemberExpression;

			if (member != null)
				return member.Member.Name;

			throw new ArgumentException("'" + e + "': is not a valid expression for this method");
		}

		//------------------------------------------
		public static Type GetType<T>(Expression<Func<T>> e)
		{
			var member = e.Body as MemberExpression;

			if (member != null)
				return member.Type;

			throw new ArgumentException("'" + e + "': is not a valid expression for this method");
		}

		//------------------------------------------
		public static string GetName<T>( T item )	where T : class
		{
			// Uses the static type T, not item's runtime type, and returns the first public
			// property in GetProperties order; a type with no public properties throws
			// IndexOutOfRangeException.
			return typeof(T).GetProperties()[0].Name;
		}

		/// <summary>
		/// use this to discard .NET assembly version differences when comparing information computed from
		/// a call to System.Type.AssemblyQualifiedName
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		//------------------------------------------
		public static string GetVersionIndependentType(Type type)
		{
			string assemblyQualifiedName = type.AssemblyQualifiedName;
			if (assemblyQualifiedName != null)
			{
				// i lands on the V of Version, and j counts through the next comma, so "T, A,
				// Version=V, Culture=C" becomes "T, A,  Culture=C", with two spaces.
				int i = assemblyQualifiedName.IndexOf(", Version=", StringComparison.Ordinal) + 2;
				int j = assemblyQualifiedName.IndexOf(',', i) - i + 1;
				return (assemblyQualifiedName.Remove(i, j));
			}
			return null;
		}
	}
}
