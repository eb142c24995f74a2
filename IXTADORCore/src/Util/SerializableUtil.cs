using System.Collections.Generic;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Xml;

namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// Version tags of stored objects, and whole objects to and from XML text.
    /// </summary>
    public static class SerializableUtil
    {
        public const string VersionMoniker = "Version";

        public const string SuitePatientSchemaVersionMoniker = "SuitePatientSchemaVersion";

        private const string ListMoniker = "List";

        /// <summary>
        /// Format of the message given when stored data is newer than the code; {0} names the data.
        /// </summary>
        public static string NewerDataPhrase => Resources.NewerDataPhrase;

        public static void WriteVersion(this ISerializer serializer, string version)
        {
            serializer.WriteValue(VersionMoniker, version);
        }

        /// <summary>
        /// Tags the version under the moniker's own name, so that a subclass's version does not
        /// overwrite the version its base class wrote into the same element.
        /// </summary>
        public static void WriteVersion(this ISerializer serializer, string version, string moniker)
        {
            serializer.WriteValue(moniker + VersionMoniker, version);
        }

        /// <summary>
        /// The stored version, or null when the data carries none.
        /// </summary>
        public static string ReadVersion(this IObjectSource objectSource)
        {
            objectSource.Choose(VersionMoniker, out string version);
            return version;
        }

        public static string ReadVersion(this IObjectSource objectSource, string moniker)
        {
            objectSource.Choose(moniker + VersionMoniker, out string version);
            return version;
        }

        public static void WriteSuitePatientSchemaVersion(ISerializer serializer, string version)
        {
            serializer.WriteValue(SuitePatientSchemaVersionMoniker, version);
        }

        public static string Serialize(ISerializable value)
        {
            var serializer = new XmlSerializer();
            value.Serialize(serializer);
            return serializer.XElement.ToString();
        }

        /// <summary>
        /// One element holding each value's element, in order; <see cref="Deserialize{T}"/> reads it
        /// back.
        /// </summary>
        public static string Serialize<T>(IEnumerable<T> values) where T : ISerializable
        {
            var list = new XElement(ListMoniker);
            foreach (var value in values)
            {
                var serializer = new XmlSerializer();
                value.Serialize(serializer);
                list.Add(serializer.XElement);
            }
            return list.ToString();
        }

        /// <summary>
        /// Rebuilds each child element of the XML through the object factory; children it cannot
        /// build are left out.
        /// </summary>
        public static List<T> Deserialize<T>(string xml, IObjectFactory objectFactory)
        {
            using (var objectSource = new ObjectSource(new XmlDeserializer(XElement.Parse(xml)), objectFactory))
            {
                objectSource.Choose(out List<T> values);
                return values;
            }
        }
    }
}
