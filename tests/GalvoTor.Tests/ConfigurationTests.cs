/*
 * Checks that Configuration.Load upgrades a version 1.0 XML file by taking the Ixtador61 serial
 * port settings from the current user's registry key and rewriting the file as version 1.1, and
 * that a later Save and Load keep those values. The constructor records both registry values
 * before the test overwrites them. Dispose deletes the temporary file and puts the values back,
 * deleting any that were absent.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Microsoft.Win32;
using ValbeLia.GalvoTor.Settings;
using Xunit;

namespace GalvoTor.Tests
{
    public class ConfigurationTests : IDisposable
    {
        private const string ServiceKey = @"SOFTWARE\ValbeLia\GalvoTor";
        private const string PortValue = "Ixtador61SerialPort";
        private const string ManualValue = "ManuallySetSerialPort";

        /// <summary>
        /// A GUID-named file in the temp folder for each test instance, so runs never share a
        /// configuration file.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        private readonly object previousPort;
        private readonly object previousManual;

        public ConfigurationTests()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(ServiceKey))
            {
                previousPort = key.GetValue(PortValue);
                previousManual = key.GetValue(ManualValue);
            }
        }

        public void Dispose()
        {
            File.Delete(path);
            using (var key = Registry.CurrentUser.CreateSubKey(ServiceKey))
            {
                Restore(key, PortValue, previousPort);
                Restore(key, ManualValue, previousManual);
            }
        }

        /// <summary>
        /// A null previous value means the value did not exist, so it is removed; passing false
        /// keeps DeleteValue from throwing when it is already gone.
        /// </summary>
        private static void Restore(RegistryKey key, string name, object value)
        {
            if (value == null)
            {
                key.DeleteValue(name, false);
            }
            else
            {
                key.SetValue(name, value);
            }
        }

        [Fact]
        public void AVersion10FileTakesTheDataPortFromTheRegistryAndIsSavedAsVersion11()
        {
            File.WriteAllText(path, "<?xml version=\"1.0\"?><Configuration Version=\"1.0\"><Language>de</Language><AutoUpdateDateTime>true</AutoUpdateDateTime></Configuration>");
            using (var key = Registry.CurrentUser.CreateSubKey(ServiceKey))
            {
                key.SetValue(PortValue, "COM7");
                key.SetValue(ManualValue, "True");
            }

            var configuration = Configuration.Load(path);

            Assert.True(configuration.Ixtador61ManualPortSetting);
            Assert.Equal("COM7", configuration.Ixtador61LastComPort);
            Assert.Equal("de", configuration.Language);
            Assert.True(configuration.AutoUpdateDateTime);
            // The file is read straight back with no Save call, so the 1.1 version attribute shows
            // that Load wrote the upgraded file itself.
            var saved = XDocument.Load(path).Root;
            Assert.Equal("1.1", saved.Attribute("Version")?.Value);
            Assert.Equal("de", saved.Element("Language")?.Value);

            // A Save and Load round trip must keep the upgraded Ixtador61 values next to the newly
            // set TympStar port.
            configuration.TympStarLastComPort = "COM8";
            configuration.Save();
            var reloaded = Configuration.Load(path);
            Assert.True(reloaded.Ixtador61ManualPortSetting);
            Assert.Equal("COM7", reloaded.Ixtador61LastComPort);
            Assert.Equal("COM8", reloaded.TympStarLastComPort);
        }
    }
}
