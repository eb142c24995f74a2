using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ValbeLia.GalvoTor.Settings
{
    [Serializable]
    public class Configuration
    {
        /// <summary>
        /// Every Save stamps the file with this version, so migration from 1.0 runs only once per
        /// file.
        /// </summary>
        private const string VersionMoniker = "1.1";
        private const string Version10Moniker = "1.0";
        /// <summary>
        /// Two-letter culture codes offered to the user; order is kept when listed.
        /// </summary>
        private static readonly string[] supportedCultures = new[] { "en", "de", "es", "it", "pt", "ru", "tr", "th", "cs" }; //Keep in Sync with MultiLanguage

        private static string xmlPath;

        /// <summary>
        /// Static, so the Version attribute read by the last deserialize is shared by all
        /// instances.
        /// </summary>
        private static string version = VersionMoniker;

        /// <summary>
        /// Used to detect module version... Changes in the future.
        /// </summary>
        [XmlAttribute]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string Language { get; set; } = "en";

        public string DevicePdfSettingsFolder { get; set; } = string.Empty;

        /// <summary>
        /// Set whether Instrument service for automatically updates the date time on the IXTADOR instrument hardware when connecting to the instrument
        /// </summary>
        private bool autoUpdateDateTime;

        /// <summary>
        /// Set whether Instrument service for automatically updates the date time on the IXTADOR instrument hardware when connecting to the instrument
        /// </summary>
        public bool AutoUpdateDateTime
        {
            get { return autoUpdateDateTime; }
            set { autoUpdateDateTime = value; }
        }

        /// <summary>
        /// For BELDEVIA: Set whether to enable the data port that allow software applications to read instrument data using the IXTADOR protocol.
        /// </summary>
        public bool EnableIxtador61DataPort
        {
            get { return enableIxtador61DataPort; }
            set { enableIxtador61DataPort = value; }
        }
        private bool enableIxtador61DataPort;

        /// <summary>
        /// For BELDEVIA: Force the data port to be port X.  Default will search for all available serial ports and choose the best one.
        /// </summary>
        public bool Ixtador61ManualPortSetting
        {
            get { return ixtador61ManualPortSetting; }
            set { ixtador61ManualPortSetting = value; }
        }
        private bool ixtador61ManualPortSetting;

        /// <summary>
        /// For BELDEVIA: Used when ixtador61ManualPortSetting = true.
        /// </summary>
        public string Ixtador61LastComPort
        {
            get { return ixtador61LastComPort; }
            set { ixtador61LastComPort = value; }
        }
        private string ixtador61LastComPort;

        /// <summary>
        /// For IXTADOR TympStar Pro: Set whether to enable the data port that allow software applications to read instrument data using the IXTADOR protocol.
        /// </summary>
        public bool EnableTympStarDataPort
        {
            get { return enableTympStarDataPort; }
            set { enableTympStarDataPort = value; }
        }
        private bool enableTympStarDataPort;

        /// <summary>
        /// For IXTADOR TympStar Pro: Force the data port to be port X.  Default will search for all available
        /// </summary>
        public bool TympStarManualPortSetting
        {
            get { return tympStarManualPortSetting; }
            set { tympStarManualPortSetting = value; }
        }
        private bool tympStarManualPortSetting;

        /// <summary>
        /// For IXTADOR TympStar Pro: Used when tympStarManualPortSetting = true
        /// </summary>
        public string TympStarLastComPort
        {
            get { return tympStarLastComPort; }
            set { tympStarLastComPort = value; }
        }
        private string tympStarLastComPort;

        /// <summary>
        /// Returns a list of all the supported cultures that this application supports.
        /// </summary>
        [XmlIgnore]
        public List<string> SupportedCultures 
        {
            // Returns a fresh copy, so callers cannot change the shared array.
            get { return supportedCultures.ToList(); }   
        }

        /// <summary>
        /// Loads the configuration file
        /// </summary>
        public static Configuration Load(string path)
        {
            try
            {

                // Stored before the existence check so that Save on a fresh default writes to this
                // path. Static, so the last Load wins.
                xmlPath = path; 
                if (!File.Exists(path))
                {
                    return new Configuration();
                }
                var reader = new StreamReader(path);
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                // Deserializing runs the Version setter, which sets the static version from the
                // file's attribute. A file without the attribute keeps the current value.
                Configuration savedConfiguration = (Configuration) serializer.Deserialize(reader);
                reader.Close();

                // A 1.0 file has its port settings carried over from the registry, and saving then
                // stamps it 1.1.
                if (version == Version10Moniker)
                {
                    savedConfiguration.Ixtador61ManualPortSetting = ConfigurationConverter10To11.FindIfManualSetSerialPort();
                    savedConfiguration.Ixtador61LastComPort = ConfigurationConverter10To11.FindLastSerialPortName();
                    savedConfiguration.Save();
                }

                return savedConfiguration;
            }
            catch (Exception)
            {
                // Any read or parse failure yields default settings instead of an error.
                return new Configuration();
            }
        }


        /// <summary>
        /// Saves the configuration file
        /// </summary>
        public void Save()
        {
            try
            {
                var docXml = new XmlDocument();
                var navigator = docXml.CreateNavigator();
                // Set before serializing so the written Version attribute is always the current
                // moniker.
                version = VersionMoniker;

                if (navigator != null)
                {
                    using (var writer = navigator.AppendChild())
                    {
                        var serializer = new XmlSerializer(typeof(Configuration));
                        serializer.Serialize(writer, this);
                    }
                }
                // Any failure here, including a null path when Load has not run, is swallowed, so
                // Save never throws.
                docXml.Save(xmlPath);
            }
            catch (Exception)
            {

            }
        }
    }


    /// <summary>
    /// Reads the 1.0 port settings from HKCU\SOFTWARE\ValbeLia\GalvoTor.
    /// </summary>
    class ConfigurationConverter10To11
    {

        private const string RegPortNameValueMoniker = "Ixtador61SerialPort";
        private const string RegManualSetSerialPortMoniker = "ManuallySetSerialPort";

        public static bool FindIfManualSetSerialPort()
        {
            var key = GetServiceRegisteryKey();
            try
            {
                object value = key.GetValue(RegManualSetSerialPortMoniker);
                if (value == null)
                    return false;

                bool isManuallySet;
                // Parsing ignores case, e.g. "True" or "false"; an unparseable value leaves
                // isManuallySet false.
                bool.TryParse(value.ToString(), out isManuallySet);
                return isManuallySet;
            }
            finally
            {
                key.Close();
            }
        }

        public static string FindLastSerialPortName()
        {
            var key = GetServiceRegisteryKey();
            try
            {
                object value = key.GetValue(RegPortNameValueMoniker);
                return value == null ? string.Empty : value.ToString();
            }
            finally
            {
                key.Close();
            }
        }
        /// <summary>
        /// Gets the key to the service registry.  If it doesn't exist it will create it.
        /// </summary>
        private static Microsoft.Win32.RegistryKey GetServiceRegisteryKey()
        {
            // Opened writable and created if absent, so reading a legacy value can leave an empty
            // key behind.
            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ValbeLia\GalvoTor", true);

            if (key == null)
            {
                key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ValbeLia\GalvoTor");
                if (key == null)
                {
                    throw new Exception(string.Format("Unable to create registry key '{0}'.", @"SOFTWARE\ValbeLia\GalvoTor"));
                }
            }
            return key;
        }
    
    }

}
