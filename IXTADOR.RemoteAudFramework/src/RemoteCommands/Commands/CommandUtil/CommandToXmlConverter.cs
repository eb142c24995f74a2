/*
 * Serialises a Command back to an XML string: a root Command element with an id attribute and one
 * child per sub command, in list order. CreateSubCommandResponse picks the writer by the sub
 * command's runtime type and returns null for types it does not handle. XContainer.Add ignores
 * null content, so such sub commands are left out of the output. Transducer, license and settings
 * lists build their own elements through ListToXml.
 */
using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    internal class CommandToXmlConverter
    {
        public string ConvertCommandToXml(Command command)
        {
            // XDocument.ToString writes no XML declaration, so the result starts with the Command
            // element.
            var doc = new XDocument();
            XElement commandElement = new XElement("Command");
            XAttribute attribute = new XAttribute("id", command.ID);


            commandElement.Add(attribute);

            foreach (var element in command.SubCommandList)
            {
                commandElement.Add(CreateSubCommandResponse(element));
            }

            doc.Add(commandElement);
            return doc.ToString();
        }

        private XElement CreateSubCommandResponse(SubCommand sub)
        {
            // The checks run in this order, and the first matching type wins.
            if (sub is ChannelCommand)
            {
                return CreateChannelCommandResponse(sub as ChannelCommand);
            }

            if (sub is PatientCommand)
            {
                return CreatePatientCommandResponse(sub as PatientCommand);
            }

            if (sub is TransducerListCommand)
            {
                return CreateTransducerListCommandResponse(sub as TransducerListCommand);
            }

            if (sub is SpeechFilterCommand)
            {
                return CreateSpeechFilterCommandResponse(sub as SpeechFilterCommand);
            }

            if (sub is SpeakerLeftRightCommand)
            {
                return CreateSpeakLeftRightCommand(sub as SpeakerLeftRightCommand);
            }

            if (sub is WaveFile)
            {
                return CreateWaveFile(sub as WaveFile);
            }

            if (sub is LicenseListCommand)
            {
                return CreateLicenseListCommandResponse(sub as LicenseListCommand);
            }

            if (sub is SettingsCommand)
            {
                return (sub as SettingsCommand).ListToXml();
            }

            return null;
        }

        private XElement CreateWaveFile(WaveFile waveFile)
        {
            var element = new XElement("WaveFile");
            // The XAttribute constructor throws ArgumentNullException on a null value, so cd,
            // wordList and word must all be set.
            element.Add(new XAttribute("cd", waveFile.cd));
            element.Add(new XAttribute("wordList", waveFile.wordList));
            element.Add(new XAttribute("word", waveFile.word));

            return element;
        }

        private XElement CreateSpeakLeftRightCommand(SpeakerLeftRightCommand speakerLeftRightCommand)
        {
            var element = new XElement("SpeakerLeftRight");
            element.Add(new XAttribute("channel1", speakerLeftRightCommand.Channel1Map));
            element.Add(new XAttribute("channel2", speakerLeftRightCommand.Channel2Map));

            return element;
        }

        private XElement CreateSpeechFilterCommandResponse(SpeechFilterCommand speechFilterCommand)
        {
            var element = new XElement("SpeechFilter");
            element.Add(new XAttribute("AllowEFF", speechFilterCommand.AllowEFF));
            return element;
        }

        private XElement CreateTransducerListCommandResponse(TransducerListCommand transducerListCommand)
        {
            return transducerListCommand.ListToXml();
        }

        private XElement CreateLicenseListCommandResponse(LicenseListCommand licenseListCommand)
        {
            return licenseListCommand.ListToXml();
        }

        /// <summary>
        /// Setting XElement.Value to null throws ArgumentNullException, so every patient field must
        /// be non-null before conversion.
        /// </summary>
        private XElement CreatePatientCommandResponse(PatientCommand patientCommand)
        {
            var element = new XElement("Patient");
            element.Add(new XElement("FirstName") {Value = patientCommand.FirstName});
            element.Add(new XElement("LastName") {Value = patientCommand.LastName});
            element.Add(new XElement("Id"){Value = patientCommand.Id});
            element.Add(new XElement("Gender"){Value = patientCommand.Gender});
            element.Add(new XElement("DateOfBirth"){Value = patientCommand.DateOfBirth});
            element.Add(new XElement("Guid"){Value = patientCommand.Guid});

            return element;
        }

        private XElement CreateChannelCommandResponse(ChannelCommand channelCmd)
        {
            var element = new XElement(channelCmd.Channel.ToString());
            element.Add(new XAttribute("level", channelCmd.level));
            // A null present value is written as false.
            element.Add(new XAttribute("present", channelCmd.present ?? false));
            element.Add(new XAttribute("MaxLevelOut", channelCmd.MaxLevelOut));
            // UsingEffFilterOut appears only when the command allows the filter, so readers must
            // treat it as optional.
            if (channelCmd.AllowEff)
            {
                element.Add(new XAttribute("UsingEffFilterOut", channelCmd.UsingEffFilterOut)); 
            }
            
            var transducer = new XElement("Transducer");
            transducer.Add(new XAttribute("type", channelCmd.Transducer.type));
            transducer.Add(new XAttribute("routing", channelCmd.Transducer.routing));
            element.Add(transducer);

            // The FrequencySignal and Signal children are written only when set. The frequency
            // signal's type text also depends on IsPulsed; for example, Tone with pulsing becomes
            // "Pulsed".
            if (channelCmd.FrequencySignal != null)
            {
                var frequencySignal = new XElement("FrequencySignal");
                    frequencySignal.Add(new XAttribute("type", DeviceToCommandConverters.FrequencySignalTypeToXmlCommandSignal(channelCmd.FrequencySignal.Signal,channelCmd.FrequencySignal.IsPulsed)));
                    frequencySignal.Add(new XAttribute("frequency", channelCmd.FrequencySignal.frequency));
                element.Add(frequencySignal);
            }

            if (channelCmd.Signal != null)
            {
                var signal = new XElement("Signal");
                signal.Add(new XAttribute("type", DeviceToCommandConverters.SignalTypeToXmlCommandSignal(channelCmd.Signal.SignalType)));
                element.Add(signal);
            }

            return element;
        }
    }
}
