/*
 * Builds a Command from an incoming XML document by walking every descendant element in document
 * order. Each recognised element name becomes a sub command appended to SubCommandList, so sub
 * commands keep the document's order. Channel, wave-file and patient elements go to their own
 * factories, and the rest are built inline from attributes. Unrecognised names are ignored, and a
 * Query or SpeakerLeftRight element marks the whole command as a query.
 */
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using System;
using System.Linq;
using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    public class CommandFactory
    {
        private readonly ChannelSubCommandFactory channelFactory;
        private readonly WaveFileSubCommandFactory waveFileFactory;
        private readonly PatientCommandFactory patientFactory;

        /// <summary>
        /// Only the channel factory needs the device manager; the other factories take no state.
        /// </summary>
        public CommandFactory(IDeviceManager manager)
        {
            channelFactory = new ChannelSubCommandFactory(manager);
            waveFileFactory = new WaveFileSubCommandFactory();
            patientFactory = new PatientCommandFactory();
        }

        public Command CreateCommand(XDocument document)
        {
            var command = new Command { RawCommand = document };

            // Descendants visits elements at any depth. A recognised name nested inside another
            // recognised element therefore yields its own sub command, while children with other
            // names, such as those inside a Patient element, are skipped here.
            foreach (var element in document.Descendants())
            {
                if (element.Name.ToString().Equals("Command"))
                {

                    if (element.HasAttributes)
                    {
                        // The first attribute is taken whatever its name, and Convert.ToInt32
                        // throws FormatException on non-numeric text. A later Command element
                        // overwrites the ID.
                        command.ID = Convert.ToInt32(element.FirstAttribute.Value);
                    }

                }

                else if (element.Name.ToString().Equals("Channel1") || element.Name.ToString().Equals("Channel2"))
                {
                    command.SubCommandList.Add(channelFactory.CreateSubCommand(element));

                }

                else if (element.Name.ToString().Equals("WaveFile"))
                {
                    command.SubCommandList.Add(waveFileFactory.CreateSubCommand(element));

                } 
                else if (element.Name.ToString().Equals("Patient"))
                {
                    command.SubCommandList.Add(patientFactory.CreateSubCommand(element));

                }

                else if (element.Name.ToString().Equals("Setting"))
                {
                    var settingsCommand = new SettingsCommand { CommandXml = element.ToString() };
                    // Both the name and value attributes are required: Attribute returns null when
                    // one is missing, and reading Value then throws.
                    settingsCommand.Name = element.Attribute("name").Value;
                    settingsCommand.Value = element.Attribute("value").Value;
                    command.SubCommandList.Add(settingsCommand);
                }

                else if (element.Name.ToString().Equals("SpeechFilter"))
                {
                    var speechFIlterCommand = new SpeechFilterCommand { CommandXml = element.ToString() };
                    if (element.HasAttributes)
                    {
                        // Convert.ToBoolean accepts only true or false, ignoring case, and throws
                        // FormatException for any other text.
                        speechFIlterCommand.AllowEFF = Convert.ToBoolean(element.FirstAttribute.Value);
                    }
                    
                    command.SubCommandList.Add(speechFIlterCommand);
                }

                else if (element.Name.ToString().Equals("Delay"))
                {
                    var delay = new Delay { CommandXml = element.ToString() };
                    if (element.HasAttributes)
                    {
                        delay.DelayTime = Convert.ToInt32(element.FirstAttribute.Value);
                    }

                    command.SubCommandList.Add(delay);
                }

                else if (element.Name.ToString().Equals("Query"))
                {
                    var queryCommand = new QueryCommand { CommandXml = element.ToString() };
                    command.IsQuery = true;
                    if (element.HasAttributes)
                    {
                        // Enum.Parse matches names case-sensitively, also accepts numeric strings,
                        // and throws ArgumentException for an unknown name.
                        queryCommand.Query = (QueryType)Enum.Parse(typeof(QueryType), element.FirstAttribute.Value);
                    }

                    command.SubCommandList.Add(queryCommand);
                }

                else if (element.Name.ToString().Equals("SpeakerLeftRight"))
                {
                    var speakerLeftRightCommand = new SpeakerLeftRightCommand { CommandXml = element.ToString() };
                    command.IsQuery = true;

                    if (element.HasAttributes)
                    {

                        // Attributes are matched by exact name, so their order does not matter and
                        // any other attributes are ignored.
                        foreach (var attribute in element.Attributes().ToList())
                        {
                            
                            if (attribute.Name.ToString().Equals("channel1"))
                            {
                                speakerLeftRightCommand.Channel1Map = attribute.Value;
                            }

                            else if (attribute.Name.ToString().Equals("channel2"))
                            {
                                speakerLeftRightCommand.Channel2Map = attribute.Value;
                            }
                        }
                    }

                    command.SubCommandList.Add(speakerLeftRightCommand);
                }

                else if (element.Name.ToString().Equals("WriteToDeviceLog"))
                {
                    var writeToDeviceLogCommand = new WriteToDeviceLogCommand();
                    // Value is the concatenated text of this element and all its descendants.
                    writeToDeviceLogCommand.Content = element.Value;
                    command.SubCommandList.Add(writeToDeviceLogCommand);
                }
            }

            return command;
        }
    }
}
