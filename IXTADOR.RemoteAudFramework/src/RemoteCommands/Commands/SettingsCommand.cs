/*
 * Sub-command holding one Name/Value setting pair, which it can write out as XML.
 */
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using System.Xml.Linq;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    using System.Xml.Serialization;

    internal class SettingsCommand : SubCommand
    {
        public string Name
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// Produces a Settings element with Name and Value children; a null value gives an empty
        /// child element.
        /// </summary>
        public XElement ListToXml()
        {
            var xElement = new XElement("Settings");
            xElement.Add(new XElement("Name", this.Name));
            xElement.Add(new XElement("Value", this.Value));
            return xElement;
        }
    }
}
