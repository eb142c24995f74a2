/*
 * Holds a device configuration made of a current serial number, the list of serial numbers seen so
 * far, and a port name, and loads and saves it as an XML file. Each constructor builds the same
 * three properties through a property factory, taking their starting values from a value chooser:
 * a built-in default source, another configuration to copy, or deserialized XML. When the serial
 * number changes, a handler appends it to the serial number list if it is not already there. The
 * static factory method reads the file and falls back to a default instance whenever the file is
 * absent or unreadable, and Save writes the same format back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    public class Brinodor9Configuration : NotifyPropertyChanged, IBrinodor9Configuration
    {
        #region members

        /// <summary>
        /// Used both as the XML root element name on save and as the element looked up on load, so
        /// the two must stay equal.
        /// </summary>
        public const string Moniker = "Brinodor9Configuration";

        /// <summary>
        /// Written by Serialize and compared by CreateValueChooser; changing it makes files written
        /// with the old value load as defaults.
        /// </summary>
        private const string VersionValue = "1.0";
        
        private const string GenericDescriptionPhrase = "IXTADOR 39 Configuration";
        
        private PropertyFactory<Brinodor9Configuration> propertyFactory;

        private Property<ShortText> brinodor9SerialNumberProperty;
        private Property<List<ShortText>> brinodor9SerialNumbersProperty;

        private Property<string> brinodor9PortNameProperty;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ShortText DefaultBrinodor9PortName = ShortText.CreateShortText(string.Empty);
        #endregion


        #region constructors
        public Brinodor9Configuration()
        {
            // The default instance draws its starting values from the private Initializer, with
            // the port name set to an empty text.
            Initializer initializer = new Initializer
            {
                Brinodor9PortName = DefaultBrinodor9PortName
            };
            CtorHelper(new DelegateValueChooser<IBrinodor9Configuration>(initializer));
        }

        public Brinodor9Configuration(IObjectSource objectSource)
        {
            // Reading the version happens before any property exists, so a mismatch throws out of
            // the constructor.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        public Brinodor9Configuration(IBrinodor9Configuration brinodor9ConfigurationToClone)
        {
            CtorHelper(new DelegateValueChooser<IBrinodor9Configuration>(ArgumentUtil.VerifyMandatoryArgument(brinodor9ConfigurationToClone, "brinodor9ConfigurationToClone")));
        }

        private void CtorHelper(IValueChooser<IBrinodor9Configuration> initialValueChooser)
        {
            ArgumentUtil.VerifyMandatoryArgument(initialValueChooser, "initialValueChooser");

            // PropertyFactory shall always be, and is, initialized first, before any other properties, even ids.

            propertyFactory = new PropertyFactory<Brinodor9Configuration>(base.OnPropertyChangedEvent);

            // Each property's starting value is taken from the matching member of the chooser's
            // source.
            propertyFactory.CreateProperty(Brinodor9SerialNumbersPropertyName, out brinodor9SerialNumbersProperty, initialValueChooser.Choose(p => p.SerialNumbers));
            propertyFactory.CreateProperty(Brinodor9SerialNumberPropertyName, out brinodor9SerialNumberProperty, initialValueChooser.Choose(p => p.SerialNumber));
            propertyFactory.CreateProperty(Brinodor9PortNamePropertyName, out brinodor9PortNameProperty, initialValueChooser.Choose(p => p.Brinodor9PortName));
            
            // Subscribed only after all three properties exist, because the handler reads both
            // serial number properties.
            MyPropertyChanged += OnMyPropertyChanged;
        }

        private static DeserializerValueChooser<IBrinodor9Configuration> CreateValueChooser(IObjectSource objectSource)
        {
            // Only data written with version "1.0" is accepted. Any other version throws, and
            // CreateBrinodor9Configuration turns that into a default instance.
            if (objectSource.ReadVersion() == VersionValue)
            {
                return new DeserializerValueChooser<IBrinodor9Configuration>(objectSource);
            }

            // Raised for every version other than VersionValue, including older ones, despite the
            // phrase name.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
        }

        #endregion

        #region properties

        /// <summary>
        /// Names are resolved once from lambda expressions, so a property rename keeps them in
        /// step; they key the factory properties and the change handler.
        /// </summary>
        public static readonly string Brinodor9SerialNumberPropertyName = GetPropertyName(p => p.SerialNumber);
        public ShortText SerialNumber
        {
            get { return brinodor9SerialNumberProperty.Value; }
            set
            {
                // Setting this also feeds the serial number list through OnMyPropertyChanged.
                brinodor9SerialNumberProperty.Value = value;
            }
        }

        public static readonly string Brinodor9SerialNumbersPropertyName = GetPropertyName(p => p.SerialNumbers);

        /// <summary>
        /// Read-only to callers; the list grows only as SerialNumber is set.
        /// </summary>
        public IEnumerable<ShortText> SerialNumbers
        {
            get { return brinodor9SerialNumbersProperty.Value; }
        }

        public static readonly string Brinodor9PortNamePropertyName = GetPropertyName(p => p.Brinodor9PortName);

        public string Brinodor9PortName
        {
            get { return brinodor9PortNameProperty.Value; }
            set { brinodor9PortNameProperty.Value = value; }
        }
        
        #endregion

        private void OnMyPropertyChanged(string propertyName)
        {
            if (Brinodor9SerialNumberPropertyName == propertyName)
            {
                // Example: with the list [A, B], setting SerialNumber to C yields [A, B, C], while
                // setting it to A leaves the list unchanged.
                var currentList = brinodor9SerialNumbersProperty.Value;
                if (currentList.Contains(brinodor9SerialNumberProperty.Value))
                    return;
                // A new list is built and assigned instead of adding in place, so the change goes
                // through the property's setter rather than mutating the stored list.
                List<ShortText> newList = new List<ShortText>(currentList) {brinodor9SerialNumberProperty.Value};
                brinodor9SerialNumbersProperty.Value = newList;
            }
        }

        #region Factory
        /// <summary>
        /// Creates (and/or loads) a Brinodor9Configuration object
        /// </summary>
        /// <returns>A Brinodor9Configuration object</returns>
        public static Brinodor9Configuration CreateBrinodor9Configuration()
        {
            // return defaults if configuration file does not exist
            if (!File.Exists(ConfigurationUtil.Brinodor9ConfigurationFilePath))
                return new Brinodor9Configuration();

            // The combined factory lets the ObjectSource create the core, audiometry and suite
            // object types that may appear in the file.
            ObjectFactory factory = new ObjectFactory();

            factory.Add(CoreObjectFactory.Instance);
            factory.Add(AudiometryObjectFactory.Instance);
            factory.Add(SuiteObjectFactory.Instance);
            
            // try to load it
            try
            {
                using(StreamReader reader = new StreamReader(ConfigurationUtil.Brinodor9ConfigurationFilePath))
                using (XmlReader xmlReader = XmlReader.Create(reader))
                {
                    XDocument document = XDocument.Load(xmlReader);

                    // A root element with a different name yields a default instance rather than
                    // an error.
                    XElement element = document.Element(Moniker);
                
                    return element != null ? new Brinodor9Configuration(new ObjectSource(new XmlDeserializer(element), factory)) : new Brinodor9Configuration();
                }
            }
            catch(Exception e)
            {
                // Covers I/O and XML errors as well as the version mismatch thrown by
                // CreateValueChooser; the cause is only logged.
                Logger.Warn("Failed to load Brinodor9Configuration; using a default one in its place. " + e.Message);
                // load failed, go with defaults
                return new Brinodor9Configuration();
            }
        }


        public void Save()
        {
            // The path is checked only for null or empty; a missing directory or other write
            // failure is left to the catch below.
            if (string.IsNullOrEmpty(ConfigurationUtil.Brinodor9ConfigurationFilePath))
                // won't be able to save
                return;
            // try to save it
            try
            {
                // Passing false overwrites any existing file instead of appending to it.
                using (StreamWriter writer = new StreamWriter(ConfigurationUtil.Brinodor9ConfigurationFilePath, false))
                {
                    XmlSerializer serializer = new XmlSerializer(Moniker);
                    Serialize(serializer);
                    serializer.Save(writer);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so callers get no sign that the save did not
                // happen.
                Logger.Warn("Failed to save Brinodor9Configuration; exception " + e.Message + ".");
            }
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Writes this instance to the passed in serializer.
        /// </summary>
        /// <param name="serializer">The ISerializer instance used to write to a serialized source.</param>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored instead of throwing.
            if (serializer == null)
                return;

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            // The version written here is the one CreateValueChooser requires on the next load.
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        #endregion

        private static string GetPropertyName(Expression<Func<Brinodor9Configuration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<Brinodor9Configuration>(propertyExpression);
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
            // The handler is removed so later property changes no longer update the list.
            MyPropertyChanged -= OnMyPropertyChanged;
            // The list is cleared in place, so any caller still holding the enumerable from
            // SerialNumbers sees it empty.
            brinodor9SerialNumbersProperty.Value?.Clear();
        }

        /// <summary>
        /// Serves only as a source of starting values for the default constructor; its Save,
        /// Serialize and Dispose do nothing and its PropertyChanged event is never raised.
        /// </summary>
        private class Initializer : IBrinodor9Configuration
        {
            #region INotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion

            public ShortText SerialNumber { get; set; }
            public IEnumerable<ShortText> SerialNumbers { get; private set; }
            public string Brinodor9PortName { get; set; }


            public void Save()
            {
            }

            public void Serialize(ISerializer serializer)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
