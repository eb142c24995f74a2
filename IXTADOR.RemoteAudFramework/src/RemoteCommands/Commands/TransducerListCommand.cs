/*
 * Collects transducers and serializes them as a TransducerList element. The instrument id and the
 * high-frequency calibration flag are read once in the constructor, so later changes on the device
 * manager do not affect what AddTransducer stores. ListToXml emits the entries in the order they
 * were added, duplicates included.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using ValbeLia.Instruments.Common;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;
using IXTADOR.Spirit.Audiometer.Enums;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    /// <summary>
    /// Collects the transducers to list, reporting AC as HPF on an AudVred that is high-frequency
    /// calibrated.
    /// </summary>
    internal class TransducerListCommand : SubCommand
    {
        private int instrument;
        private bool hasHF;
        private List<Transducer> transducerList = new List<Transducer>();

        public TransducerListCommand(IDeviceManager manager)
        {
            this.instrument = manager.DeviceSource.DeviceInformation.Instrument;
            this.hasHF = manager.IsHighFreqCalibrated;
        }

        public void AddTransducer(Transducer transducer)
        {
            if (instrument == Instrument.AudVred)
            {
                // Example: on a calibrated AudVred, adding AC then BC stores HPF then BC; without
                // calibration it stores AC then BC.
                if (transducer == Transducer.AC && hasHF)
                {
                    transducerList.Add(Transducer.HPF);
                    return;
                }

                transducerList.Add(transducer);
                
            }
            else
            {
                transducerList.Add(transducer);
            }
        }

        /// <summary>
        /// Each transducer becomes a Transducer element holding its command-side name.
        /// </summary>
        public XElement ListToXml()
        {
            var xml = new XElement("TransducerList");
            foreach (var trans in transducerList)
            {
                // Conversion to the XML name is left to DeviceToCommandConverters.
                xml.Add(new XElement("Transducer") { Value = DeviceToCommandConverters.TransducerToXmlCommandTransducer(trans) });
            }

            return xml;
        }
    }
}
