using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Xml
{
    /// <summary>
    /// Reads the elements that <see cref="XmlSerializer"/> writes: values from attributes, objects
    /// and lists from child elements, byte arrays from base64 element text.
    /// </summary>
    public class XmlDeserializer : IDeserializer, IDisposable
    {
        private readonly XElement xElement;

        public XmlDeserializer(XElement xElement)
        {
            this.xElement = xElement ?? throw new ArgumentNullException(nameof(xElement));
        }

        public XElement XElement => xElement;

        public string Name => xElement.Name.LocalName;

        public IEnumerable<IDeserializer> Deserializers => xElement.Elements().Select(e => new XmlDeserializer(e)).ToList();

        public bool Read(out byte[] value)
        {
            value = string.IsNullOrEmpty(xElement.Value) ? null : Convert.FromBase64String(xElement.Value);
            return value != null;
        }

        /// <summary>
        /// Reads the named attribute. A missing attribute gives false and the default value; text
        /// that is no value of the type throws.
        /// </summary>
        public bool Read<TValue>(string name, out TValue value)
        {
            var raw = xElement.Attribute(name)?.Value;
            if (raw == null)
            {
                value = default(TValue);
                return false;
            }

            value = (TValue)Parse(raw, Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue));
            return true;
        }

        public IEnumerable<IDeserializer> FindDeserializers(string name)
        {
            return xElement.Elements(name).Select(e => new XmlDeserializer(e)).ToList();
        }

        /// <summary>
        /// The named child. When it only wraps an element that carries a type name (the form
        /// written for an ICustomSerializable), that inner element is the object and is returned.
        /// </summary>
        public IDeserializer FindDeserializer(string name)
        {
            var element = Child(name);
            if (element == null)
            {
                return null;
            }

            var typed = TypedChild(element);
            return new XmlDeserializer(typed != null && !element.HasAttributes && element.Elements().Count() == 1 ? typed : element);
        }

        /// <summary>
        /// The named child's object of the given type: the wrapped element whose type name is the
        /// type's, else the first wrapped element, else the child itself.
        /// </summary>
        public IDeserializer FindDeserializer(string name, Type type)
        {
            var element = Child(name);
            if (element == null)
            {
                return null;
            }

            var typeName = type == null ? null : TypeUtil.GetVersionIndependentType(type);
            var typed = element.Elements().FirstOrDefault(e => (string)e.Attribute(XmlSerializer.AssemblyQualifiedNameAttr) == typeName)
                        ?? TypedChild(element);
            return new XmlDeserializer(typed ?? element);
        }

        public static object ObjectFromFile(Type type, DirectoryInfo directory)
        {
            return ObjectFromFile(type, type.GetObjectXmlFile(directory));
        }

        /// <summary>
        /// Reads a file written by <see cref="XmlSerializer.ObjectToFile(object, FileInfo)"/>; null
        /// when the file does not exist.
        /// </summary>
        public static object ObjectFromFile(Type type, FileInfo file)
        {
            if (file == null || !file.Exists)
            {
                return null;
            }

            using (var stream = file.OpenRead())
            {
                return new System.Xml.Serialization.XmlSerializer(type).Deserialize(stream);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The child element of that name, else the child whose Name attribute it is: a set of
        /// options is written as the list of its options, each under its moniker and carrying its
        /// name, which is the name of the options' property that holds it.
        /// </summary>
        private XElement Child(string name)
        {
            return xElement.Element(name) ?? xElement.Elements().FirstOrDefault(e => (string)e.Attribute("Name") == name);
        }

        private static XElement TypedChild(XElement element)
        {
            return element.Elements().FirstOrDefault(e => e.Attribute(XmlSerializer.AssemblyQualifiedNameAttr) != null);
        }

        private static object Parse(string raw, Type type)
        {
            if (type == typeof(string)) return raw;
            if (type == typeof(DateTime)) return XmlConvert.ToDateTime(raw, XmlDateTimeSerializationMode.RoundtripKind);
            if (type == typeof(double)) return XmlConvert.ToDouble(raw);
            if (type == typeof(float)) return XmlConvert.ToSingle(raw);
            if (type == typeof(bool)) return XmlConvert.ToBoolean(raw.ToLowerInvariant());
            if (type.IsEnum) return Enum.Parse(type, raw, true);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(raw);
        }
    }
}
