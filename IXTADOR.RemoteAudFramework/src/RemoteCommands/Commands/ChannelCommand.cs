/*
 * Holds the settings for one output channel of a command: channel, presence, level, output limits,
 * transducer, signal and frequency signal. The Xml attributes map these members to attributes and
 * child elements of the command XML.
 */
using System.Xml.Serialization;
using IXTADOR.RemoteAudFramework.enums;
using IXTADOR.RemoteAudFramework.Models;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;
using IXTADOR.Spirit.Audiometer.Enums;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public class ChannelCommand : SubCommand
    {
        /// <summary>
        /// Sentinel for "no level given"; the constructor sets level to it, so a value left unset
        /// can be told apart from a real level.
        /// </summary>
        public const int UnsetLevel = -32768;

        public ChannelCommand()
        {
            level = UnsetLevel;
        }

        public Channel Channel { get; set; }

        public bool AllowEff { get; set; }

        /// <summary>
        /// Nullable, so it can hold true, false or no value at all.
        /// </summary>
        [XmlAttribute("present")]
        public bool? present { get; set; }

        /// <summary>
        /// Holds UnsetLevel until something assigns a level.
        /// </summary>
        [XmlAttribute("level")]
        public int level { get; set; }

        [XmlAttribute("MaxLevelOut")]
        public int MaxLevelOut { get; set; }

        [XmlAttribute("UsingEffFilterOut")]
        public bool UsingEffFilterOut { get; set; }

        [XmlElement("Transducer")]
        public ITransducerCommand Transducer { get; set; }

        [XmlElement("Signal")]
        public Signal Signal { get; set; }

        [XmlElement("FrequencySignal")]
        public IFrequencySignal FrequencySignal { get; set; }
    }
}
