using System;

namespace EvnoVik.Helper
{
    public class StringValueAttribute : System.Attribute
    {
        public string StringValue { get; protected set; }
        public StringValueAttribute(string value)
        {
            StringValue = value;
        }
    }

    public static class QueryOptionExtensions
    {
        /// <summary>
        /// Returns null when the enum member has no StringValueAttribute. If the value is not a
        /// defined member, or is a combination of flags, GetField returns null and the next call
        /// throws.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            // Get the type
            Type type = value.GetType();

            // Get fieldinfo for this type
            System.Reflection.FieldInfo fieldInfo = type.GetField(value.ToString());

            // Get the stringvalue attributes
            StringValueAttribute[] attribs = fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];

            // Return the first if there was a match.
            return attribs.Length > 0 ? attribs[0].StringValue : null;
        }
    }
}
