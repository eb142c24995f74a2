/*
 * Creates a new XmlSerializer for the given type on every call.
 */
using System;
using System.Xml.Serialization;

namespace PackageInstall
{
    class XmlSerializerFactory
    {

        public XmlSerializer CreateSerializer(Type type)
        {
            return new XmlSerializer(type);
        }
    }
}
