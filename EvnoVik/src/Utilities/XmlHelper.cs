using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace EvnoVik.Utilities
{
    public static class XmlHelper
    {
        /// <summary>
        /// If this is used as the namespace of the root element in your schema, it
        /// means that the schema doesn't explicitly use a namespace for its elements.
        /// </summary>
        public const string XmlNamespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";

        /// <summary>
        /// A global namespace manager, as used by a private helper function that finds names, 
        /// using the predefined namespace prefix "ns" to refer to the XmlNamespace.
        /// </summary>
        public static readonly XmlNamespaceManager NsManager;

        private static readonly char[] HexToChar = new[]
                                                       {
                                                           '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C',
                                                           'D', 'E', 'F'
                                                       };

        // Raw lookup table, indexed by (char - '0').
        // ASCII: 0x30..0x39, 0x41..0x46
        private static readonly byte[] CharToHex = new byte[]
                                                       {
                                                           0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 0, 0, 0, 0, 0, 0, 10, 11, 12,
                                                           13, 14, 15
                                                       };

        public static readonly object LoadLock = new object();
        private static readonly bool isWindowsCe = Environment.OSVersion.Platform == PlatformID.WinCE;

        /// <summary>
        /// Chars used to determine if a path is a path, as opposed to an element name,
        /// when on WindowsCE
        /// </summary>
        private static readonly char[] PathChars = new[] {'[', '/'};

        /// <summary>
        /// Number of time to retry reading a file if there is an access exception
        /// </summary>
        private const int MaxRetries = 5;

        private static readonly XmlReaderSettings XmlSettings = new XmlReaderSettings
                                                                    {
                                                                        ConformanceLevel = ConformanceLevel.Fragment,
                                                                        IgnoreWhitespace = true,
                                                                        IgnoreComments = true,
                                                                        ValidationType = ValidationType.None
                                                                    };


        static XmlHelper()
        {
            // The namespace manager needs a name table to resolve the "ns" prefix that
            // ConvertXPath inserts into every path.
            NsManager = new XmlNamespaceManager(new NameTable()); // must use a name table
            NsManager.AddNamespace("ns", XmlNamespace);
        }

        public static XmlDocument CreateDocument(string rootName)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("", rootName, XmlNamespace);
            doc.AppendChild(root);

            return doc;
        }

        /// <summary>
        /// Create a document with a full header telling the root element it's schema location,
        /// the XmlNamespace and a version number
        /// </summary>
        /// <remarks>
        /// The XPath utilities don't work on a document with a default namespace defined.
        /// Any document created using this function needs to have its namespaces converted
        /// to the ns: format for those utilities to work.
        /// 
        /// The end schema is required to import the generic_types schema of the same version.
        /// </remarks>
        /// <param name="rootName"></param>
        /// <param name="schemaLocation"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static XmlDocument CreateDocument(string rootName, string schemaLocation, string version)
        {
            var doc = new XmlDocument();
            doc.LoadXml(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<" + rootName +
                " Version=\"" + version + "\"" +
                " xsi:schemaLocation=\"" + XmlNamespace + " " + schemaLocation + "\"" +
                " xmlns=\"" + XmlNamespace + "\"" +
                " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"></" + rootName + ">");
            return doc;
        }


        public static void Save(XmlDocument document, Stream stream)
        {
            // The UTF-8 encoding is built without a byte order mark. The writer is not disposed,
            // so the caller's stream stays open.
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            document.Save(writer);
        }

        public static Byte[] Save(XmlDocument document)
        {
            using (var ms = new MemoryStream())
            {
                Save(document, ms);
                // ToArray returns only the bytes written, unlike GetBuffer.
                return ms.ToArray();
            }
        }

        public static void Save(XmlDocument document, string fileName)
        {
            using (var ms = new MemoryStream())
            {
                Save(document, ms);

                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    // GetBuffer can be longer than the data written, so only Length bytes are
                    // copied. The document is serialised in full before the file is opened, so a
                    // save failure leaves any existing file untouched.
                    fs.Write(ms.GetBuffer(), 0, (int) ms.Length);
                }
            }
        }

        /// <summary>
        /// Add an element, using the default namespace and root namespace of the parent.
        /// The new element will be the first node
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static XmlElement AddElementFirst(XmlElement parent, string name)
        {
            // Elements are created in XmlNamespace with no prefix so that the "ns:" paths built by
            // ConvertXPath can find them again.
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            parent.PrependChild(element);
            return element;
        }

        public static XmlElement AddElement(this XmlElement parent, string name)
        {
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            parent.AppendChild(element);
            return element;
        }

        public static XmlElement AddElement(this XmlElement parent, string name, string value)
        {
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            element.InnerText = value;
            parent.AppendChild(element);
            return element;
        }

        public static XmlElement AddElementAfter(XmlElement parent, string name, XmlElement insertAfter)
        {
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            parent.InsertAfter(element, insertAfter);
            return element;
        }

        public static XmlAttribute AddAttribute(XmlElement element, string name, string value)
        {
            // The attribute is created with no namespace. Appending one whose name is already
            // present replaces the existing attribute.
            var att = element.OwnerDocument.CreateAttribute(name);
            att.Value = value;
            element.Attributes.Append(att);
            return att;
        }

        public static XmlElement AutoGetElement(XmlElement parent, string xpath)
        {
            if (string.IsNullOrEmpty(xpath))
                return parent;

            // Predicates are rejected because the path is split on "/" and each part is created as
            // a literal element name when it is missing.
            if (xpath.IndexOf("[", StringComparison.Ordinal) != -1)
                throw new NotSupportedException("'[]' searches are not supported");

            var names = xpath.Split('/');

            // A leading "/" leaves an empty first entry after the split, and the second entry names
            // the root itself, so the walk starts at index 2 from the document root.
            if (!xpath.StartsWith("/"))
                return AutoGetElementHelper(parent, names, 0);
            else
                return AutoGetElementHelper(parent.OwnerDocument.DocumentElement, names, Math.Min(2, names.Length));
        }

        public static XmlElement SelectSingleNode(XmlElement element, string xpath)
        {
            if (element == null)
                return null;

            if (string.IsNullOrEmpty(xpath))
                return element;

            if (!isWindowsCe)
                return (XmlElement) element.SelectSingleNode(ConvertXPath(xpath), NsManager);

            // Full paths still go through XPath on WindowsCE. Only a bare element name uses the
            // child scan below.
            if (xpath.IndexOfAny(PathChars) != -1)
                return (XmlElement) element.SelectSingleNode(ConvertXPath(xpath), NsManager);

            // xpath is a simple element name.

            // On WindowsCe, XmlNode.SelectSingleNode fails on signed documents,
            // or ones with signed ancestors.

            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element &&
                    node.Name == xpath)
                    return (XmlElement) node;
            }
            // If no direct child matched by name, the query falls back to the namespace-qualified
            // XPath.
            return (XmlElement) element.SelectSingleNode(ConvertXPath(xpath), NsManager);
        }

        public static XmlNode SelectSingleNodeAsNode(XmlElement element, string xpath)
        {
            if (element == null)
                return null;

            // An "@name" path is read straight from the element's attributes, with no XPath.
            // Unlike SelectSingleNode, an empty path is not handled here.
            if (xpath.StartsWith("@"))
                return element.GetAttributeNode(xpath.TrimStart('@'));

            if (!isWindowsCe)
                return element.SelectSingleNode(ConvertXPath(xpath), NsManager);

            if (xpath.IndexOfAny(PathChars) != -1)
                return element.SelectSingleNode(ConvertXPath(xpath), NsManager);

            // xpath is a simple element name.

            // On WindowsCe, XmlNode.SelectSingleNode fails on signed documents,
            // or ones with signed ancestors.

            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element &&
                    node.Name == xpath)
                    return node;
            }
            return element.SelectSingleNode(ConvertXPath(xpath), NsManager);
        }

        public static XmlNodeList SelectNodes(XmlElement element, string xpath)
        {
            return element.SelectNodes(ConvertXPath(xpath), NsManager);
        }

        /// <summary>
        /// Select a list of known types
        /// </summary>
        /// <param name="element"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static IEnumerable<XmlElement> SelectElements(XmlElement element, string xpath)
        {
            if (element == null)
                yield break;

            var nodes = element.SelectNodes(ConvertXPath(xpath), NsManager);
            foreach (var child in nodes)
            {
                yield return child as XmlElement;
            }
        }

        public static void Remove(XmlElement element)
        {
            if (element != null &&
                element.ParentNode != null)
                element.ParentNode.RemoveChild(element);
        }

        /// <summary>
        /// Convert an XPath string that doesn't qualify element names with namespace names,
        /// to one where the names are qualified.
        /// 
        /// Components of the xpathString are separated by "/" characters. If a component
        /// doesn't start with a letter, and doesn't already contain a qualifier (the text
        /// before the ":"), then the namespace manager will be used to qualify the element
        /// with the default namespace.
        /// </summary>
        /// <param name="strXPath"></param>
        /// <returns></returns>
        public static string ConvertXPath(string strXPath)
        {
            if (strXPath.Length == 0)
                return strXPath;

            // Only a path starting with a letter is prefixed. Paths starting with "/", "@" or "."
            // keep their first character as is.
            if (char.IsLetter(strXPath[0]))
                strXPath = "ns:" + strXPath;

            // Every "/" plus the word after it becomes "/ns:", so "a/b/c" turns into
            // "ns:a/ns:b/ns:c". The leading component is prefixed separately above, because it has
            // no slash before it.
            return Regex.Replace(strXPath, @"/\w*?\b", @"/ns:");
        }

        public static byte[] ToHexBinary(XmlElement element)
        {
            if (element != null)
                return ToHexBinary(element.InnerText);
            return new byte[] { };
        }

        public static byte[] ToHexBinary(string innerText)
        {
            var ach = innerText.ToCharArray();
            // An odd trailing character is ignored, since the length is halved with integer
            // division: "ABC" gives one byte. Empty text gives an empty array.
            var b = new byte[ach.Length/2];

            var idp = 0;
            for (var idx = 0; idx < b.Length; idx++)
            {
                // Each pair of hex digits makes one byte, high nibble first: "3F" gives 3*16 + 15
                // = 63. Only 0-9 and uppercase A-F index the table correctly; lowercase or other
                // characters fall outside it or map to 0.
                var n = (byte) (CharToHex[ach[idp++] - '0']*16);
                n += CharToHex[ach[idp++] - '0'];

                b[idx] = n;
            }

            return b;
        }

        public static string ToStringFromHexBinary(byte[] data)
        {
            var ach = new char[data.Length*2];

            var idx = 0;
            foreach (var b in data)
            {
                ach[idx++] = HexToChar[b >> 4];
                ach[idx++] = HexToChar[b & 0xf];
            }

            return new string(ach);
        }

        public static string ToStringFromHexBinary(byte[] data, int length)
        {
            var ach = new char[length*2];

            var idx = 0;
            for (var i = 0; i < length; i++)
            {
                var b = data[i];
                ach[idx++] = HexToChar[b >> 4];
                ach[idx++] = HexToChar[b & 0xf];
            }

            return new string(ach);
        }


        public static string base64Encode(string data)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
        }


        public static string Base64Decode(string data)
        {
            var utf83Decoder = new UTF8Encoding().GetDecoder();
            var todecode_byte = Convert.FromBase64String(data);
            var charCount = utf83Decoder.GetCharCount(todecode_byte, 0, todecode_byte.Length);
            var decoded_char = new char[charCount];
            utf83Decoder.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
            return new String(decoded_char);
        }

        #region Private Functions

        private static XmlElement AutoGetElementHelper(XmlElement currentElement, string[] names, int currentIndex)
        {
            // The recursion ends once every name has been consumed, and returns the deepest
            // element.
            if (currentIndex == names.Length)
                return currentElement;

            // Each path step reuses the first matching child or appends a new one, so writing the
            // same path twice updates a single element rather than adding a duplicate.
            return AutoGetElementHelper(SelectSingleNode(currentElement, names[currentIndex])
                                            ?? AddElement(currentElement, names[currentIndex]), names, ++currentIndex);
        }


        #endregion

        #region ReadValue Overloads

        public  static string ReadValue(XmlElement parent, string xpath, string defaultValue)
        {
            var node = string.IsNullOrEmpty(xpath)
                ? parent
                : SelectSingleNodeAsNode(parent, xpath);
            // An existing but empty node returns empty text, not the default.
            return node != null ? node.InnerText : defaultValue;
        }


        /// <summary>
        /// Read a simple value and convert it into the specified type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="xpath"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T ReadValue<T>(XmlElement parent, string xpath, T defaultValue)
        {
            var node = string.IsNullOrEmpty(xpath)
                ? parent
                : SelectSingleNodeAsNode(parent, xpath);

            if (node != null)
            {
                return ReadValue(node.InnerText, defaultValue);
            }
            return defaultValue;
        }


        public static T ReadAttribute<T>(XmlElement element, string name, T defaultValue)
        {
            // A missing attribute reads as empty text, which gives the default.
            if (element == null || string.IsNullOrEmpty(name))
                return defaultValue;

            return ReadValue(element.GetAttribute(name), defaultValue);
        }

        /// <summary>
        /// Converts a string to the actual type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="innerText"></param>
        /// <returns></returns>
        public static T ReadValue<T>(string innerText)
        {
            return ReadValue(innerText, default(T));
        }


        public static T ReadValue<T>(string innerText, T defaultValue)
        {
            return (T) ReadValue(typeof (T), innerText, defaultValue);
        }

        /// <summary>
        /// Generic readvalue for any supported most types
        /// </summary>
        /// <param name="type"></param>
        /// <param name="innerText"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private static object ReadValue(Type type, string innerText, object defaultValue)
        {
            // Enums are handled before the empty check, but ReadEnum also returns the default for
            // empty text.
            if (type.IsEnum)
                return ReadEnum(innerText, defaultValue, type);

            // Missing or empty text yields the caller's default instead of a parse error.
            // Non-empty text that is malformed still throws from XmlConvert.
            if (string.IsNullOrEmpty(innerText))
                return defaultValue;

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return XmlConvert.ToBoolean(innerText);
                case TypeCode.Byte:
                    return XmlConvert.ToByte(innerText);
                case TypeCode.Char:
                    return XmlConvert.ToChar(innerText);
                case TypeCode.DateTime:
                    // Dates are read back converted to local time. WriteValue stores them with
                    // Unspecified mode, so the written text is not changed to a zone.
                    return XmlConvert.ToDateTime(innerText, XmlDateTimeSerializationMode.Local);
                case TypeCode.Decimal:
                    return XmlConvert.ToDecimal(innerText);
                case TypeCode.Double:
                    return XmlConvert.ToDouble(innerText);
                case TypeCode.Int16:
                    return XmlConvert.ToInt16(innerText);
                case TypeCode.Int32:
                    return XmlConvert.ToInt32(innerText);
                case TypeCode.Int64:
                    return XmlConvert.ToInt64(innerText);
                case TypeCode.SByte:
                    return XmlConvert.ToSByte(innerText);
                case TypeCode.Single:
                    return XmlConvert.ToSingle(innerText);
                case TypeCode.String:
                    return innerText;
                case TypeCode.UInt16:
                    return XmlConvert.ToUInt16(innerText);
                case TypeCode.UInt32:
                    return XmlConvert.ToUInt32(innerText);
                case TypeCode.UInt64:
                    return XmlConvert.ToUInt64(innerText);
                default:
                    if (type == typeof (Guid))
                        return new Guid(innerText);
                    if (type == typeof (TimeSpan))
                        return XmlConvert.ToTimeSpan(innerText);
                    if (type == typeof (Byte[]))
                        return ToHexBinary(innerText);
                    break;
            }

            throw new NotSupportedException("ReadValue<T> error, type not supported: " + type.FullName);
        }

        /// <summary>
        /// helper function to Read Enum values
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <param name="defaultValue"></param>
        /// <param name="type"> </param>
        /// <returns></returns>
        public static T ReadEnum<T>(string text, T defaultValue, Type type)
        {
            if (string.IsNullOrEmpty(text))
                return defaultValue;

            try
            {
                // The name must match a declared enum name exactly, including case, before
                // parsing. Numeric text such as "2" therefore gives the default rather than the
                // value with that number.
                if (Enum.GetNames(type).Contains(text))
                    return (T) Enum.Parse(type, text, true);
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }
        #endregion


        public static T GetAttribute<T>(XmlElement parent, string name, T defaultValue)
        {
            return parent != null ? ReadValue(parent.GetAttribute(name), defaultValue) : defaultValue;
        }


        public static void WriteValue(XmlElement parent, string xpath, object value)
        {
            AutoGetElement(parent, xpath).InnerText = WriteValue(value);
        }

        public static void WriteValue(XmlElement parent, string xpath, double value, string format)
        {
            // Uses invariant culture so that a decimal separator written on any locale can be
            // parsed back by XmlConvert.
            AutoGetElement(parent, xpath).InnerText = value.ToString(format, NumberFormatInfo.InvariantInfo);
        }

        public static void WriteValueIfNotNull(XmlElement parent, string xpath, object value)
        {
            if (value == null)
                return;
            WriteValue(parent, xpath, value);
        }

        public static void WriteAttribute(XmlElement root, string attributeName, object value)
        {
            root.SetAttribute(attributeName, WriteValue(value));
        }

        private static string WriteValue(object value)
        {
            // A null value throws here, so callers with optional values should use
            // WriteValueIfNotNull.
            var type = value.GetType();
            if (type.IsEnum)
                return value.ToString();

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return XmlConvert.ToString((Boolean) value);
                case TypeCode.Byte:
                    return XmlConvert.ToString((Byte) value);
                case TypeCode.Char:
                    return XmlConvert.ToString((Char) value);
                case TypeCode.DateTime:
                    return XmlConvert.ToString((DateTime) value, XmlDateTimeSerializationMode.Unspecified);
                case TypeCode.Decimal:
                    return XmlConvert.ToString((Decimal) value);
                case TypeCode.Double:
                    return XmlConvert.ToString((Double) value);
                case TypeCode.Int16:
                    return XmlConvert.ToString((Int16) value);
                case TypeCode.Int32:
                    return XmlConvert.ToString((Int32) value);
                case TypeCode.Int64:
                    return XmlConvert.ToString((Int64) value);
                case TypeCode.SByte:
                    return XmlConvert.ToString((SByte) value);
                case TypeCode.Single:
                    return XmlConvert.ToString((Single) value);
                case TypeCode.String:
                    return (string) value;
                case TypeCode.UInt16:
                    return XmlConvert.ToString((UInt16) value);
                case TypeCode.UInt32:
                    return XmlConvert.ToString((UInt32) value);
                case TypeCode.UInt64:
                    return XmlConvert.ToString((UInt64) value);
                case TypeCode.Object:
                    if (type == typeof (Guid))
                        return ((Guid) value).ToString();
                    if (type == typeof (TimeSpan))
                        return XmlConvert.ToString((TimeSpan) value);
                    if (type == typeof (byte[]))
                        return ToStringFromHexBinary((byte[]) value);
                    break;
            }
            throw new NotSupportedException("WriteValue error, type not supported: " + type.FullName);
        }

        public static void AddComment(XmlElement root, string comment)
        {
            if (root.OwnerDocument != null)
                root.AppendChild(root.OwnerDocument.CreateComment(comment));
        }

        public static void Copy(XmlElement source, XmlElement destination)
        {
            destination.InnerXml = source.InnerXml;
            foreach (XmlAttribute att in source.Attributes)
            {
                // Attributes are copied onto the destination without removing its own. Same-named
                // attributes are overwritten.
                destination.SetAttribute(att.Name, att.Value);
            }

            // CE doesn't like the default namespace on copied elements

            StripDefaultNamespace(destination);
        }

        public static void StripDefaultNamespace(XmlElement element)
        {
            // Removal recurses through all descendant elements, not just the top one.
            element.RemoveAttribute("xmlns");
            foreach (var child in element.ChildNodes.OfType<XmlElement>())
            {
                StripDefaultNamespace(child);
            }
        }

        public static XmlDocument Load(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return Load(ms); 
            }
        }

        public static XmlDocument Load(Stream stream)
        {
            lock (LoadLock)
            {
                var doc = new XmlDocument();
                // A null resolver stops the document from fetching external DTDs or entities while
                // loading.
                doc.XmlResolver = null;
                doc.Load(stream);
                return doc;
            }
        }

        public static XmlDocument Load(string filename)
        {
            // A missing file gives null rather than an exception.
            if (!File.Exists(filename))
                return null;

            if (isWindowsCe)
            {
                var retries = 0;
                // At most MaxRetries attempts are made. Each failure clears the cache before the
                // next try, and the last failure is rethrown.
                while (retries < MaxRetries)
                {
                    try
                    {
                        // File access errors occur sometimes on WindowsCe,
                        // so try to get around with these retries.
                        using (var ms = new MemoryStream(StreamTools.ReadFile(filename)))
                        {
                            lock (LoadLock)
                            {
                                return Load(ms);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // clear the file cache
                        ClearFileCache();
                        retries++;
                        if (retries >= MaxRetries)
                            throw;
                    }
                }
                // Reached only if MaxRetries is zero or less.
                return null;
            }
            else
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.Load(filename);
                return doc;
            }
        }

        private static void ClearFileCache()
        {
            // WinCE can cache a file, so that although the XML file is changed on its
            // storage card, the handheld keeps the original file data and returns
            // incorrect results on later XML document loads.
            // Writing and reading a large stream of random data clears that cache.


            // first some minor delay to let it try to clean up
            Thread.Sleep(1000);

            try
            {
                var stormCardFolder = new DirectoryInfo(@"\Storage Card");
                if (!stormCardFolder.Exists)
                {
                    return;
                }
                var fileInfo = new FileInfo(@"\Storage Card\CahceClearer.bin");
                if (!fileInfo.Exists)
                {
                    // A 1 MB random file is created once and reused. Reading it through the cache
                    // pushes out stale data for other files.
                    var data = new byte[1024 * 1024];
                    new Random(Environment.TickCount).NextBytes(data);
                    StreamTools.WriteFile(fileInfo.FullName, data);
                }

                StreamTools.ReadFile(fileInfo.FullName);
            }
            catch
            {
                // nothing
            }
        }

        public static XmlDocument LoadXml(string xml)
        {
            return Load(Encoding.UTF8.GetBytes(xml));
        }

        /// <summary>
        /// Read an object from a string containing XML data and return is as the specified type 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectData"></param>
        /// <returns></returns>
        public static T XmlDeserializeFromString<T>(this string objectData)
        {
            return (T)XmlDeserializeFromString(objectData, typeof(T));
        }

        /// <summary>
        /// Read an object from a string containing XML data
        /// </summary>
        /// <param name="objectData"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object XmlDeserializeFromString(this string objectData, Type type)
        {
            var serializer = new XmlSerializer(type);
            object result;

            using (TextReader reader = new StringReader(objectData))
            {
                result = serializer.Deserialize(reader);
            }
            return result;
        }

        /// <summary>
        /// Automatically read all properties from the specified element using reflection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="obj"></param>
        public static void AutoReadProperties<T>(XmlElement parent, T obj)
        {
            foreach (var element in parent.ChildNodes.OfType<XmlElement>())
            {
                var name = element.Name;
                // Every child element name must match a public property of T. An unknown name
                // gives a null property and throws.
                var propInfo = typeof (T).GetProperty(name);
                var currentValue = propInfo.GetValue(obj, new object[0]);
                // Empty element text keeps the property's current value.
                var value = ReadValue(propInfo.PropertyType, element.InnerText, currentValue);
                propInfo.SetValue(obj, value, new object[0]);
            }
        }

        /// <summary>
        /// Automatically write all properties in the specified object to the supplied element using reflection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="obj"></param>
        public static void AutoWriteProperties<T>(XmlElement parent, T obj)
        {
            // Only properties that are both readable and writable are saved, so a round trip
            // through AutoReadProperties can restore each one.
            var properties = from propertyInfo in typeof (T).GetProperties()
                             where propertyInfo.CanRead && propertyInfo.CanWrite
                             select propertyInfo;


            foreach (var propInfo in properties)
            {
                var value = propInfo.GetValue(obj, new object[0]);
                // A null property value throws inside WriteValue.
                WriteValue(parent, propInfo.Name, value);
            }
        }
    }
}
