/*
 * Runs remote audiometry commands against a RemoteInstrument and checks the outcome. Each command
 * is a set of XML sub-command fragments under a numeric command id. The checks cover the code
 * returned when a command is queued or run, the state later reported for a command id, and either
 * the audiometer's channel settings or the XML reply to Query sub-commands. Queue returns 3 when
 * the schema refuses a command and 0 when it accepts it. Run returns the command's resulting
 * state, 0 or a CommandError value. Each test builds its own instrument in a using block, so it is
 * disposed even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using IXTADOR.RemoteAudFramework.RemoteCommands;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;
using ValbeLia.Instruments.Common;
using Xunit;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using Channel = IXTADOR.RemoteAudFramework.enums.Channel;
using Transducer = IXTADOR.Spirit.Audiometer.Enums.Transducer;

namespace IXTADOR.RemoteAudFramework.Tests
{
    public class RemoteAudiometryTests
    {
        /// <summary>
        /// A channel 1 command used by two tests: level 40, presented, a phone routed right, and a
        /// 2000 Hz tone.
        /// </summary>
        private const string ToneRight2000 =
            "<Channel1 level='40' present='true'><Transducer type='Phone' routing='Right'/>" +
            "<FrequencySignal type='Tone' frequency='2000'/></Channel1>";

        [Fact]
        public void AValidChannelCommandRunsOnTheAudiometerAndItsStateIsPublished()
        {
            using (var instrument = new RemoteInstrument())
            {
                // Building the instrument puts it under PC control and starts the audiometer.
                Assert.Equal(PcControlMode.PcControlled, instrument.Control.PcControlMode);
                Assert.True(instrument.Audiometer.Running);

                Assert.Equal((int)CommandState.Passed, instrument.Run(7, ToneRight2000));

                var channel = instrument.Audiometer.Ch1;
                // The Phone transducer is driven through the TDH output, and present='true' turns
                // the tone switch on.
                Assert.Equal(OutputTransducer.TDH, channel.Hw1.Output);
                Assert.Equal(SignalType.Tone, channel.SignalType);
                Assert.Equal(2000, channel.Frequency);
                Assert.Equal(40, channel.Level);
                Assert.True(channel.ToneSwitch);
            }
        }

        [Fact]
        public void ACommandTheSchemaRefusesIsNotQueuedAndOneTheInstrumentRefusesReportsItsError()
        {
            using (var instrument = new RemoteInstrument())
            {
                // Both are refused before they are queued: Channel3 is not a known element and the
                // delay time is not a number.
                Assert.Equal(3, instrument.Queue(1, "<Channel3 level='40'/>"));
                Assert.Equal(3, instrument.Queue(2, "<Delay time='soon'/>"));

                // Each refusal leaves the channel as it was.
                Assert.Equal((int)CommandError.InvalidLevel, instrument.Run(3, "<Channel1 level='115'/>"));
                // A 12000 Hz tone is refused as a frequency, the Insert transducer because it is
                // not calibrated, and a non-numeric WaveFileTimeout value as a format error.
                Assert.Equal((int)CommandError.FrequencyInvalid, instrument.Run(4, "<Channel1><FrequencySignal type='Tone' frequency='12000'/></Channel1>"));
                Assert.Equal((int)CommandError.TransducerNotCalibrated, instrument.Run(5, "<Channel1><Transducer type='Insert' routing='Left'/></Channel1>"));
                Assert.Equal((int)CommandError.SettingInvalidFormat, instrument.Run(6, "<Setting name='WaveFileTimeout' value='soon'/>"));
                // These are the values the instrument starts with, unchanged after the four
                // refusals.
                Assert.Equal(0, instrument.Audiometer.Ch1.Level);
                Assert.Equal(1000, instrument.Audiometer.Ch1.Frequency);
                Assert.Equal(OutputTransducer.HpLeft, instrument.Audiometer.Ch1.Hw1.Output);

                // The commands queued behind a failed one are dropped with state 2.
                Assert.Equal(0, instrument.Queue(10, "<Delay time='300'/><Channel1 level='115'/>"));
                Assert.Equal(0, instrument.Queue(11, "<Channel1 level='30'/>"));
                Assert.Equal((int)CommandError.InvalidLevel, instrument.StateOf(10));
                Assert.Equal(2, instrument.StateOf(11));
                Assert.Equal(0, instrument.Audiometer.Ch1.Level);
            }
        }

        [Fact]
        public void EachSubCommandKindParsesIntoItsCommandObject()
        {
            using (var instrument = new RemoteInstrument())
            {
                // The factory parses the whole Command element without running it. Sub-commands
                // keep their document order, giving ten entries for the ten child elements.
                // IsQuery is true for this command, which contains a Query element.
                var command = new CommandFactory(instrument.Manager).CreateCommand(XDocument.Parse(
                    "<Command id='5'>" +
                    "<Channel2 level='30' present='false'><Transducer type='Bone-Mastoid' routing='Left'/>" +
                    "<FrequencySignal type='FM-Pulsed' frequency='500'/></Channel2>" +
                    "<Channel1><Signal type='WhiteNoise'/></Channel1>" +
                    "<WaveFile cd='CD1' wordList='L1' word='W12'/>" +
                    "<Patient><FirstName>Ann</FirstName><Id>7</Id></Patient>" +
                    "<Setting name='WaveFileTimeout' value='500'/>" +
                    "<SpeechFilter AllowEFF='true'/>" +
                    "<Delay time='250'/>" +
                    "<Query type='Channel2'/>" +
                    "<SpeakerLeftRight channel1='1200' channel2='0034'/>" +
                    "<WriteToDeviceLog>remote start</WriteToDeviceLog>" +
                    "</Command>"));

                Assert.Equal(5, command.ID);
                Assert.True(command.IsQuery);
                var parts = command.SubCommandList;
                Assert.Equal(10, parts.Count);

                var channel2 = Assert.IsType<ChannelCommand>(parts[0]);
                Assert.Equal(Channel.Channel2, channel2.Channel);
                Assert.Equal(30, channel2.level);
                Assert.False(channel2.present);
                // Bone-Mastoid maps to the BC transducer, and FM-Pulsed maps to an FM tone with
                // pulsing on.
                Assert.Equal(Transducer.BC, channel2.Transducer.CommandTransducer);
                Assert.Equal("Left", channel2.Transducer.routing);
                Assert.Equal(SignalType.FmTone, channel2.FrequencySignal.Signal);
                Assert.True(channel2.FrequencySignal.IsPulsed);
                Assert.Equal(500, channel2.FrequencySignal.frequency);
                var channel1 = Assert.IsType<ChannelCommand>(parts[1]);
                Assert.Equal(Channel.Channel1, channel1.Channel);
                // Omitted attributes are not defaulted: an omitted level reads as UnsetLevel and
                // an omitted present as null.
                Assert.Equal(ChannelCommand.UnsetLevel, channel1.level);
                Assert.Null(channel1.present);
                Assert.Equal(SignalType.WhiteNoise, channel1.Signal.SignalType);

                var wave = Assert.IsType<WaveFile>(parts[2]);
                Assert.Equal(new[] { "CD1", "L1", "W12" }, new[] { wave.cd, wave.wordList, wave.word });
                var patient = Assert.IsType<PatientCommand>(parts[3]);
                Assert.Equal("Ann", patient.FirstName);
                Assert.Equal("7", patient.Id);
                var setting = Assert.IsType<SettingsCommand>(parts[4]);
                Assert.Equal("WaveFileTimeout", setting.Name);
                Assert.Equal("500", setting.Value);
                Assert.True(Assert.IsType<SpeechFilterCommand>(parts[5]).AllowEFF);
                Assert.Equal(250, Assert.IsType<Delay>(parts[6]).DelayTime);
                Assert.Equal(QueryType.Channel2, Assert.IsType<QueryCommand>(parts[7]).Query);
                var speakers = Assert.IsType<SpeakerLeftRightCommand>(parts[8]);
                // The routing digits become routing entries: channel1 '1200' yields the three
                // entries compared here and channel2 '0034' yields two.
                Assert.Equal(new[] { OutputChannelOf("SpeakerFront"), OutputChannelOf("SpeakerRight"), OutputChannelOf("NotAssigned") },
                    speakers.Channel1Routing.RoutingList.Select(o => o.ToString()));
                Assert.Equal(2, speakers.Channel2Routing.RoutingCount);
                Assert.Equal("remote start", Assert.IsType<WriteToDeviceLogCommand>(parts[9]).Content);
            }
        }

        private static string OutputChannelOf(string name)
        {
            // Enum.Parse throws ArgumentException for a name the enum lacks, so a wrong name fails
            // the test at once. ToString then gives the enum's own spelling to compare with the
            // parsed routings.
            return Enum.Parse(typeof(AUDCommonCE.Enums.OutputChannel), name).ToString();
        }

        [Fact]
        public void AQueryReturnsTheInstrumentsStateAsXml()
        {
            using (var instrument = new RemoteInstrument())
            {
                // A phone routed LeftRight on channel 2 drives two outputs: TDH_MASK on the first
                // hardware output and TDH on the second.
                Assert.Equal(0, instrument.Run(8, ToneRight2000 + "<Channel2><Transducer type='Phone' routing='LeftRight'/></Channel2>"));
                Assert.Equal(new[] { OutputTransducer.TDH_MASK, OutputTransducer.TDH },
                    new[] { instrument.Audiometer.Ch2.Hw1.Output, instrument.Audiometer.Ch2.Hw2.Output });

                // One command may hold several queries. Reply returns a single reply element whose
                // id attribute repeats the command id.
                Assert.Equal(0, instrument.Queue(9, "<Query type='Channel1'/><Query type='Channel2'/><Query type='Transducer'/><Query type='License'/><Query type='LastCalibration'/>"));
                var reply = instrument.Reply(9);

                Assert.Equal("9", reply.Attribute("id").Value);
                var channel1 = reply.Element("Channel1");
                Assert.Equal("40", channel1.Attribute("level").Value);
                Assert.Equal("true", channel1.Attribute("present").Value);
                // Besides the settings sent, the channel reply carries a MaxLevelOut attribute,
                // 110 here.
                Assert.Equal("110", channel1.Attribute("MaxLevelOut").Value);
                Assert.Equal("Phone", channel1.Element("Transducer").Attribute("type").Value);
                Assert.Equal("Right", channel1.Element("Transducer").Attribute("routing").Value);
                Assert.Equal("Tone", channel1.Element("FrequencySignal").Attribute("type").Value);
                Assert.Equal("2000", channel1.Element("FrequencySignal").Attribute("frequency").Value);
                // Channel 2 plays to both ears and, as a session starts, nothing.
                Assert.Equal("LeftRight", reply.Element("Channel2").Element("Transducer").Attribute("routing").Value);
                Assert.Equal("off", reply.Element("Channel2").Element("Signal").Attribute("type").Value);
                Assert.Null(reply.Element("Channel2").Element("FrequencySignal"));
                // Only Phone and Bone-Mastoid are listed as transducers.
                Assert.Equal(new[] { "Phone", "Bone-Mastoid" }, reply.Element("TransducerList").Elements("Transducer").Select(t => t.Value));
                // The licence query reports an eight-digit number and no Feature elements, and the
                // manager grants no licence for the name checked here.
                Assert.Equal("00000001", reply.Element("License").Attribute("LicenseNumber").Value);
                Assert.Empty(reply.Element("License").Elements("Feature"));
                Assert.False(instrument.Manager.CheckForLicence("IXTADOR-AMTAS"));
                // The LastCalibration query comes back inside Settings as two child values: the
                // setting name, and the date in the current culture's short date format. The
                // expected text is therefore built with ToShortDateString.
                Assert.Equal(new[] { "LastCalibration", new DateTime(2024, 3, 1).ToShortDateString() },
                    reply.Element("Settings").Elements().Select(e => e.Value));
            }
        }

        [Fact]
        public void SignalsRoundTripThroughTheInstrument()
        {
            using (var instrument = new RemoteInstrument())
            {
                Assert.Equal(0, instrument.Run(1,
                    "<Channel1><Transducer type='Phone' routing='Left'/><FrequencySignal type='PN-Pulsed' frequency='500'/></Channel1>" +
                    "<Channel2><Signal type='ExternalLeft'/></Channel2>"));
                // An ExternalLeft signal on channel 2 sets the audiometer's signal type to match.
                Assert.Equal(SignalType.ExternalLeft, instrument.Audiometer.Ch2.SignalType);

                Assert.Equal(0, instrument.Queue(2, "<Query type='Channel1'/><Query type='Channel2'/>"));
                var reply = instrument.Reply(2);
                // The PN-Pulsed and ExternalLeft names sent in come back unchanged in the query
                // reply.
                Assert.Equal("PN-Pulsed", reply.Element("Channel1").Element("FrequencySignal").Attribute("type").Value);
                Assert.Equal("ExternalLeft", reply.Element("Channel2").Element("Signal").Attribute("type").Value);
            }
        }

        [Fact]
        public void StopDropsTheWaitingCommandsAndTheInstrumentReturnsToItsUser()
        {
            using (var instrument = new RemoteInstrument())
            {
                // A one-second delay heads the queue with two level changes behind it; the sleep
                // lets the delay start before Stop.
                Assert.Equal(0, instrument.Queue(1, "<Delay time='1000'/>"));
                Assert.Equal(0, instrument.Queue(2, "<Channel1 level='30'/>"));
                Assert.Equal(0, instrument.Queue(3, "<Channel1 level='20'/>"));
                Thread.Sleep(300);

                Assert.Equal(0, instrument.Facade.Stop());

                // The running delay ends with state 0 and the two waiting commands get state 4.
                // After a further pause no states remain tracked, and the level is still 0 because
                // neither change ran.
                Assert.Equal(0, instrument.StateOf(1));
                Assert.Equal(4, instrument.StateOf(2));
                Assert.Equal(4, instrument.StateOf(3));
                Thread.Sleep(300);
                Assert.Empty(instrument.States);
                Assert.Equal(0, instrument.Audiometer.Ch1.Level);

                // The service then hands the instrument back to its user.
                instrument.Manager.SetPcControlMode = false;
                Assert.Equal(PcControlMode.UserControlled, instrument.Control.PcControlMode);
                Assert.False(instrument.Audiometer.Running);
            }
        }

        [Fact]
        public void AnIdleQueueWaitsWithoutSpinningAndRunsTheNextCommand()
        {
            using (var instrument = new RemoteInstrument())
            {
                // Measures the processor time of the whole process over one idle second. Staying
                // under 500 ms rules out a queue that polls in a busy loop, which would use close
                // to the full second.
                var process = Process.GetCurrentProcess();
                var before = process.TotalProcessorTime;
                Thread.Sleep(1000);
                process.Refresh();
                Assert.True(process.TotalProcessorTime - before < TimeSpan.FromMilliseconds(500));

                // The queue that waited idle still runs a command handed to it afterwards.
                Assert.Equal(0, instrument.Run(1, "<Channel1 level='30'/>"));
                Assert.Equal(30, instrument.Audiometer.Ch1.Level);
            }
        }

        [Fact]
        public void PatientDataIsWrittenAndReadEncryptedWhenSecureCommunicationIsOn()
        {
            using (var instrument = new RemoteInstrument())
            {
                // With secure communication on, patient data passes through the source's
                // AesEncrypt and AesDecrypt delegates. Here encryption prefixes the instrument id
                // and a colon to the Base64 of the text, and decryption drops everything up to the
                // first colon and decodes the rest.
                instrument.Control.IsSecureCommEnabled = true;
                instrument.Source.AesEncrypt = (id, text) => id + ":" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
                instrument.Source.AesDecrypt = (id, text) => Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(text.IndexOf(':') + 1)));

                Assert.Equal(0, instrument.Run(1, "<Patient><FirstName>Ann</FirstName><LastName>Lee</LastName><Id>17</Id></Patient>"));
                // The stored patient record is the encrypted form: it starts with the instrument
                // id and the colon and holds no plain first name.
                Assert.StartsWith(Instrument.AudioStarPro + ":", instrument.RemoteAud.Patient);
                Assert.DoesNotContain("Ann", instrument.RemoteAud.Patient);

                Assert.Equal(0, instrument.Queue(2, "<Query type='Patient'/>"));
                // The query reply is decrypted again, and Gender, never sent, comes back as an
                // empty element.
                var patient = instrument.Reply(2).Element("Patient");
                Assert.Equal("Ann", patient.Element("FirstName").Value);
                Assert.Equal("17", patient.Element("Id").Value);
                Assert.Equal(string.Empty, patient.Element("Gender").Value);
            }
        }

        [Fact]
        public void AWaveFileNeedsAKnownCdAndLaterWordsKeepItsCdAndList()
        {
            using (var instrument = new RemoteInstrument())
            {
                // Gives CD1 a calibration level of 2.5; no other CD has one.
                instrument.RemoteAud.CdLevels["CD1"] = 2.5;

                // A wave file with no CD set yet is refused, and CD9, which has no calibration
                // level, is refused with a different error.
                Assert.Equal((int)CommandError.MissingCDRomSetting, instrument.Run(1, "<WaveFile word='W1'/>"));
                Assert.Equal((int)CommandError.InvalidCalibrationLevel, instrument.Run(2, "<WaveFile cd='CD9' wordList='L1' word='W1'/>"));
                Assert.Equal(0, instrument.Run(3, "<WaveFile cd='CD1' wordList='L1' word='W1'/>"));
                // After a full wave file, a command naming only a word keeps the earlier CD and
                // word list, as the query reply shows with word W2.
                Assert.Equal(0, instrument.Run(4, "<WaveFile word='W2'/>"));

                Assert.Equal(0, instrument.Queue(5, "<Query type='WaveFile'/>"));
                var wave = instrument.Reply(5).Element("WaveFile");
                Assert.Equal(new[] { "CD1", "L1", "W2" }, new[] { "cd", "wordList", "word" }.Select(a => wave.Attribute(a).Value));
            }
        }

        [Fact]
        public void SpeakerRoutingsTheLogListAndTheSpeechFilterReachTheInstrument()
        {
            using (var instrument = new RemoteInstrument())
            {
                // A channel 1 routing of all zeros is refused as an invalid multi-speaker routing.
                Assert.Equal((int)CommandError.InvalidMultiSpeakerRouting, instrument.Run(1, "<SpeakerLeftRight channel1='0000' channel2='0034'/>"));
                Assert.Equal(0, instrument.Run(2, "<SpeakerLeftRight channel1='1230' channel2='0004'/><SpeechFilter AllowEFF='true'/><WriteToDeviceLog>remote start</WriteToDeviceLog>"));

                // The routing, the speech filter flag and the log text each reach the remote logic
                // or the device log, and the query reply gives back the routing digits as sent.
                Assert.Equal(3, instrument.Manager.RemoteLogic.Channel1MultiSpeakerRouting.RoutingCount);
                Assert.True(instrument.Manager.RemoteLogic.UseEquivalentFreeFieldFilter);
                Assert.Contains("remote start", instrument.RemoteAud.Log);

                Assert.Equal(0, instrument.Queue(3, "<Query type='SpeakerLeftRight'/><Query type='SpeechFilter'/>"));
                var reply = instrument.Reply(3);
                Assert.Equal("1230", reply.Element("SpeakerLeftRight").Attribute("channel1").Value);
                Assert.Equal("0004", reply.Element("SpeakerLeftRight").Attribute("channel2").Value);
                Assert.Equal("true", reply.Element("SpeechFilter").Attribute("AllowEFF").Value);
            }
        }

        [Fact]
        public void APelloNeedsItsHighFrequencyLicenceAbove8000Hz()
        {
            using (var instrument = new RemoteInstrument(Instrument.Pello))
            {
                // Replaces the TDH frequency list for this instrument type with one that includes
                // 12500.
                instrument.Audiometer.Frequencies[OutputTransducer.TDH] = new[] { 125, 1000, 8000, 12500 };

                // High Frequency Phone is driven through the TDH output, and 8000 Hz is accepted.
                Assert.Equal(0, instrument.Run(1, "<Channel1><Transducer type='High Frequency Phone' routing='Right'/><FrequencySignal type='Tone' frequency='8000'/></Channel1>"));
                Assert.Equal(OutputTransducer.TDH, instrument.Audiometer.Ch1.Hw1.Output);
                // 10000 Hz is refused and the channel keeps 8000 Hz.
                Assert.Equal((int)CommandError.FrequencyInvalid, instrument.Run(2, "<Channel1><FrequencySignal type='Tone' frequency='10000'/></Channel1>"));
                Assert.Equal(8000, instrument.Audiometer.Ch1.Frequency);
            }
        }
    }
}
