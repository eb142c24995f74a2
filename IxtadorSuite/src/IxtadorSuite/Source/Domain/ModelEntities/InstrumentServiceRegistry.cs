/*
 * Reads the service's key and its named values under HKEY_LOCAL_MACHINE. The default constructor
 * uses the constant key path and value names, while the other constructor takes any names. The
 * existence checks and value getters each open the key afresh. They report problems by returning
 * false, an empty string or null, logging the exception rather than throwing. GetInstallPathValue
 * supplies the directory that InstrumentServiceFileSystem checks.
 */
using System;
using Microsoft.Win32;
using NLog;

namespace ValbeLia.IxtadorSuite.Source.Domain.ModelEntities
{
    /// <summary>
    /// GalvoTor OS Registry information.
    /// </summary>
    public class InstrumentServiceRegistry
    {
        public InstrumentServiceRegistry()
        {
            instrumentServiceKey = InstrumentServiceKey;
            installPathValueName = InstallPathValueName;
            productCodeValueName = ProductCodeValueName;
            standaloneValueName = StandaloneValueName;
            versionValueName = VersionValueName;
        }

        /// <summary>
        /// Arguments are stored without checks. A null key name makes OpenSubKey throw
        /// ArgumentNullException, which the checks and getters below turn into false, an empty
        /// string or null.
        /// </summary>
        public InstrumentServiceRegistry(string instrumentServiceKey, string installPathValueName,
            string productCodeValueName, string standaloneValueName, string versionValueName)
        {
            this.instrumentServiceKey = instrumentServiceKey;
            this.installPathValueName = installPathValueName;
            this.productCodeValueName = productCodeValueName;
            this.standaloneValueName = standaloneValueName;
            this.versionValueName = versionValueName;
        }

        public string InstrumentServiceKeyName
        {
            get { return instrumentServiceKey; }
        }

        public string InstallPathKeyValueName
        {
            get { return installPathValueName; }
        }

        public string ProductCodeKeyValueName
        {
            get { return productCodeValueName; }
        }

        public string StandaloneKeyValueName
        {
            get { return standaloneValueName; }
        }

        public string VersionKeyValueName
        {
            get { return versionValueName; }
        }

        public bool InstrumentServiceKeyExists()
        {
            return RegistryKeyExists(instrumentServiceKey);
        }

        /// <summary>
        /// Value-name checks look the name up inside the service key, not as a key of its own.
        /// </summary>
        public bool InstallPathValueNameExists()
        {
            return RegistryValueNameExists(installPathValueName);
        }

        public bool ProductCodeValueNameExists()
        {
            return RegistryValueNameExists(productCodeValueName);
        }

        public bool StandaloneValueNameExists()
        {
            return RegistryValueNameExists(standaloneValueName);
        }

        public bool VersionValueNameExists()
        {
            return RegistryValueNameExists(versionValueName);
        }

        /// <summary>
        /// Only the three listed exceptions are caught and turned into false; any other exception
        /// from OpenSubKey reaches the caller.
        /// </summary>
        private static bool RegistryKeyExists(string registryKey)
        {
            try
            {
                return Registry.LocalMachine.OpenSubKey(registryKey) != null;
            }
            catch (ArgumentNullException e)
            {
                Logger.Info("RegistryKeyExists threw the exception: " + e.Message);
            }
            catch (ObjectDisposedException e)
            {
                Logger.Info("RegistryKeyExists threw the exception: " + e.Message);
            }
            catch (System.Security.SecurityException e)
            {
                Logger.Info("RegistryKeyExists threw the exception: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// The key is opened once inside InstrumentServiceKeyExists and again here. A value counts
        /// as existing whatever its type, since only a null from GetValue means missing.
        /// </summary>
        private bool RegistryValueNameExists(string valueName)
        {
            if (!InstrumentServiceKeyExists())
            {
                return false;
            }

            try
            {

                var key = Registry.LocalMachine.OpenSubKey(instrumentServiceKey);
                return (key != null && key.GetValue(valueName) != null);
            }
            catch (Exception e)
            {
                Logger.Info("RegistryValueNameExists threw the exception: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Empty string when the key or value is missing or the value is not stored as a string.
        /// </summary>
        public string GetInstallPathValue()
        {
            return GetStringValue(instrumentServiceKey, installPathValueName);
        }

        public string GetProductCodeValue()
        {
            return GetStringValue(instrumentServiceKey, productCodeValueName);
        }

        /// <summary>
        /// The as Int32? cast keeps only values that come back as int, such as a DWORD. A DWORD of
        /// 1 gives 1, while a string value "1" gives null, as does a missing key or value.
        /// </summary>
        public Int32? GetStandaloneValue()
        {
            return GetDwordValue(instrumentServiceKey, standaloneValueName);
        }

        public string GetVersionValue()
        {
            return GetStringValue(instrumentServiceKey, versionValueName);
        }

        /// <summary>
        /// installPath holds the subkey path under HKEY_LOCAL_MACHINE, not a directory; every
        /// failure path returns string.Empty, so callers never get null.
        /// </summary>
        private static string GetStringValue(string installPath, string valueName)
        {
            try
            {
                var registryRoot = Registry.LocalMachine.OpenSubKey(installPath);
                if (registryRoot == null)
                {
                    return string.Empty;
                }
                return registryRoot.GetValue(valueName) as string ?? string.Empty;
            }
            catch (Exception e)
            {
                Logger.Info("GetStringValue threw the exception: " + e.Message);
                return string.Empty;
            }
        }

        private static Int32? GetDwordValue(string installPath, string valueName)
        {
            try
            {
                var registryRoot = Registry.LocalMachine.OpenSubKey(installPath);
                if (registryRoot == null)
                {
                    return null;
                }

                return registryRoot.GetValue(valueName) as Int32?;
            }
            catch (Exception e)
            {
                Logger.Info("GetStringValue threw the exception: " + e.Message);
                return null;
            }
        }
        
        /// <summary>
        /// WOW6432Node is the 32-bit registry view on 64-bit Windows, so this path addresses the
        /// key that a 32-bit installer writes there.
        /// </summary>
        private const string InstrumentServiceKey = @"SOFTWARE\WOW6432Node\ValbeLia\GalvoTor";
        private const string InstallPathValueName = "InstallPath";
        private const string ProductCodeValueName = "ProductCode";
        private const string StandaloneValueName = "Standalone";
        private const string VersionValueName = "Version";

        /// <summary>
        /// Set once in a constructor and read by the Exists and Get methods.
        /// </summary>
        private readonly string instrumentServiceKey;
        private readonly string installPathValueName;
        private readonly string productCodeValueName;
        private readonly string standaloneValueName;
        private readonly string versionValueName;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
