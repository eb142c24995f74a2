/*
 * Parses a channel XML element into a ChannelCommand. It reads the level and present attributes
 * first, then hands the Transducer, Signal and FrequencySignal children to helpers that map name
 * strings to device enums through the static dictionaries or an if-chain. Transducer and
 * frequency-signal objects come from factories given the stored device manager, so their concrete
 * type depends on the connected device. Unknown names yield default or UnSet values, while
 * malformed numbers or booleans throw from Convert. The full element XML is kept on the command.
 */
using System;
using IXTADOR.RemoteAudFramework.enums;
using ZALNERO.Common.GeneralHardware.Audiometer;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.Instruments.Common;
using IXTADOR.Spirit.Audiometer.Enums;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    /// <summary>
    /// Builds a ChannelCommand from a Channel1 or Channel2 element.
    /// </summary>
    public class ChannelSubCommandFactory 
    {
        /// <summary>
        /// Names with no entry here fall back to default(SignalType) instead of throwing.
        /// </summary>
        private static readonly Dictionary<string, SignalType> stringToSignalType = new Dictionary<string, SignalType>()
        {
            { "SpeechNoise" , SignalType.Speech },
            { "WhiteNoise" , SignalType.White },
            { "Mic" , SignalType.Mic },
            { "ExternalLeft" , SignalType.ExtL},
            { "ExternalRight" , SignalType.ExtR },
            { "WaveFileLeft" , SignalType.WaveL },
            { "WaveFileRight" , SignalType.WaveR }
        };

        /// <summary>
        /// Item2 is the pulsed flag, so the pulsed names share a SignalType with their steady
        /// counterparts.
        /// </summary>
        private static readonly Dictionary<string, System.Tuple<SignalType, bool>> stringToFrequencySignalType = new Dictionary<string, System.Tuple<SignalType, bool>>()
        {
            { "Tone" , new System.Tuple<SignalType, bool>( SignalType.Tone, false) },
            { "FmTone" , new System.Tuple<SignalType, bool>(SignalType.Fm, false)},
            { "PediatricNoise" , new System.Tuple<SignalType, bool>(SignalType.PediatricNoise, false)},
            { "NarrowBandNoise" , new System.Tuple<SignalType, bool>(SignalType.Narrow, false)},
            { "Pulsed" , new System.Tuple<SignalType, bool>(SignalType.Tone, true) },
            { "FM-Pulsed" , new System.Tuple<SignalType, bool>(SignalType.Fm, true)},
            { "PN-Pulsed" , new System.Tuple<SignalType, bool>(SignalType.PediatricNoise, true)},
        };

        /// <summary>
        /// Held only to pass to the transducer and frequency-signal factories.
        /// </summary>
        private readonly IDeviceManager deviceManager;

        public ChannelSubCommandFactory(IDeviceManager manager)
        {
            this.deviceManager = manager;
        }

        public SubCommand CreateSubCommand(XElement element)
        {
            // Only the exact name "Channel1" selects Channel1; any other element name, such as
            // "Channel3", falls through to Channel2.
            var command = new ChannelCommand()
            {
                Channel = element.Name.ToString().Equals("Channel1") ? Channel.Channel1 : Channel.Channel2,
                CommandXml = element.ToString()
            };

            if (element.HasAttributes)
            {
                foreach (var attribute in element.Attributes().ToList())
                {
                    // Names are compared through XName.ToString, so a namespaced attribute reads
                    // as "{ns}level" and is ignored, as are all unrecognised attributes.
                    if (attribute.Name.ToString().Equals("level"))
                    {
                        // Throws on a non-numeric level. If the attribute is absent, level stays
                        // UnsetLevel.
                        command.level = Convert.ToInt32(attribute.Value);
                    }
                    else if (attribute.Name.ToString().Equals("present"))
                    {
                        // Convert.ToBoolean accepts "true" or "False" in any case, but "1" or
                        // "yes" throw a FormatException.
                        command.present = Convert.ToBoolean(attribute.Value);
                    }
                }
            }

            if (element.HasElements)
            {
                foreach (var child in element.Elements().ToList())
                {
                    // Children without attributes are skipped entirely.
                    if (child.HasAttributes)
                    {
                        // Each match overwrites the previous value, so with two Transducer
                        // children the later one wins.
                        if (child.Name.ToString().Equals("Transducer"))
                        {
                            command.Transducer = this.CreateTransducer(child);
                        }
                        else if (child.Name.ToString().Equals("Signal"))
                        {
                            command.Signal = this.CreateSignal(child);
                        }
                        else if (child.Name.ToString().Equals("FrequencySignal"))
                        {
                            command.FrequencySignal = this.CreateFrequency(child);
                        }
                    }
                }
            }

            return command;
        }

        private Signal CreateSignal(XElement ele)
        {
            // Uses whichever attribute comes first, whatever its name; <Signal type="WhiteNoise"/>
            // gives White, but an earlier unrelated attribute would be looked up instead.
            // FirstAttribute is not null here because the caller checks HasAttributes.
            return new Signal()
            {
                SignalType = this.GetSignalType(ele.FirstAttribute.Value)
            };
        }

        private ITransducerCommand CreateTransducer(XElement ele)
        {
            // Transducer implementation chosen by the factory from the device manager.
            var transCommand = TransducerCommandFactory.CreateTransducerCommand(this.deviceManager);

            foreach (XAttribute attribute in ele.Attributes().ToList())
            {
                if (attribute.Name.ToString().Equals("type"))
                {
                    // Unlike the signal lookup, this needs the attribute to be named "type", not
                    // merely to come first.
                    transCommand.CommandTransducer = this.GetTransducer(attribute.Value);
                }
                else
                {
                    // Every attribute other than "type" is treated as routing, so with several
                    // such attributes the last one in document order is kept.
                    transCommand.routing = attribute.Value;
                }
            }

            return transCommand;
        }

        private IFrequencySignal CreateFrequency(XElement ele)
        {
            var freqCommand = FrequencySignalCommandFactory.CreateFrequencySignal(this.deviceManager);

            foreach (XAttribute attribute in ele.Attributes().ToList())
            {
                if (attribute.Name.ToString().Equals("type"))
                {
                    var type = this.GetFrequencySignalType(attribute.Value);
                    // Example: "FM-Pulsed" sets Signal to Fm and IsPulsed to true, while "FmTone"
                    // sets Fm with IsPulsed false.
                    freqCommand.Signal = type.Item1;
                    freqCommand.IsPulsed = type.Item2;
                }
                else
                {
                    // Any attribute other than "type" is read as the frequency: frequency="1000"
                    // gives 1000, while "1k" throws a FormatException.
                    freqCommand.frequency = Convert.ToInt32(attribute.Value);
                }
            }

            return freqCommand;
        }

        private SignalType GetSignalType(string type)
        {
            
            // The default string comparer is used, so the lookup is case-sensitive and
            // "whitenoise" falls back to the default value.
            if (!stringToSignalType.ContainsKey(type))
            {
                return default(SignalType);
            }

            return stringToSignalType[type];
        }

        private Tuple<SignalType, bool> GetFrequencySignalType(string type)
        {
            if (!stringToFrequencySignalType.ContainsKey(type))
            {
                // An unknown name gets a new tuple holding the default type and not pulsed; known
                // names return the shared static tuple.
                return new Tuple<SignalType, bool>(default(SignalType), false);
            }

            return stringToFrequencySignalType[type];
        }

        /// <summary>
        /// Unknown names give Transducer.UnSet. The match is exact and case-sensitive.
        /// </summary>
        private Transducer GetTransducer(string type)
        {
            // Stays UnSet unless one of the exact strings below matches.
            var transducer = Transducer.UnSet;

            if (type.Equals("Phone"))
            {
                transducer = Transducer.AC;
            }
            else if (type.Equals("Bone-Forehead"))
            {
                transducer = Transducer.BF;
            }
            else if (type.Equals("Bone-Mastoid"))
            {
                transducer = Transducer.BC;
            }
            else if (type.Equals("Insert"))
            {
                transducer = Transducer.Insert;
            }
            else if (type.Equals("High Frequency Phone"))
            {
                transducer = Transducer.HPF;
            }
            else if (type.Equals("Speaker"))
            {
                transducer = Transducer.Speaker;
            }

            return transducer;
        }
    }
}
