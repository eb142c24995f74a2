/*
 * Builds an XML element tree for objects written through ISerializer, choosing the XML form from
 * the runtime type of each value. Custom-serializable values and collections become nested
 * elements, each filled by a fresh child serializer. Byte arrays become base64 child elements, and
 * monikers, points and other values become attributes. A separate static path writes whole objects
 * to files with the framework XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorCore.Xml
{
    public class XmlSerializer : ISerializer
    {
        public const string AssemblyQualifiedNameAttr = "AssemblyQualifiedName";

        private const string DefaultName = "Unknown";

        private readonly XElement xElement;

        public XmlSerializer() : this(DefaultName)
        {
        }

        public XmlSerializer(string name)
        {
			// A null or empty name falls back to "Unknown", because an XElement cannot have an
			// empty name.
			xElement = new XElement(string.IsNullOrEmpty(name) ? DefaultName : name);
        }

        public XElement XElement
        {
            get { return xElement; }
        }

        public string Name
        {
            set { xElement.Name = value; }
        }

		public void WriteValue<TValue>(string name, TValue value)
        {
            ArgumentUtil.VerifyMandatoryArgument(name, "name");

            // The checks run in this order, so a value that fits several categories takes the
            // first matching branch.
            if (value is ICustomSerializableEx)
            {
                var instance = value as ICustomSerializableEx;

                // The object initializer runs after the constructor, so the child element is
                // created as "Unknown" and then renamed to the field name before it is attached.
                var attributedXmlSerializer = new XmlSerializer {Name = name};
                xElement.Add(attributedXmlSerializer.xElement);

                var xmlSerializer = new XmlSerializer();
                instance.Serialize(xmlSerializer);

                // The inner serializer's attributes and nodes are moved onto the named element, so
                // no extra wrapper element is left between them.
                attributedXmlSerializer.XElement.ReplaceAttributes(xmlSerializer.XElement.Attributes());
                attributedXmlSerializer.XElement.ReplaceNodes(xmlSerializer.XElement.Nodes());

                return;
            }

            if (value is IEnumerable<ICustomSerializableEx>)
            {
                // Each item is serialized into its own child serializer, and that serializer's
                // element is added under one element named after the field.
                var newElement = new XElement(name);
                foreach (var element in (value as IEnumerable<ICustomSerializableEx>))
                {
                    var childXmlSerializer = new XmlSerializer();
                    element.Serialize(childXmlSerializer);
                    newElement.Add(childXmlSerializer.xElement);
                }
                xElement.Add(newElement);
                return;
            }

            if (value is ICustomSerializable)
            {
                var instance = value as ICustomSerializable;

                var attributedXmlSerializer = new XmlSerializer {Name = name};
                xElement.Add(attributedXmlSerializer.xElement);

                var xmlSerializer = new XmlSerializer();

                // Unlike the ICustomSerializableEx branch, the inner element is kept as a nested
                // child. It carries the version-independent type name, presumably so the type can
                // be resolved when the XML is read back.
                xmlSerializer.XElement.Add(
                    new XAttribute(AssemblyQualifiedNameAttr, TypeUtil.GetVersionIndependentType(value.GetType())));

                instance.Serialize(xmlSerializer);

                attributedXmlSerializer.XElement.Add(xmlSerializer.XElement);

                return;
            }

            if (value is IEnumerable<ISerializable>)
            {
                var newElement = new XElement(name);
                foreach (var element in (value as IEnumerable<ISerializable>))
                {
                    var childXmlSerializer = new XmlSerializer();
                    element.Serialize(childXmlSerializer);
                    newElement.Add(childXmlSerializer.xElement);
                }
                xElement.Add(newElement);
                return;
            }

            if (value is byte[])
            {
                // The byte array is stored as base64 text in a child element. SetElementValue
                // replaces the content of an existing child element with the same name.
                var data = Convert.ToBase64String(value as byte[]);
                XElement.SetElementValue(name, data);
                return;
            }

            if (value is IMoniker)
            {
                xElement.SetAttributeValue(name, (value as IMoniker).Moniker);
                return;
            }

            if (value is Point)
            {
                // With an en-US number format the decimal separator is '.', so for example a point
                // (1.5, 2) is written as "1.5,2" whatever the current culture is.
                xElement.SetAttributeValue(name, string.Format(new CultureInfo("en-US", false).NumberFormat, "{0}", value));
                return;
            }

            // SetAttributeValue converts the value to text with XmlConvert rules, and a null value
            // removes the attribute instead of writing it.
            xElement.SetAttributeValue(name, value);
        }

        public void Save(TextWriter textWriter)
        {
            xElement.Save(textWriter);
        }

        public static void ObjectToFile(object value, DirectoryInfo directory)
        {
            // The target file is named after the type's short name plus ".xml" inside the given
            // directory.
            var fileInfo = value.GetType().GetObjectXmlFile(directory);
            ObjectToFile(value, fileInfo);
        }

        public static void ObjectToFile(object value, FileInfo file)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }

            // Any existing file is deleted first. Refresh updates the cached state of the FileInfo
            // so the later Create starts from a missing file.
            if (file.Exists)
            {
                file.Delete();
                file.Refresh();
            }

            // This uses the framework's reflection-based XmlSerializer, not this class. The
            // value's type must meet that serializer's requirements, such as being public with a
            // parameterless constructor.
            var xmlSaver = new System.Xml.Serialization.XmlSerializer(value.GetType());

            using (var stream = file.Create())
            {
                xmlSaver.Serialize(stream, value);
                stream.Close();
            }
        }
    }
}
