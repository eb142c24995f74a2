/*
 * Defines the root Client document, which holds the patient's details and the list of audiometer
 * sessions, and SessionXml, which every session class uses for XML. SessionXml keeps one
 * XmlSerializer per type in a dictionary guarded by a lock. Serialize writes indented XML with the
 * given encoding to memory and reads it back as a string. Deserialize reads a string into the
 * requested type.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace EvnoVik
{
    /// <summary>
    /// Root of the session XML: the patient and the audiometer sessions recorded for him.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlRoot("Client", Namespace = "", IsNullable = false)]
    public class Client
    {
        public string GUID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Id { get; set; }

        public GenderType Gender { get; set; }

        /// <summary>
        /// Date of birth as "yyyy-MM-dd".
        /// </summary>
        public string DateOfBirth { get; set; }

        /// <summary>
        /// Starts with an empty session list, so a new client can take sessions without a null
        /// check.
        /// </summary>
        public ClientSessions Sessions { get; set; } = new ClientSessions();

        public virtual string Serialize()
        {
            return SessionXml.Serialize(this, Encoding.UTF8);
        }

        public static Client Deserialize(string xml)
        {
            return SessionXml.Deserialize<Client>(xml);
        }

        public static Client LoadFromFile(string fileName)
        {
            // The file is read as UTF-8 text and then parsed like any other XML string.
            return Deserialize(File.ReadAllText(fileName, Encoding.UTF8));
        }
    }

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class ClientSessions
    {
        /// <summary>
        /// Each session is a repeated AudSession element directly under Sessions.
        /// </summary>
        [XmlElement("AudSession")]
        public List<AudSession> AudSession { get; set; } = new List<AudSession>();
    }

    /// <summary>
    /// One XmlSerializer per session class, and the string round trip that the generated classes
    /// use (indented, with the given encoding).
    /// </summary>
    internal static class SessionXml
    {
        /// <summary>
        /// Cache shared by all callers; each type's serializer is built once and reused.
        /// </summary>
        private static readonly Dictionary<System.Type, XmlSerializer> Serializers = new Dictionary<System.Type, XmlSerializer>();

        private static XmlSerializer SerializerFor(System.Type type)
        {
            // The lock keeps concurrent first calls for a type from writing to the dictionary at
            // the same time.
            lock (Serializers)
            {
                if (!Serializers.TryGetValue(type, out var serializer))
                {
                    serializer = new XmlSerializer(type);
                    Serializers[type] = serializer;
                }

                return serializer;
            }
        }

        /// <summary>
        /// Writes the object's XML with the requested encoding into a memory stream. The XML
        /// declaration names that encoding, and the text is then decoded back into a string.
        /// </summary>
        public static string Serialize(object obj, Encoding encoding)
        {
            using (var memoryStream = new MemoryStream())
            {
                var settings = new System.Xml.XmlWriterSettings { Indent = true, Encoding = encoding };
                using (var xmlWriter = System.Xml.XmlWriter.Create(memoryStream, settings))
                {
                    // Uses the object's runtime type, so a derived class is serialized with its
                    // own serializer.
                    SerializerFor(obj.GetType()).Serialize(xmlWriter, obj);
                }

                // The writer has been disposed and so flushed; rewinding lets the reader start at
                // the first byte.
                memoryStream.Seek(0, SeekOrigin.Begin);
                // StreamReader honours a byte-order mark if there is one and otherwise decodes as
                // UTF-8.
                using (var streamReader = new StreamReader(memoryStream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        public static T Deserialize<T>(string xml)
        {
            using (var stringReader = new StringReader(xml))
            {
                // Malformed XML or XML of the wrong shape makes XmlSerializer throw
                // InvalidOperationException; the result is cast to T.
                return (T)SerializerFor(typeof(T)).Deserialize(System.Xml.XmlReader.Create(stringReader));
            }
        }
    }
}
