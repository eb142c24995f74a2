/*
 * Transducer sub-command that keeps a command-side and a device-side Transducer value, together
 * with their XML type text. Transducer HPF on the command side maps to AC on the device side, and
 * when isHighFreqCalibrated is true, AC on the device side maps back to HPF.
 */
using IXTADOR.Spirit.Audiometer.Enums;
using System.Xml.Serialization;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    internal class PelloTransducer : SubCommand, ITransducerCommand
    {
        private bool translateToHFphone;

        private Transducer deviceTransducer;
        private Transducer commandTransducer;

        public PelloTransducer(bool isHighFreqCalibrated)
        {
            this.translateToHFphone = isHighFreqCalibrated;
            this.commandTransducer = this.deviceTransducer = Transducer.UnSet;
            this.type = "undefined";
            this.routing = "undefined";
        }
        
        public Transducer CommandTransducer
        {
            get
            {
                return this.commandTransducer;
            }

            set
            {
                this.commandTransducer = value;
                // HPF is sent to the device as AC; every other value passes through unchanged.
                this.deviceTransducer = value == Transducer.HPF ? Transducer.AC : value;
                this.type = DeviceToCommandConverters.TransducerToXmlCommandTransducer(value);
            }
        }

        public Transducer DeviceTransducer
        {
            get
            {
                return this.deviceTransducer;
            }

            set
            {
                this.deviceTransducer = value;
                // With the flag set, a device AC reads back as HPF, so setting CommandTransducer
                // to HPF and then DeviceTransducer to AC round-trips. Without the flag, AC stays
                // AC.
                if (value == Transducer.AC && translateToHFphone)
                {
                    this.commandTransducer = Transducer.HPF;
                    this.type = DeviceToCommandConverters.TransducerToXmlCommandTransducer(commandTransducer);
                    return;
                }

                this.commandTransducer = value;
                this.type = DeviceToCommandConverters.TransducerToXmlCommandTransducer(value);
            }
        }

        /// <summary>
        /// Has a private setter, so it only changes through the two transducer setters and stays in
        /// step with CommandTransducer.
        /// </summary>
        [XmlAttribute("type")]
        public string type { get; private set; }

        [XmlAttribute("routing")]
        public string routing { get; set; }
    }
}
