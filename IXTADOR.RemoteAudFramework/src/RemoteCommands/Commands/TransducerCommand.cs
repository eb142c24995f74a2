/*
 * Transducer sub-command where the command-side and device-side values are always equal and the
 * XML type text is derived from them.
 */
using IXTADOR.Spirit.Audiometer.Enums;
using System.Xml.Serialization;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public class TransducerCommand : SubCommand, ITransducerCommand
    {
        public TransducerCommand()
        {
            // Both values start as UnSet, and the text fields start as "undefined" until a
            // transducer is assigned.
            this.deviceTransducer = this.commandTransducer = Transducer.UnSet;
            this.type = "undefined";
            this.routing = "undefined";
        }

        private Transducer commandTransducer;
        private Transducer deviceTransducer;

        public Transducer CommandTransducer
        {
            get => this.commandTransducer;

            // Each setter writes both fields and the type text, so the three never disagree.
            set
            {
                this.commandTransducer = value;
                this.deviceTransducer = value;
                this.type = DeviceToCommandConverters.TransducerToXmlCommandTransducer(value);
            }
        }

        public Transducer DeviceTransducer
        {
            get => this.deviceTransducer;
            set
            {
                this.deviceTransducer = value;
                this.commandTransducer = value;
                this.type = DeviceToCommandConverters.TransducerToXmlCommandTransducer(value);
            }
        }

        /// <summary>
        /// Has a private setter and is only updated by the transducer setters.
        /// </summary>
        [XmlAttribute("type")]
        public string type
        {
            get; private set;
        }

        [XmlAttribute("routing")]
        public string routing
        {
            get; set;
        }
    }
}
