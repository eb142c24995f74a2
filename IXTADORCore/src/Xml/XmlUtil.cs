using System;
using System.Linq;

using System.Xml.Linq;

using NLog;

using System.IO;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Xml
{
    public static class XmlUtil
    {

        /// <summary>
        /// Convert an IMoniker interface to a Moniker string.
        /// Intended to be used when writing an IMoniker to XML (use the ToXName extension method for reading)
        /// </summary>
        /// <param name="moniker">an instance of a IMoniker object</param>
        /// <returns>the Moniker string of the given IMoniker object</returns>
        /// <remarks>invokes Moniker on the object (if not null) else null is returned</remarks>
        public static String Convert(this IMoniker moniker)
		{
			if (moniker == null)
			{
				return null;
			}

			return moniker.Moniker;
		}

		/// <summary>
		/// Convert a XML attribute to a Gender.
		/// Intended to be used when reading a string from XML (use the ToXAttribute extension method for writing)
		/// This implementation relies on the Value property of the attribute
		/// </summary>
		/// <param name="attribute">an XML attribute</param>
		/// <returns>the Gender enumerated value of the given attribute</returns>
		/// <remarks>null input returns null</remarks>
		public static Gender ToGender(this XAttribute attribute)
        {
	        // Returns null when the attribute is missing; otherwise the value is converted by name
	        // through Enumeration<Gender>.
	        return attribute == null 
                ? null : Enumeration<Gender>.Convert(attribute.Value);
		}

        public static string ToString(this XAttribute attribute)
        {
            return attribute?.Value;
        }

        public static DateTime ToDateTime(this XAttribute attribute)
        {
            // With no default given, a missing or unparseable attribute yields DateTime.MinValue.
            return ToDateTime(attribute, new DateTime());
        }

        public static DateTime ToDateTime(this XAttribute attribute, DateTime defaultValue)
        {
            if (attribute != null)
            {
                try
                {
                    // The explicit cast parses XML date-time format and throws FormatException on
                    // bad text. That exception is logged and the default is returned.
                    return (DateTime)attribute;
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex.ToString());
                }
            }

            return defaultValue;
        }

        public static FileInfo GetObjectXmlFile(this Type type, DirectoryInfo directory)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            // The path is joined with a backslash, so the result is a Windows path.
            return new FileInfo(directory.FullName + "\\" + type.Name + ".xml");
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
