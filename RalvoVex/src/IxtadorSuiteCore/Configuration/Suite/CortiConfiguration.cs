/*
 * Keeps a small persisted settings object: graph layout, current and previously used serial
 * numbers, port name, two identifier field keys and an erase-confirmation flag. Each setting lives
 * in a Property created by a PropertyFactory, which reports changes through
 * OnPropertyChangedEvent. The three constructors differ only in where initial values come from:
 * built-in defaults, another configuration, or a versioned object source read from XML.
 * CreateCortiConfiguration loads the file and falls back to defaults on any problem, while Save
 * writes it back. Setting a new serial number appends it to the history list and saves
 * immediately.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

#endregion

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    /// <summary>
    /// Owns a PropertyFactory and subscribes to its own MyPropertyChanged, so Dispose should be
    /// called to release both.
    /// </summary>
    public class CortiConfiguration : NotifyPropertyChanged, ICortiConfiguration
    {
        #region Constructors

        public CortiConfiguration()
        {
            // The Initializer supplies the defaults; PortName is taken from the defaultPortName
            // instance field, which is already set because field initializers run before the
            // constructor body.
            var initializer = new Initializer {PortName = (string) defaultPortName};
            CtorHelper(new DelegateValueChooser<ICortiConfiguration>(initializer));
        }

        public CortiConfiguration(ICortiConfiguration configurationToClone)
        {
            // Copies every setting from the given configuration by reading its properties through
            // the value chooser.
            CtorHelper(new DelegateValueChooser<ICortiConfiguration>(
                ArgumentUtil.VerifyMandatoryArgument(configurationToClone, "configurationToClone")));
        }

        public CortiConfiguration(IObjectSource objectSource)
        {
            // CreateValueChooser throws a FrameworkException when the stored version is not
            // exactly VersionValue.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Creates one Property per setting, each seeded by asking the chooser for the matching
        /// interface member. The handler is attached last, after every property field has been
        /// assigned, because OnMyPropertyChanged reads serialNumberProperty and
        /// serialNumbersProperty.
        /// </summary>
        private void CtorHelper(IValueChooser<ICortiConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<CortiConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(GraphLayoutPropertyName, out graphLayoutProperty,
                initialValueChooser.Choose(p => p.Layout));
            propertyFactory.CreateProperty(SerialNumberPropertyName, out serialNumberProperty,
                initialValueChooser.Choose(p => p.SerialNumber));
            propertyFactory.CreateProperty(SerialNumbersPropertyName, out serialNumbersProperty,
                initialValueChooser.Choose(p => p.SerialNumbers));
            propertyFactory.CreateProperty(PortNamePropertyName, out portNameProperty,
                initialValueChooser.Choose(p => p.PortName));
            propertyFactory.CreateProperty(Identifier1FieldKeyPropertyName, out identifier1FieldKeyProperty,
                initialValueChooser.Choose(p => p.Identifier1FieldKey));
            propertyFactory.CreateProperty(Identifier2FieldKeyPropertyName, out identifier2FieldKeyProperty,
                initialValueChooser.Choose(p => p.Identifier2FieldKey));
            propertyFactory.CreateProperty(RequireConfirmationToEraseTestsPropertyName,
                out requireConfirmationToEraseTestsProperty,
                initialValueChooser.Choose(p => p.RequireConfirmationToEraseTests));
            MyPropertyChanged += OnMyPropertyChanged;
        }

        #endregion

        #region Public properties

        public ShortText SerialNumber
        {
            get { return serialNumberProperty.Value; }
            set { serialNumberProperty.Value = value; }
        }

        /// <summary>
        /// Exposes the history list read-only; it is only extended through OnMyPropertyChanged.
        /// </summary>
        public IEnumerable<ShortText> SerialNumbers => serialNumbersProperty.Value;

        public string PortName
        {
            get { return portNameProperty.Value; }
            set { portNameProperty.Value = value; }
        }

        public string Identifier1FieldKey
        {
            get { return identifier1FieldKeyProperty.Value; }
            set { identifier1FieldKeyProperty.Value = value; }
        }

        public string Identifier2FieldKey
        {
            get { return identifier2FieldKeyProperty.Value; }
            set { identifier2FieldKeyProperty.Value = value; }
        }

        public bool RequireConfirmationToEraseTests
        {
            get { return requireConfirmationToEraseTestsProperty.Value; }
            set { requireConfirmationToEraseTestsProperty.Value = value; }
        }

        public Ear Layout
        {
            get { return graphLayoutProperty.Value; }
            set { graphLayoutProperty.Value = value; }
        }

        /// <summary>
        /// Maintains the serial number history. For example, with history [A, B], setting
        /// SerialNumber to C gives [A, B, C] and writes the file, while setting it back to B
        /// changes nothing and does not save.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (propertyName != SerialNumberPropertyName)
            {
                // Currently we only want to do this when the serial number changes.
                // Maybe in the future we'll have more properties that add to the
                // list of previously used serial numbers.
                return;
            }
            var serialNumbersList = serialNumbersProperty.Value;
            if (serialNumbersList.Contains(serialNumberProperty.Value))
            {
                return;
            }
            // A new list is built and assigned rather than adding to the existing one, so the
            // property receives a different reference as its new value.
            var newSerialNumbersList = new List<ShortText>(serialNumbersList) {serialNumberProperty.Value};
            serialNumbersProperty.Value = newSerialNumbersList;
            // Persists at once, so each new serial number reaches disk without an explicit Save by
            // the caller.
            Save();
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Never throws for a missing, malformed or wrong-version file: each of these yields a
        /// default configuration, and load errors are only logged as a warning.
        /// </summary>
        public static CortiConfiguration CreateCortiConfiguration()
        {
            if (!File.Exists(ConfigurationUtil.CortiConfigurationFilePath))
            {
                return new CortiConfiguration();
            }
            // Core and suite object factories are combined so the deserializer can create types
            // from either library.
            var objectFactory = new ObjectFactory();
            objectFactory.Add(CoreObjectFactory.Instance);
            objectFactory.Add(SuiteObjectFactory.Instance);
            try
            {
                using (var reader = new StreamReader(ConfigurationUtil.CortiConfigurationFilePath))
                using (var xmlReader = XmlReader.Create(reader))
                {
                    // A document whose root is not named Moniker gives null here and falls back to
                    // defaults rather than failing.
                    XElement rootElement = XDocument.Load(xmlReader).Element(Moniker);
                    return rootElement == null
                        ? new CortiConfiguration()
                        : new CortiConfiguration(new ObjectSource(new XmlDeserializer(rootElement), objectFactory));
                }
            }
            catch (Exception exception)
            {
                // This also catches the version-mismatch exception raised by CreateValueChooser
                // through the object-source constructor.
                Logger.Warn("Failed to load CortiConfiguration; using a default one in its place. " +
                            exception.Message);
                return new CortiConfiguration();
            }
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Does nothing when no file path is configured; write failures are logged and swallowed,
        /// so callers get no signal that saving failed.
        /// </summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(ConfigurationUtil.CortiConfigurationFilePath))
            {
                return;
            }
            try
            {
                // The false argument overwrites the whole file instead of appending to it.
                using (var writer = new StreamWriter(ConfigurationUtil.CortiConfigurationFilePath, false))
                {
                    var xmlSerializer = new XmlSerializer(Moniker);
                    Serialize(xmlSerializer);
                    xmlSerializer.Save(writer);
                }
            }
            catch (Exception exception)
            {
                Logger.Warn("Failed to save CortiConfiguration; exception " + exception.Message + ".");
            }
        }

        /// <summary>
        /// A null serializer is ignored. The property values are written first, then the element
        /// name and the version that CreateValueChooser later checks on load.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        #endregion
        #region Private methods and related properties and fields

        private static DeserializerValueChooser<ICortiConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // Only an exact match with VersionValue is accepted; any other version string is
            // reported with the newer-data phrase.
            return objectSource.ReadVersion() != VersionValue
                ? throw new FrameworkException(
                    SerializableUtil.NewerDataPhrase,
                    GenericDescriptionPhrase)
                : new DeserializerValueChooser<ICortiConfiguration>(objectSource);
        }

        private static string GetPropertyName(Expression<Func<ICortiConfiguration, object>> propertyExpression)
        {
            return propertyExpression.GetPropertyName();
        }

        /// <summary>
        /// Returns the first configurable field whose Key equals the given key, searching in list
        /// order. For example, FieldNames.PatientId.Key returns PatientId, while a key not in the
        /// list returns LastName.
        /// </summary>
        public static FieldNames GetIdentifierFieldNames(string key)
        {
            return ConfigurableIdentifierFieldNames.FirstOrDefault(p => p.Key == key) ?? FieldNames.LastName;
        }

        private readonly ShortText defaultPortName = ShortText.CreateShortText(string.Empty);

        #endregion
        #region IDisposable

        /// <summary>
        /// Disposes the factory, unsubscribes the serial number handler, then empties the history
        /// list in place, which also empties it for anyone still holding that list.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            MyPropertyChanged -= OnMyPropertyChanged;
            serialNumbersProperty.Value.Clear();
        }

        #endregion

        #region Private properties and fields

        private Property<Ear> graphLayoutProperty;
        private Property<ShortText> serialNumberProperty;
        private Property<List<ShortText>> serialNumbersProperty;
        private Property<string> portNameProperty;
        private Property<string> identifier1FieldKeyProperty;
        private Property<string> identifier2FieldKeyProperty;
        private Property<bool> requireConfirmationToEraseTestsProperty;
        private PropertyFactory<CortiConfiguration> propertyFactory;

        #endregion
        #region Private nested class

        /// <summary>
        /// Supplies default values for the parameterless constructor; its Save, Serialize and
        /// Dispose do nothing because it is only read once during construction.
        /// </summary>
        private class Initializer : ICortiConfiguration
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public Initializer()
            {
                // Defaults are the right-hand layout, patient ID as the first identifier, last
                // name as the second, and confirmation required before erasing tests.
                Layout = Layout = Ear.Right;
                Identifier1FieldKey = FieldNames.PatientId.Key;
                Identifier2FieldKey = FieldNames.LastName.Key;
                RequireConfirmationToEraseTests = true;
            }
            public Ear Layout { get; set; }

            public ShortText SerialNumber { get; set; }
            /// <summary>
            /// Has no setter or initializer, so it stays at its default value.
            /// </summary>
            public IEnumerable<ShortText> SerialNumbers { get; }
            public string PortName { get; set; }
            public string Identifier1FieldKey { get; set; }
            public string Identifier2FieldKey { get; set; }
            public bool RequireConfirmationToEraseTests { get; set; }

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

        #endregion
        #region Public constants and static fields

        /// <summary>
        /// Used both as the XML root element name on load and as the element name written by
        /// Serialize.
        /// </summary>
        public const string Moniker = "CortiConfiguration";
        /// <summary>
        /// Names are taken from the interface members through expressions, so they match the real
        /// property names. They serve as the factory keys and as the values compared in
        /// OnMyPropertyChanged.
        /// </summary>
        public static readonly string GraphLayoutPropertyName = GetPropertyName(p => p.Layout);

        public static readonly string SerialNumberPropertyName = GetPropertyName(p => p.SerialNumber);

        public static readonly string SerialNumbersPropertyName = GetPropertyName(p => p.SerialNumbers);

        public static readonly string PortNamePropertyName = GetPropertyName(p => p.PortName);

        public static readonly string Identifier1FieldKeyPropertyName =
            GetPropertyName(p => p.Identifier1FieldKey);

        public static readonly string Identifier2FieldKeyPropertyName =
            GetPropertyName(p => p.Identifier2FieldKey);

        public static readonly string RequireConfirmationToEraseTestsPropertyName =
            GetPropertyName(p => p.RequireConfirmationToEraseTests);

        /// <summary>
        /// Its order decides which entry GetIdentifierFieldNames returns when several share a key.
        /// </summary>
        public static List<FieldNames> ConfigurableIdentifierFieldNames = new List<FieldNames>
        {
            FieldNames.FirstName,
            FieldNames.LastName,
            FieldNames.PatientId
        };

        #endregion
        #region Private constants and static fields

        /// <summary>
        /// The version written on save and required on load.
        /// </summary>
        private const string VersionValue = "1.0";
        private const string GenericDescriptionPhrase = "Corti Configuration";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion
    }
}
