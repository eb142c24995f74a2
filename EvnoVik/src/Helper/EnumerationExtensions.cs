/*
 * Bitwise flag helpers for enums that treat the value as an int. If the enum's underlying type is
 * not int, the unboxing cast fails: Has and Is then return false, and Add and Remove throw an
 * ArgumentException.
 */
using System;

namespace EvnoVik.Helper
{
    public static class EnumerationExtensions
    {
        /// <summary>
        /// True only when every bit of value is also set in type. For example, type 6 (binary 110)
        /// and value 2 give 6 &amp; 2 = 2, which is true; a value of 0 always passes.
        /// </summary>
        public static bool Has<T>(this Enum type, T value)
        {
            try
            {
                return (((int)(object)type & (int)(object)value) == (int)(object)value);
            }
            catch
            {
                return false;
            }
        }

        public static bool Is<T>(this Enum type, T value)
        {
            try
            {
                return (int)(object)type == (int)(object)value;
            }
            catch
            {
                return false;
            }
        }

        public static T Add<T>(this Enum type, T value)
        {
            try
            {
                return (T)(object)((int)(object)type | (int)(object)value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    $"Could not append value from enumerated type '{typeof(T).Name}'.", ex);
            }
        }

        public static T Remove<T>(this Enum type, T value)
        {
            try
            {
                return (T)(object)((int)(object)type & ~(int)(object)value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    $"Could not remove value from enumerated type '{typeof(T).Name}'.", ex);
            }
        }
    }
}
