using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;

namespace EvnoVik
{
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9037.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = true)]
    public partial class OtoscopeEntry : IOtoscopeEntry, INotifyPropertyChanged
    {
        private Guid guidId = Guid.Empty;
        private Image otoImage;

        public OtoscopeEntry()
        {
            guidId = Guid.NewGuid();
        }

        [System.Xml.Serialization.XmlIgnore()]
        public Guid GuidId
        {
            get
            {
                return this.guidId;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public int ImageId { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public System.Drawing.Image OtoImage
        {
            get
            {
                if (otoImage != null)
                {
                    return otoImage;
                }
                else if (string.IsNullOrEmpty(EncodedImage))
                {
                    return null;
                }
                else
                {
                    otoImage = StringToImage(EncodedImage);
                    return otoImage;
                }
            }
            set 
            {
                otoImage = value;
                EncodedImage = ImageToString(value);
            }
        }

        private Image StringToImage(string encodedImage)
        {
            Bitmap bm;
            using (var ms = new MemoryStream(Convert.FromBase64String(encodedImage)))
            using (var src = new Bitmap(ms))
            {
                bm = new Bitmap(src);
            }
            return bm;
        }

        private string ImageToString(Image imageIn)
        {
            if (imageIn == null)
            {
                return string.Empty;
            }
            
            using (MemoryStream m = new MemoryStream())
            {
                Bitmap img = new Bitmap(imageIn);
                img.Save(m, ImageFormat.Jpeg);
                return Convert.ToBase64String(m.ToArray());
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public int CaptureEarside { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public int SlotAssignment { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public bool HasAssignment { get; set; }
    }

    public partial class OtoscopeEntry : INotifyPropertyChanged
    {
        private int imageTypeField;

        private EarSide earSideField;

        private string encodedImageField;

        private string commentField;

        private OtoscopeAnnotation annotationsField;

        private string imageTypeLabelField;

        private System.DateTime captureDateTimeField;

        public int ImageType
        {
            get
            {
                return this.imageTypeField;
            }
            set
            {
                if ((this.imageTypeField.Equals(value) != true))
                {
                    this.imageTypeField = value;
                    this.OnPropertyChanged("ImageType");
                }
            }
        }

        public EarSide EarSide
        {
            get
            {
                return this.earSideField;
            }
            set
            {
                if ((this.earSideField.Equals(value) != true))
                {
                    this.earSideField = value;
                    this.OnPropertyChanged("EarSide");
                }
            }
        }

        public string EncodedImage
        {
            get
            {
                return this.encodedImageField;
            }
            set
            {
                if ((this.encodedImageField == null) || (this.encodedImageField.Equals(value) != true))
                {
                    this.encodedImageField = value;
                    this.OnPropertyChanged("EncodedImage");
                }
            }
        }

        public string Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                if ((this.commentField == null) || (this.commentField.Equals(value) != true))
                {
                    this.commentField = value;
                    this.OnPropertyChanged("Comment");
                }
            }
        }

        public OtoscopeAnnotation Annotations
        {
            get
            {
                return this.annotationsField;
            }
            set
            {
                if ((this.annotationsField == null) || (this.annotationsField.Equals(value) != true))
                {
                    this.annotationsField = value;
                    this.OnPropertyChanged("Annotations");
                }
            }
        }

        public string ImageTypeLabel
        {
            get
            {
                return this.imageTypeLabelField;
            }
            set
            {
                if ((this.imageTypeLabelField == null) || (this.imageTypeLabelField.Equals(value) != true))
                {
                    this.imageTypeLabelField = value;
                    this.OnPropertyChanged("ImageTypeLabel");
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime CaptureDateTime
        {
            get
            {
                return this.captureDateTimeField;
            }
            set
            {
                if ((this.captureDateTimeField.Equals(value) != true))
                {
                    this.captureDateTimeField = value;
                    this.OnPropertyChanged("CaptureDateTime");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

    }

    public partial class OtoscopeEntry
    {
        /// <summary>
        /// Serializes current OtoscopeEntry object into an XML document
        /// </summary>
        /// <returns>string XML value</returns>
        public virtual string Serialize(System.Text.Encoding encoding)
        {
            System.IO.StreamReader streamReader = null;
            System.IO.MemoryStream memoryStream = null;
            try
            {
                memoryStream = new System.IO.MemoryStream();
                System.Xml.XmlWriterSettings xmlWriterSettings = new System.Xml.XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                xmlWriterSettings.Encoding = encoding;
                System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(memoryStream, xmlWriterSettings);
                OtoscopeEntry.Serializer.Serialize(xmlWriter, this);
                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                streamReader = new System.IO.StreamReader(memoryStream);
                return streamReader.ReadToEnd();
            }
            finally
            {
                if ((streamReader != null))
                {
                    streamReader.Dispose();
                }
                if ((memoryStream != null))
                {
                    memoryStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Serializes current OtoscopeEntry object into an XML document
        /// </summary>
        /// <returns>string XML value</returns>
        public virtual string Serialize()
        {
            return Serialize(System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Deserializes workflow markup into an OtoscopeEntry object
        /// </summary>
        /// <param name="xml">string workflow markup to deserialize</param>
        /// <param name="obj">Output OtoscopeEntry object</param>
        /// <param name="exception">output Exception value if deserialize failed</param>
        /// <returns>true if this XmlSerializer can deserialize the object; otherwise, false</returns>
        public static bool Deserialize(string xml, out OtoscopeEntry obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool Deserialize(string xml, out OtoscopeEntry obj)
        {
            System.Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        public static OtoscopeEntry Deserialize(string xml)
        {
            System.IO.StringReader stringReader = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                return ((OtoscopeEntry)(OtoscopeEntry.Serializer.Deserialize(System.Xml.XmlReader.Create(stringReader))));
            }
            finally
            {
                if ((stringReader != null))
                {
                    stringReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Serializes current OtoscopeEntry object into file
        /// </summary>
        /// <param name="fileName">full path of outupt xml file</param>
        /// <param name="exception">output Exception value if failed</param>
        /// <returns>true if can serialize and save into file; otherwise, false</returns>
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
            return SaveToFile(fileName, System.Text.UTF8Encoding.UTF8, out exception);
        }

        public virtual void SaveToFile(string fileName)
        {
            SaveToFile(fileName, System.Text.UTF8Encoding.UTF8);
        }

        public virtual void SaveToFile(string fileName, System.Text.Encoding encoding)
        {
            System.IO.StreamWriter streamWriter = null;
            try
            {
                string xmlString = Serialize(encoding);
                streamWriter = new System.IO.StreamWriter(fileName, false, encoding);
                streamWriter.WriteLine(xmlString);
                streamWriter.Close();
            }
            finally
            {
                if ((streamWriter != null))
                {
                    streamWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// Deserializes xml markup from file into an OtoscopeEntry object
        /// </summary>
        /// <param name="fileName">string xml file to load and deserialize</param>
        /// <param name="obj">Output OtoscopeEntry object</param>
        /// <param name="exception">output Exception value if deserialize failed</param>
        /// <returns>true if this XmlSerializer can deserialize the object; otherwise, false</returns>
        public static bool LoadFromFile(string fileName, System.Text.Encoding encoding, out OtoscopeEntry obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = LoadFromFile(fileName, encoding);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool LoadFromFile(string fileName, out OtoscopeEntry obj, out System.Exception exception)
        {
            return LoadFromFile(fileName, System.Text.UTF8Encoding.UTF8, out obj, out exception);
        }

        public static bool LoadFromFile(string fileName, out OtoscopeEntry obj)
        {
            System.Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        public static OtoscopeEntry LoadFromFile(string fileName)
        {
            return LoadFromFile(fileName, System.Text.UTF8Encoding.UTF8);
        }

        public static OtoscopeEntry LoadFromFile(string fileName, System.Text.Encoding encoding)
        {
            System.IO.FileStream file = null;
            System.IO.StreamReader sr = null;
            try
            {
                
                file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                sr = new System.IO.StreamReader(file, encoding);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                file.Close();
                return Deserialize(xmlString);
            }
            finally
            {
                if ((file != null))
                {
                    file.Dispose();
                }
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }
    }

    public partial class OtoscopeEntry
    {
        private static System.Xml.Serialization.XmlSerializer serializer;

        private static System.Xml.Serialization.XmlSerializer Serializer
        {
            get
            {
                if ((serializer == null))
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(OtoscopeEntry));
                }
                return serializer;
            }
        }

        public virtual OtoscopeEntry Clone()
        {
            return ((OtoscopeEntry)(this.MemberwiseClone()));
        }
    }
}
