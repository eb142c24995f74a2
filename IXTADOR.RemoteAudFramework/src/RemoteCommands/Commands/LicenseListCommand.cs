/*
 * Builds a License XML element from the device manager: the license serial number, the license
 * code, and one Feature child for each licensed feature.
 */
using System.Linq;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using System.Collections.Generic;
using System.Xml.Linq;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    using System.Xml.Serialization;

    internal class LicenseListCommand : SubCommand
    {
        private IDeviceManager DeviceManager { get; }

        public LicenseListCommand(IDeviceManager manager)
        {
            this.DeviceManager = manager;
        }

        public XElement ListToXml()
        {
            var xElement = new XElement("License");
            xElement.Add(new XAttribute("LicenseNumber", this.DeviceManager.LicenseSerialNumber));
            // Each link in the chain may be null; the code attribute then becomes an empty string.
            xElement.Add(new XAttribute("LicenseCode", this.DeviceManager?.DeviceSource?.AudSpiritILicense?.DeviceLicenseString ?? string.Empty));

            var audFeatureList = this.DeviceManager?.DeviceSource?.AudLicenseFeatures?.ToList();
            audFeatureList = audFeatureList ?? new List<string>();
            // Missing feature lists turn into empty lists, so they add no Feature elements. The
            // basic features come first, followed by the extended ones, all under the same element
            // name.
            foreach (var item in audFeatureList)
            {
                xElement.Add(new XElement("Feature") { Value = item });
            }

            var audeFeatureList = this.DeviceManager?.DeviceSource?.AudExtendedLicenseFeatures?.ToList();
            audeFeatureList = audeFeatureList ?? new List<string>();
            foreach (var item in audeFeatureList)
            {
                xElement.Add(new XElement("Feature") { Value = item });
            }

            return xElement;
        }
    }
}
