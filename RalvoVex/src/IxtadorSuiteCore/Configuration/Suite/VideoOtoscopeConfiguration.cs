/*
 * Holds four string settings for the video otoscope, each kept in a Property that a shared
 * PropertyFactory creates and wires to change notification. Every constructor ends in CtorHelper,
 * and the constructors differ only in where the initial values come from: fixed empty defaults,
 * another configuration, or a deserialized object source whose version must match exactly.
 * CreateVideoOtoscopeConfiguration reads the settings file and falls back to defaults, Save writes
 * the file through Serialize, and Dispose releases the factory.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    /// <summary>
    /// The video otoscope's cameras and the labels of its two free image types, kept in
    /// VideoOtoscopeConfiguration.xml like the other device configurations.
    /// </summary>
    public class VideoOtoscopeConfiguration : NotifyPropertyChanged, IVideoOtoscopeConfiguration
    {
        #region Constructors

        /// <summary>
        /// The Initializer supplies the four starting values, all of them empty strings.
        /// </summary>
        public VideoOtoscopeConfiguration()
        {
            CtorHelper(new DelegateValueChooser<IVideoOtoscopeConfigurationProperties>(new Initializer()));
        }

        /// <summary>
        /// The values come from configurationToClone through the chooser, so this instance gets its
        /// own Property objects rather than sharing them with the source.
        /// </summary>
        public VideoOtoscopeConfiguration(IVideoOtoscopeConfigurationProperties configurationToClone)
        {
            CtorHelper(new DelegateValueChooser<IVideoOtoscopeConfigurationProperties>(
                ArgumentUtil.VerifyMandatoryArgument(configurationToClone, "configurationToClone")));
        }

        /// <summary>
        /// Throws FrameworkException when the stored version differs from VersionValue.
        /// </summary>
        public VideoOtoscopeConfiguration(IObjectSource objectSource)
        {
            ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
            // The versions are compared as exact strings, so only "1.0" is accepted; a file
            // stamped "1.1" or "1.0.0" is rejected before any property is read.
            if (objectSource.ReadVersion() != VersionValue)
            {
                throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
            }

            // Each property's initial value is read from objectSource through the chooser that
            // CtorHelper uses.
            CtorHelper(new DeserializerValueChooser<IVideoOtoscopeConfigurationProperties>(objectSource));
        }

        /// <summary>
        /// Every constructor must reach this method, because the four Property fields and the
        /// factory stay null until it runs and the accessors and Dispose would then throw.
        /// </summary>
        private void CtorHelper(IValueChooser<IVideoOtoscopeConfigurationProperties> initialValueChooser)
        {
            // Property changes are reported through OnPropertyChangedEvent, which is handed to the
            // factory here, before any property is created.
            propertyFactory = new PropertyFactory<VideoOtoscopeConfiguration>(OnPropertyChangedEvent);
            // The out argument assigns the field, and the lambda tells the chooser which member of
            // the source supplies this property's value.
            propertyFactory.CreateProperty(PrimaryCameraPropertyName, out primaryCameraProperty, initialValueChooser.Choose(p => p.PrimaryCamera));
            propertyFactory.CreateProperty(SecondaryCameraPropertyName, out secondaryCameraProperty, initialValueChooser.Choose(p => p.SecondaryCamera));
            propertyFactory.CreateProperty(Other1PropertyName, out other1Property, initialValueChooser.Choose(p => p.Other1));
            propertyFactory.CreateProperty(Other2PropertyName, out other2Property, initialValueChooser.Choose(p => p.Other2));
        }

        #endregion

        #region IVideoOtoscopeConfigurationProperties

        public string PrimaryCamera
        {
            get { return primaryCameraProperty.Value; }
            // The setter goes through the Property object, which is the only place the value is
            // stored.
            set { primaryCameraProperty.Value = value; }
        }

        public string SecondaryCamera
        {
            get { return secondaryCameraProperty.Value; }
            set { secondaryCameraProperty.Value = value; }
        }

        public string Other1
        {
            get { return other1Property.Value; }
            set { other1Property.Value = value; }
        }

        public string Other2
        {
            get { return other2Property.Value; }
            set { other2Property.Value = value; }
        }

        #endregion

        #region Loading and saving

        /// <summary>
        /// A missing file, a file without a VideoOtoscopeConfiguration root, or any failure while
        /// reading (a version mismatch included) gives the defaults; failures are logged.
        /// </summary>
        public static VideoOtoscopeConfiguration CreateVideoOtoscopeConfiguration()
        {
            // A missing file is not treated as an error, so nothing is logged in that case.
            if (!File.Exists(ConfigurationUtil.VideoOtoscopeConfigurationFilePath))
            {
                return new VideoOtoscopeConfiguration();
            }

            // The deserializer gets one factory that holds both the core and the suite factories,
            // so objects of either kind in the file can be built.
            var objectFactory = new ObjectFactory();
            objectFactory.Add(CoreObjectFactory.Instance);
            objectFactory.Add(SuiteObjectFactory.Instance);
            try
            {
                // Both readers are disposed when the using blocks end, including on the early
                // return and when an exception is thrown.
                using (var reader = new StreamReader(ConfigurationUtil.VideoOtoscopeConfigurationFilePath))
                using (var xmlReader = XmlReader.Create(reader))
                {
                    // Element looks only at the document's root, so a file whose root has any
                    // other name gives null here.
                    XElement rootElement = XDocument.Load(xmlReader).Element(Moniker);
                    return rootElement == null
                        ? new VideoOtoscopeConfiguration()
                        : new VideoOtoscopeConfiguration(new ObjectSource(new XmlDeserializer(rootElement), objectFactory));
                }
            }
            catch (Exception exception)
            {
                // Only the exception's message is logged; the constructor's version error and XML
                // parse errors all end here.
                Logger.Warn("Failed to load VideoOtoscopeConfiguration; using a default one in its place. " + exception.Message);
                return new VideoOtoscopeConfiguration();
            }
        }

        /// <summary>
        /// Write failures are only logged.
        /// </summary>
        public void Save()
        {
            try
            {
                // The false argument overwrites the file instead of appending to it.
                using (var writer = new StreamWriter(ConfigurationUtil.VideoOtoscopeConfigurationFilePath, false))
                {
                    // The root is named Moniker, the same name that
                    // CreateVideoOtoscopeConfiguration looks for when it loads the file.
                    var xmlSerializer = new XmlSerializer(Moniker);
                    Serialize(xmlSerializer);
                    xmlSerializer.Save(writer);
                }
            }
            catch (Exception exception)
            {
                Logger.Warn("Failed to save VideoOtoscopeConfiguration; exception " + exception.Message + ".");
            }
        }

        public void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and raises no error.
            if (serializer == null)
            {
                return;
            }

            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            // The version written here is the value the IObjectSource constructor compares on
            // load, so the two must stay equal.
            serializer.WriteVersion(VersionValue);
        }

        #endregion

        public void Dispose()
        {
            propertyFactory.Dispose();
        }

        /// <summary>
        /// The Expression parameter makes every lambda compile against the interface, so a
        /// misspelled member fails to build.
        /// </summary>
        private static string GetPropertyName(Expression<Func<IVideoOtoscopeConfigurationProperties, object>> propertyExpression)
        {
            return propertyExpression.GetPropertyName();
        }

        /// <summary>
        /// No cameras chosen and no labels: the screens show their own defaults until set.
        /// </summary>
        private class Initializer : IVideoOtoscopeConfigurationProperties
        {
            /// <summary>
            /// These start as empty strings, not null.
            /// </summary>
            public string PrimaryCamera { get; set; } = string.Empty;
            public string SecondaryCamera { get; set; } = string.Empty;
            public string Other1 { get; set; } = string.Empty;
            public string Other2 { get; set; } = string.Empty;
        }

        public const string Moniker = "VideoOtoscopeConfiguration";
        /// <summary>
        /// Changing this makes every file saved under the old value fail the exact version check on
        /// load, and such files are replaced by defaults.
        /// </summary>
        private const string VersionValue = "1.0";
        private const string GenericDescriptionPhrase = "Video Otoscope Configuration";

        /// <summary>
        /// Static readonly fields are set before any instance constructor runs, so CtorHelper can
        /// use these names.
        /// </summary>
        public static readonly string PrimaryCameraPropertyName = GetPropertyName(p => p.PrimaryCamera);
        public static readonly string SecondaryCameraPropertyName = GetPropertyName(p => p.SecondaryCamera);
        public static readonly string Other1PropertyName = GetPropertyName(p => p.Other1);
        public static readonly string Other2PropertyName = GetPropertyName(p => p.Other2);

        private Property<string> primaryCameraProperty;
        private Property<string> secondaryCameraProperty;
        private Property<string> other1Property;
        private Property<string> other2Property;
        private PropertyFactory<VideoOtoscopeConfiguration> propertyFactory;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
