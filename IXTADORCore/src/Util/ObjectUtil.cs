using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Util
{
    public static class ObjectUtil
    {
        /// <summary>
        /// Reads a value from an object that may be null; a null object gives the default.
        /// </summary>
        public static TValue GetValue<TObject, TValue>(this TObject instance, Func<TObject, TValue> getter, TValue defaultValue = default(TValue))
        {
            return Equals(instance, null) ? defaultValue : getter(instance);
        }

        /// <summary>
        /// Combines the hash codes of the given values, null counting as zero, in order.
        /// </summary>
        public static int CalculateHashCode(params object[] values)
        {
            unchecked
            {
                var hash = 17;
                foreach (var value in values ?? new object[0])
                {
                    hash = hash * 31 + (value?.GetHashCode() ?? 0);
                }
                return hash;
            }
        }

        public static bool EqualsOneOf<TValue>(this TValue value, params TValue[] values)
        {
            return values != null && values.Any(v => Equals(value, v));
        }

        /// <summary>
        /// A new list holding the same items, so that a changed copy is a new value for a property.
        /// </summary>
        public static List<TValue> Clone<TValue>(IEnumerable<TValue> values)
        {
            return values == null ? null : new List<TValue>(values);
        }

        public static string ToString(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The value stored under the given moniker, or null when none is.
        /// </summary>
        public static TValue Convert<TValue>(IEnumerable<TValue> values, string moniker) where TValue : class, IMoniker
        {
            return values.FirstOrDefault(value => value.Moniker == moniker);
        }
    }
}
