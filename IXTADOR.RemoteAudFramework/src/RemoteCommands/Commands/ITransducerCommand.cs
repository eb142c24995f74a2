/*
 * Contract for transducer commands that holds a command transducer and a device transducer, with
 * type and routing mapped to XML attributes; type is read-only.
 */
using System.Xml.Serialization;
using IXTADOR.Spirit.Audiometer.Enums;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public interface ITransducerCommand
    {
        Transducer CommandTransducer { get; set; }
        Transducer DeviceTransducer { get; set; }

        [XmlAttribute("type")]
        string type { get; }
        
        [XmlAttribute("routing")]
        string routing { get; set; }
    }
}
