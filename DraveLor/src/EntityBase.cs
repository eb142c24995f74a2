/*
 * Generic base that gives each XML-mapped entity type T change notification, XML serialization to
 * strings and files, and shallow cloning. One XmlSerializer per T is built lazily and shared by
 * every instance and static call for that T. Writing goes through Serialize, which builds a string
 * that SaveToFile then writes to disk. Reading goes through LoadFromFile, which reads the text and
 * hands it to the string Deserialize. The bool-returning overloads wrap the throwing ones and
 * report failure through an out exception instead of throwing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace PackageInstall
{
    /// <summary>
    /// T must be the deriving type itself, as in EntityBase&lt;CompareType&gt;, because the
    /// serializer is built for typeof(T) and both Deserialize and Clone cast their results to T.
    /// </summary>
    public class EntityBase<T> : INotifyPropertyChanged
    {
        #region static members

        /// <summary>
        /// A static field in a generic class exists once per closed type, so
        /// EntityBase&lt;CompareType&gt; and EntityBase&lt;IxtadorPkgFiles&gt; each hold their own
        /// serializer.
        /// </summary>
        private static XmlSerializer _serializer;
        #endregion

        #region Serializer accessor

        private static XmlSerializer SerializerXML
        {
            get
            {
                // Built on first access and then kept. Constructing an XmlSerializer for a type is
                // costly, so every later Serialize and Deserialize call reuses this instance.
                if (_serializer == null)
                {
                    var factory = new XmlSerializerFactory();
                    _serializer = factory.CreateSerializer(typeof(T));
                }

                return _serializer;
            }

        }
        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null to invoke. The property setters call this only when the
            // stored value actually changes.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Public Serialize methods

        /// <summary>
        /// Serialize the object to a string using the designated encoding
        /// </summary>
        /// <param name="encoding">string encoding to use</param>
        /// <returns>The serialized string</returns>
        public virtual string Serialize(System.Text.Encoding encoding)
        {
            var stream = default(StreamReader);
            var mem = default(MemoryStream);
            try
            {
                // Output is buffered in memory and read back as text, so the returned string is
                // decoded with the same encoding the writer used.
                mem = new MemoryStream();
                var writerSettings = new System.Xml.XmlWriterSettings();
                writerSettings.Encoding = encoding;

                writerSettings.Indent = true;
                writerSettings.IndentChars = "    ";
                // No XML declaration is written, so the result starts directly at the root
                // element, and SaveToFile puts exactly that in the file.
                writerSettings.OmitXmlDeclaration = true;

                var ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // its default xsi and xsd namespace declarations to the root element.
                ns.Add(string.Empty, string.Empty);

                var xmlWriter = System.Xml.XmlWriter.Create(mem, writerSettings);
                // Use the static serializer   
                SerializerXML.Serialize(xmlWriter, this, ns);

                // The writer leaves the stream positioned at its end. Without this rewind,
                // ReadToEnd would return an empty string.
                mem.Seek(0, SeekOrigin.Begin);
                stream = new StreamReader(mem, encoding);

                return stream.ReadToEnd();
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
                if (mem != null)
                    mem.Dispose();
            }
        }

        public virtual string Serialize()
        {
            return Serialize(System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Deserialize the string to an instance of the xml object using an out parameter if successful
        /// </summary>
        /// <param name="input">xml string to deserialize</param>
        /// <param name="obj">Object of type T that the caller will recieve</param>
        /// <param name="exception">The Exception, if any, caught during Deserialization</param>
        /// <returns>boolean indicating successful Deserialization</returns>
        public static bool Deserialize(string input, out T obj, out System.Exception exception)
        {
            exception = null;
            // The outputs are set before the try. On failure, obj stays default(T), which is null
            // for these reference types, and exception holds the caught error. On success,
            // exception stays null.
            obj = default(T);
            try
            {
                obj = Deserialize(input);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool Deserialize(string input, out T obj)
        {
            System.Exception exception = null;
            return Deserialize(input, out obj, out exception);
        }

        /// <summary>
        /// Throws on null input, on malformed XML, or on a root element that does not match T. The
        /// overloads above turn any of these into a false return.
        /// </summary>
        public static T Deserialize(string input)
        {
            var sr = default(StringReader);
            try
            {
                sr = new StringReader(input);
                var xmlReader = System.Xml.XmlReader.Create(sr);
                return (T)SerializerXML.Deserialize(xmlReader);
            }
            finally
            {
                if (sr != null)
                    sr.Dispose();
            }

        }

        /// <summary>
        /// Reads from the stream's current position and does not close the stream. The caller owns
        /// it and must rewind it first if it was just written, as LoadUpdateSettingsFromDirectory
        /// does.
        /// </summary>
        public static T Deserialize(Stream s)
        {
            return (T)SerializerXML.Deserialize(s);
        }

        /// <summary>
        /// Serializes current EntityBase object into an XML document
        /// </summary>
        /// <param name="fileName">file to write to</param>
        /// <returns>true if successful</returns>
        public virtual bool SaveToFile(string fileName, System.Text.Encoding encoding, out System.Exception exception)
        {
            exception = null;

            try
            {
                SaveToFile(fileName, encoding);
                return true;
            }
            catch (System.Exception e)
            {
                exception = e;
                return false;
            }
        }

        public virtual bool SaveToFile(string fileName, out System.Exception exception)
        {
            return this.SaveToFile(fileName, System.Text.Encoding.UTF8, out exception);
        }

        public virtual void SaveToFile(string fileName)
        {
            SaveToFile(fileName, System.Text.Encoding.UTF8);
        }

        public virtual void SaveToFile(string fileName, System.Text.Encoding encoding)
        {
            var sw = default(StreamWriter);

            try
            {
                string xmlString = Serialize(encoding);

                // write to file using encoding
                sw = new StreamWriter(fileName, false, encoding);
                // WriteLine adds a newline after the serialized text. Because the writer's append
                // flag is false, the file is created or overwritten.
                sw.WriteLine(xmlString);
                sw.Close();
            }
            finally
            {
                if (sw != null)
                    sw.Dispose();
            }
        }

        /// <summary>
        /// Deserializes an xml file into an object
        /// </summary>
        /// <param name="fileName">file to read from</param>
        /// <returns>true if successful; otherwise false</returns>
        public static bool LoadFromFile(string fileName, System.Text.Encoding encoding, out T obj, out Exception exception)
        {
            exception = null;
            obj = default(T);

            try
            {
                obj = LoadFromFile(fileName, encoding);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }

        }

        public static bool LoadFromFile(string fileName, out T obj, out Exception exception)
        {
            return LoadFromFile(fileName, System.Text.Encoding.UTF8, out obj, out exception);
        }

        public static bool LoadFromFile(string fileName, out T obj)
        {
            Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        public static T LoadFromFile(string fileName)
        {
            return LoadFromFile(fileName, System.Text.Encoding.UTF8);
        }

        public static T LoadFromFile(string fileName, System.Text.Encoding encoding)
        {
            var fs = default(FileStream);
            var sr = default(StreamReader);
            try
            {
                // FileMode.Open makes a missing file throw FileNotFoundException instead of
                // creating it. The whole file is read as text in the given encoding and then
                // parsed by the string Deserialize.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs, encoding);
                var xml = sr.ReadToEnd();
                sr.Close();
                fs.Close();

                return Deserialize(xml);
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
                if (sr != null)
                    sr.Dispose();
            }
        }

        #endregion

        #region Clone

        /// <summary>
        /// Returns a shallow clone of the object.
        /// </summary>
        /// <returns>A shallow clone of the object.</returns>
        public virtual T Clone()
        {
            // MemberwiseClone copies field values only, so the clone shares lists and child
            // objects with the original. It also copies the PropertyChanged delegate, so handlers
            // subscribed to the original receive the clone's notifications too.
            return (T)this.MemberwiseClone();
        }

        #endregion
    }
}
