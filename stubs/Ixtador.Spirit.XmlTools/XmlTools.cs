// Stand-in for Ixtador.Spirit.XmlTools.dll (not served): the XML helper that the project's code uses.
// It does its real work.
using System;
using System.Globalization;
using System.Xml;

namespace ZALNERO.Common.XmlTools
{
    public static class XmlElementExtensions
    {
        /// <summary>
        /// The attribute's value as T (an enum by name or number, else any convertible type, read
        /// with the invariant culture); defaultValue when the element has no such attribute.
        /// </summary>
        public static T GetAttribute<T>(this XmlElement element, string name, T defaultValue)
        {
            if (!element.HasAttribute(name))
            {
                return defaultValue;
            }

            var value = element.GetAttribute(name);
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), value, true);
            }

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
