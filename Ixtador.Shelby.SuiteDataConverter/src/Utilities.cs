using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SuiteDataConverter
{
    /// <summary>
    /// All Utility accessory methods are place here
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// This method returns pretty printed xml string from a XElement object
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetXmlString(XElement element)
        {
            // Tabs in element text or attribute values also become single spaces at the return,
            // since indentation here is already four spaces.
            var sb = new System.Text.StringBuilder();
            var settings = new XmlWriterSettings {Indent = true, OmitXmlDeclaration = true, IndentChars = "    "};
            using (var xw = XmlWriter.Create(sb, settings))
            {
                element.Save(xw);
                if (sb.Length == 0)
                {
                    xw.Flush();
                }
            }

            // This replaces every tab in the output, including tabs inside values, with one space.
            return sb.ToString().Replace("\t", " ");
        }
        /// <summary>
        /// This method returns a Pretty printed xml string
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public static string GetPrettyXml(string xmlString)
        {
            string prettyXml = string.Empty;

            // create the default message if the input vairable is null or empty
            if (string.IsNullOrEmpty(xmlString))
                return prettyXml;
            try
            {
                // XDocument.ToString omits any XML declaration and indents with two spaces; tabs
                // in content become spaces as well.
                prettyXml = System.Xml.Linq.XDocument.Parse(xmlString).ToString().Replace("\t", " ");
                return prettyXml;
            }
            catch (Exception)
            {
                // Input that is not well-formed XML comes back unchanged, so callers cannot tell a
                // failed parse from a successful one.
                return xmlString;
            }
        }


        public static void VerifyXElement(XElement elm, string name)
        {
        }

        /// <summary>
        /// Returns negative, zero or positive; ignores case using invariant culture rules.
        /// </summary>
        public static int DoStringCompare(string str1, string str2)
        {
            return string.Compare(str1, str2, true, CultureInfo.InvariantCulture);
        }

        public static DateTime DoParseDateTime(string strDt)
        {
            DateTime dt;
            // This uses the current culture; on failure it yields DateTime.MinValue.
            DateTime.TryParse(strDt, out dt);
            return dt;
        }

        public static double DoParseToDouble(string strInput)
        {
            double dblRes;
            // Null or unparsable input yields 0, which looks the same as a real zero.
            double.TryParse(strInput, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out dblRes);
            return dblRes;
        }
        public static T ToEnum<T>(this string enumString)
        {
            try
            {
                // Matching is case-insensitive; numeric strings parse too, and null or unknown
                // names throw after logging.
                return (T) Enum.Parse(typeof (T), enumString, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
