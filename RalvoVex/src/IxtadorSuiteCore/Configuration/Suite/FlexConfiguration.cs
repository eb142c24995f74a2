/*
 * Loads, holds and saves a list of paired device addresses as XML at the path given by
 * ConfigurationUtil.FlexConfigurationFilePath. CreateFlexConfiguration reads that file: version
 * 1.1 data goes through an ObjectSource into the deserializing constructor, and any other version
 * is reread as a plain list of "string" elements. A missing file, a wrong root element or any load
 * failure yields a default configuration with an empty list. The list sits in a Property built by
 * a PropertyFactory that reports changes through OnPropertyChangedEvent, and Serialize and Save
 * write it back with the current version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    /// <summary>Flex configuration of the software.</summary>
    public class FlexConfiguration : NotifyPropertyChanged, IFlexConfiguration
    {
        #region Constructors and Destructor

        public FlexConfiguration()
        {
            // The factory's change callback is wired before the property is created, and the
            // initial value delegate supplies a fresh empty list.
            propertyFactory = new PropertyFactory<FlexConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(PairedDeviceAddressesPropertyName, out pairedDeviceAddressesProperty, pairedDeviceAddressesProperty => { return new List<ShortText>(); } );
        }

        public FlexConfiguration(IObjectSource objectSource)
        {
            // Checks objectSource for null first, then requires its version to be exactly 1.1,
            // otherwise CreateValueChooser throws before any property exists.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<IFlexConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<FlexConfiguration>(OnPropertyChangedEvent);
            // The starting list comes from the deserialized PairedDeviceAddresses value instead of
            // an empty list.
            propertyFactory.CreateProperty(PairedDeviceAddressesPropertyName, out pairedDeviceAddressesProperty, initialValueChooser.Choose(p => p.PairedDeviceAddresses));
        }

        #endregion // Constructors and Destructor

        #region IFlexConfiguration Implementation

        /// <inheritdoc cref="IFlexConfiguration.PairedDeviceAddresses" />
        public IEnumerable<ShortText> PairedDeviceAddresses
        {
            get	{ return pairedDeviceAddressesProperty.Value; }
            // ToList stores a separate list, so later changes to the caller's sequence do not
            // reach this configuration; a null value throws from ToList.
            set	{ pairedDeviceAddressesProperty.Value = value.ToList(); }
        }

        #endregion // IFlexConfiguration Implementation

        #region ISerializable Implementation

        /// <inheritdoc cref="ISerializable.Serialize" />
        public void Serialize(ISerializer serializer)
        {
            // A null serializer makes Serialize a silent no-op.
            if (serializer == null)
            {
                return;
            }

            // Property values are written first, then the element name and version that
            // CreateFlexConfiguration checks when reading.
            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        #endregion // ISerializable Implementation

        #region Serialization

        public const string Moniker = "FlexConfiguration";
        
        public string Version { get; set; } = VersionValue;
        private static readonly string VersionValue = "1.1";

        private static readonly string GenericDescriptionPhrase = "Flex Configuration";

        private static DeserializerValueChooser<IFlexConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // The version check is an exact string match, so any version other than 1.1, older or
            // newer, throws.
            if (objectSource.ReadVersion() == VersionValue)
            {
                return new DeserializerValueChooser<IFlexConfiguration>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase); 
        }

        public void Save()
        {
            // With no configured path there is nowhere to write, so nothing is saved.
            if (String.IsNullOrEmpty(ConfigurationUtil.FlexConfigurationFilePath))
            {
                return;
            }

            try
            {
                // The false argument overwrites any existing file instead of appending.
                using (StreamWriter writer = new StreamWriter(ConfigurationUtil.FlexConfigurationFilePath, false))
                {
                    ValbeLia.IxtadorCore.Xml.XmlSerializer serializer = new ValbeLia.IxtadorCore.Xml.XmlSerializer(Moniker);
                    Serialize(serializer);

                    serializer.Save(writer);
                }
            }
            catch (Exception exception)
            {
                // Save failures are only logged as warnings and never reach the caller.
                Logger.Warn("Failed to save FlexConfiguration; exception " + exception.Message + ".");
            }
        }

        // Not an object factory method since it covers up an intentional design flaw caused by not have a version number when first implemented.
        public static FlexConfiguration CreateFlexConfiguration()
        {
            // With no file, the default empty configuration is returned without touching the XML
            // code.
            if (!File.Exists(ConfigurationUtil.FlexConfigurationFilePath))
            {
                return new FlexConfiguration();
            }

            // The combined core and suite factories let the ObjectSource build the object types
            // stored in the file.
            ObjectFactory objectFactory = new ObjectFactory();
            objectFactory.Add(CoreObjectFactory.Instance);
            objectFactory.Add(SuiteObjectFactory.Instance);
            
            try
            {
                using (StreamReader reader = new StreamReader(ConfigurationUtil.FlexConfigurationFilePath))
                {
                    using (XmlReader xmlReader = XmlReader.Create(reader))
                    {
                        // The root element must be named FlexConfiguration; a document with
                        // another root falls back to the default.
                        XElement element = XDocument.Load(xmlReader).Element(Moniker);
                        if (element == null)
                        {
                            return new FlexConfiguration();
                        }

                        XmlDeserializer deserializer = new XmlDeserializer(element);
                        ObjectSource objectSource = new ObjectSource(deserializer, objectFactory);

                        // Any version other than 1.1, including a missing one, sends control to
                        // DeserializeVersion10, which opens the file a second time.
                        return objectSource.ReadVersion() == VersionValue ? new FlexConfiguration(objectSource) : DeserializeVersion10();
                    }
                }
            }
            catch (Exception exception)
            {
                // Parse errors, I/O errors and the FrameworkException from a version mismatch all
                // end here with a default configuration.
                Logger.Warn("Failed to load FlexConfiguration; using a default one in its place. " + exception.Message);
                return new FlexConfiguration();
            }
        }

        private static FlexConfiguration DeserializeVersion10()
        {
            try
            {
                using (StreamReader reader = new StreamReader(ConfigurationUtil.FlexConfigurationFilePath))
                {
                    using (XmlReader xmlReader = XmlReader.Create(reader))
                    {
                        XElement element = XDocument.Load(xmlReader).Element(Moniker);
                        if (element == null)
                        {
                            return new FlexConfiguration();
                        }

                        FlexConfiguration retval = new FlexConfiguration();

                        // Collects every element named "string" at any depth, so a root holding
                        // string elements "A" and "B" gives a two-item list in document order.
                        List<ShortText> pairedDeviceAddresses = (from node in element.DescendantsAndSelf("string") select new ShortText(node.Value)).ToList();
                        retval.UpdatePairedDeviceAddresses(pairedDeviceAddresses);

                        return retval;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Warn("Failed to deserialize FlexConfiguration version 1.0; using a default one in its place. " + exception.Message);
                return new FlexConfiguration();
            }
        }
        #endregion // Serialization

        /// <summary>
        /// Turns a property lambda into its name so the name stays tied to the property itself.
        /// </summary>
        private static String GetPropertyName(Expression<Func<FlexConfiguration, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region Additional Interface

        public void UpdatePairedDeviceAddresses(IEnumerable<ShortText> pairedDeviceAddresses)
        {
            // Assigns a copied list directly, the same way as the PairedDeviceAddresses setter.
            pairedDeviceAddressesProperty.Value = pairedDeviceAddresses.ToList();
        }

        public bool ContainsPairedDeviceAddress(string pairedDeviceAddress)
        {
            // The raw string is converted once and then compared to each stored address with
            // ShortText.Equals in a linear scan; an empty list returns false.
            ShortText textAddress = ShortText.Convert(pairedDeviceAddress);

            foreach (ShortText address in pairedDeviceAddressesProperty.Value)
            {
                if (address.Equals(textAddress))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region IDisposable Implementation
        
        public void Dispose()
        {
            // Disposes the factory and then clears the list object the property holds, so a caller
            // holding that list from the getter also sees it empty afterwards.
            propertyFactory.Dispose();
            pairedDeviceAddressesProperty.Value.Clear();
        }

        #endregion // IDisposable Implementation

        #region Member Variables

        /// <summary>
        /// Both constructors use this name when they create the property, so it must match the
        /// PairedDeviceAddresses property.
        /// </summary>
        public static readonly String PairedDeviceAddressesPropertyName = FlexConfiguration.GetPropertyName(p => p.PairedDeviceAddresses);

        /// <summary>
        /// Created in each constructor, so it is never null on a constructed instance.
        /// </summary>
        private Property<List<ShortText>> pairedDeviceAddressesProperty;

        private PropertyFactory<FlexConfiguration> propertyFactory;

        #endregion // Member Variables

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
