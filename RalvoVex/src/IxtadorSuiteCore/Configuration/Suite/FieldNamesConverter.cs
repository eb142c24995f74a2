/*
 * Turns a stored key string into a FieldNames value by scanning FieldNames.Values for the first
 * entry whose Key matches exactly, falling back to a default when none does.
 */
using System.Linq;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    public static class FieldNamesConverter
    {
        #region Public Methods/Operators

        /// <summary>
        /// Exact, case-sensitive key match; an unknown or null key gives the enumeration's default
        /// value.
        /// </summary>
        public static FieldNames ConvertFieldNameKey(string fieldNameKey)
        {
            return FieldNames.Values.FirstOrDefault(fieldName => fieldName.Key.Equals(fieldNameKey)) ??
                   Enumeration<FieldNames>.DefaultValue;
        }

        /// <summary>
        /// Same lookup, but a miss returns the caller's fallback instead of the enumeration
        /// default, so passing null as the fallback makes an unknown key return null.
        /// </summary>
        public static FieldNames ConvertFieldNameKey(string fieldNameKey, FieldNames defaultFieldName)
        {
            return FieldNames.Values.FirstOrDefault(fieldName => fieldName.Key.Equals(fieldNameKey)) ??
                   defaultFieldName;

        }

        #endregion
    }
}
