/*
 * Root XML object of a remote command, holding its id, the optional settings for each of the two
 * channels, the source document and the parsed sub-commands.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    [XmlRoot("Command", IsNullable = false)]
    public class Command
    {
        public Command()
        {
            // Starts with an empty list, so SubCommandList is never null after construction.
            this.SubCommandList = new List<SubCommand>();
        }

        public XDocument RawCommand { get; set; }

        public bool IsQuery { get; set; }

        [XmlAttribute("id")]
        public int ID { get; set; }

        [XmlElement("Channel1")]
        public ChannelCommand Channel1 { get; set; }

        [XmlElement("Channel2")]
        public ChannelCommand Channel2 { get; set; }

        public List<SubCommand> SubCommandList { get; set; }
    }
}
