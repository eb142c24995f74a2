/*
 * Receives XML commands from the test PC, checks them against a schema, loads them into a command
 * object and runs each sub-command in order against the device's remote test logic. It publishes
 * progress, query replies and results through the event aggregator. TryExecuteCommand is the usual
 * entry point: SetCommand validates and stores currentCommand, then ExecuteCommand dispatches each
 * sub-command by type and collects query replies in ReturnQueryCommands. Wave playback relies on
 * shared state: ExecuteWaveFileCommand stores the path and calibration level,
 * ExecuteChannelCommand loads the file on present and blocks on wavefileSignalEvent, and the
 * audiometer's PlayBackEnded handler releases it. Failures travel as InvokerException codes, which
 * TryExecuteCommand turns into an integer result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using AUDCommonCE;
using AUDCommonCE.Enums;
using CommonTools;
using ValbeLia.Instruments.Common;
using IXTADOR.RemoteAudFramework.enums;
using IXTADOR.RemoteAudFramework.Events;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using IXTADOR.RemoteAudFramework.Models;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;
using IXTADOR.Common;
using IXTADOR.Spirit.Audiometer.Enums;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using Microsoft.Practices.Prism.PubSubEvents;
using NLog;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    // Class to handle the interpretation and routing of commands from the tests pc.
    public class CommandInvoker : ICommandInvoker
    {
        /// <summary>
        /// Turns validated XML into a Command with its sub-command list; built from the device
        /// manager given to the constructor.
        /// </summary>
        readonly ICommandController commandController;
        /// <summary>
        /// Checks incoming XML against the schema text passed to the constructor before anything is
        /// loaded or run.
        /// </summary>
        readonly CommandValidator commandValidator;
        readonly CommandToXmlConverter commandConverter;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replies built by query sub-commands during one ExecuteCommand run. It is cleared at the
        /// start of each run and, if not empty, sent back as a single Command.
        /// </summary>
        private readonly List<SubCommand> ReturnQueryCommands = new List<SubCommand>();

        /// <summary>
        /// Holds the frequency of the last channel command that carried a FrequencySignal; it is
        /// written and read only inside ExecuteChannelCommand.
        /// </summary>
        private int frequency = -1;

        //signal sent when WavefilePlayBack is set to False
        private readonly ManualResetEvent wavefileSignalEvent = new ManualResetEvent(false);

        /// <summary>
        /// Set by SetCommand. ExecuteCommand and broadcastState read it, so a command must have
        /// been loaded by a successful SetCommand first.
        /// </summary>
        private Command currentCommand;
        /// <summary>
        /// -1 means no command is loaded, or the last one failed validation.
        /// </summary>
        private int currentCommandId;

        private IDeviceManager deviceManager;
        private RemoteTestLogic remoteLogic;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// eventAggregator is assigned before DeviceManager because the DeviceManager setter runs
        /// Configure, which passes the aggregator on to the remote logic. The manager must already
        /// expose RemoteLogic with an Audiometer at this point.
        /// </summary>
        public CommandInvoker(string xsd, IEventAggregator aeventAggregator, IDeviceManager manager, bool isStringData = false)
        {
            commandController = new CommandController(manager);
            commandValidator = new CommandValidator(xsd, aeventAggregator, isStringData);

            eventAggregator = aeventAggregator;
            currentCommandId = -1;
            DeviceManager = manager;

            commandConverter = new CommandToXmlConverter();
            // Timeout in milliseconds for the WaitOne in ExecuteChannelCommand; a
            // "WaveFileTimeout" settings command can change it.
            WavefileTimeOut = 120000;
            // Starts with an empty wave file, so the first wave command must supply its own cd and
            // wordList.
            CurrentWaveFile = new WaveFile();
        }

        public int CurrentCommandId => currentCommandId;

        /// <summary>
        /// Last accepted wave file. Its cd and wordList fill in blanks in later wave commands, and
        /// it answers WaveFile queries.
        /// </summary>
        private WaveFile CurrentWaveFile { get; set; }

        /// <summary>
        /// Full path stored by the last successful wave command. While it is empty, presenting a
        /// wave signal fails with InvalidWaveFile.
        /// </summary>
        private string WaveFilePath { get; set; }

        /// <summary>
        /// Calibration level of the stored wave file's cd, passed to LoadWaveFile together with
        /// WaveFilePath.
        /// </summary>
        private double WaveFileLevel { get; set; }

        private int WavefileTimeOut { get; set; }

        /// <summary>
        /// Assigning a manager also rebinds remoteLogic and the playback handler through Configure.
        /// </summary>
        public IDeviceManager DeviceManager
        {
            get => deviceManager;
            set
            {
                deviceManager = value;
                Configure();
            }
        }

        /// <summary>
        /// Takes remoteLogic from the manager, hands it the event aggregator and subscribes to the
        /// audiometer's playback-end notice.
        /// </summary>
        private void Configure()
        {
            remoteLogic = deviceManager.RemoteLogic;
            remoteLogic.EventAggregator = eventAggregator;
            remoteLogic.Audiometer.PlayBackEnded += AudiometerOnPlayBackEnded;
        }

        /// <summary>
        /// Called when the audiometer reports that playback has ended, and also directly after a
        /// playback timeout. It releases any ExecuteChannelCommand waiting on the event, switches
        /// presentation off on each channel whose input is a wave, and publishes
        /// PlaybackEndedEvent.
        /// </summary>
        private void AudiometerOnPlayBackEnded()
        {
            //pulse the event if a wavefile has played
            wavefileSignalEvent.Set();
            if (remoteLogic.InputChannel1.IsWave())
            {
                remoteLogic.SetPresent(enums.Channel.Channel1, false);
            }

            if (remoteLogic.InputChannel2.IsWave())
            {
                remoteLogic.SetPresent(enums.Channel.Channel2, false);
            }

            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<PlaybackEndedEvent>().Publish(true);
            }
        }

        // Pre-validates the command from the string and then executes.
        public int TryExecuteCommand(XDocument command)
        {
            // Stays UnkownException when a non-InvokerException is caught, and also when
            // ExecuteCommand returns false.
            var returnValue = (int)CommandError.UnkownException;
            BroadcastStatus("Attempting command validation");
            try
            {
                // A command that fails validation is not run at all.
                if (SetCommand(command) == false)
                {
                    return (int)CommandError.CommandNotValid;
                }

                if (ExecuteCommand())
                {
                    BroadcastStatus("Command Executed");
                    returnValue = (int)CommandError.NoError;
                }
            }
            catch (InvokerException ex)
            {
                // Sub-commands that ran before the failing one keep their effect, and no Passed
                // state is published for this command.
                returnValue = (int)ex.ErrorNo;
            }
            catch (Exception ex)
            {
                logger.Error($" Exception executing command: {CurrentCommandId}");
                logger.Error($" The error is as follows: {ex}");
            }

            return returnValue;
        }

        // Verifies Snippets against the schema
        public bool PreValidateCommand(XDocument command)
        {
            // Only runs the schema check; currentCommand and currentCommandId are left untouched.
            return commandValidator.ValidateCommand(command);
        }

        // Sets the current command to be executed.
        public bool SetCommand(XDocument command)
        {
            // Cleared first so that a failed validation leaves no stale id behind.
            currentCommandId = -1;
            // Publishes the full incoming XML as a status message before it is validated.
            BroadcastStatus(command.ToString());
            var result = commandValidator.ValidateCommand(command);
            if (result)
            {
                BroadcastStatus("Command Validated");
                currentCommand = commandController.LoadCommand(command);
                currentCommandId = currentCommand.ID;
                return result;
            }

            BroadcastStatus("Command Not Valid");
            return result;
        }

        // Executes the command.
        public bool ExecuteCommand()
        {
            // Replies from the previous command must not leak into this one's reply.
            ReturnQueryCommands.Clear();

            foreach (SubCommand subCommand in currentCommand.SubCommandList)
            {
                if (remoteLogic.EnhancedLogging && subCommand.CommandXml != null)
                {
                    remoteLogic.EnhancedLog($"current Command: {Environment.NewLine}{subCommand.CommandXml}");
                }

                // Each sub-command is matched by its runtime type in this order, and the first
                // match wins. A sub-command of none of the listed types is skipped.
                if (subCommand is ChannelCommand)
                {
                    ExecuteChannelCommand(subCommand);
                }
                else if (subCommand is Delay)
                {
                    ExecuteDelay(subCommand);
                }
                else if (subCommand is QueryCommand)
                {
                    ExecuteQueryCommand(subCommand);
                }
                else if (subCommand is WaveFile)
                {
                    ExecuteWaveFileCommand(subCommand);
                }
                else if (subCommand is SettingsCommand)
                {
                    ExecuteSettingsCommand(subCommand as SettingsCommand);
                }
                else if (subCommand is SpeechFilterCommand)
                {
                    ExecuteSpeechFilterCommand(subCommand as SpeechFilterCommand);
                }
                else if (subCommand is PatientCommand)
                {
                    // Reads the Patient element from the raw command rather than from the
                    // sub-command object, so every PatientCommand sends the same element.
                    // SingleOrDefault throws if the raw XML has more than one Patient element, and
                    // TryExecuteCommand's general catch then handles it.
                    remoteLogic.EnhancedLog("current Command: <Patient> command not shown");
                    XElement patientElement = currentCommand.RawCommand.Descendants().SingleOrDefault(p => p.Name.LocalName.Equals("Patient"));

                    if (patientElement != null)
                    {
                        using (XmlReader reader = patientElement.CreateReader())
                        {
                            // The element is rebuilt as an XmlDocument because
                            // ExecutePatientCommand takes an XmlNode; the document's InnerXml is
                            // the Patient element's own markup.
                            var doc = new XmlDocument();
                            doc.Load(reader);
                            XmlNode patient = doc;
                            ExecutePatientCommand(patient);
                        }
                    }
                }
                else if (subCommand is SpeakerLeftRightCommand)
                {
                    ExecuteSpeakerLeftRight(subCommand as SpeakerLeftRightCommand);
                }
                else if (subCommand is WriteToDeviceLogCommand)
                {
                    var command = subCommand as WriteToDeviceLogCommand;
                    // Passes the sub-command's text straight to the device log.
                    deviceManager.RemoteAud.WriteLog(command.Content);
                }
            }

            //Handle Query Commands
            if (ReturnQueryCommands.Any())
            {
                // Query replies are wrapped in a new Command that keeps the request's ID so the
                // test PC can match them. Exactly one of the query reply or the Passed state is
                // published.
                var returncmd = new Command {ID = currentCommand.ID};
                returncmd.SubCommandList.AddRange(ReturnQueryCommands);
                BroadcastReturnStatus(returncmd);
            }
            else
            {
                broadcastState((int)CommandState.Passed);
            }
            // Returns true on every path that completes; failures arrive as exceptions instead.
            return true;
        }

        /// <summary>
        /// Handles three setting names: EnhancedLogging, WaveFileTimeout and LicenseCode; any other
        /// name is ignored. Inside the try, any exception becomes SettingInvalidFormat, for example
        /// the Value "abc" for WaveFileTimeout. LicenseCode is handled after the try, so its plain
        /// Exception reaches TryExecuteCommand as UnkownException.
        /// </summary>
        private void ExecuteSettingsCommand(SettingsCommand settingsCommand)
        {
            try
            {
                if (settingsCommand.Name.Equals("EnhancedLogging"))
                {
                    remoteLogic.EnhancedLogging = Convert.ToBoolean(settingsCommand.Value);
                    logger.Info($"Setting EnhancedLogging updated to {remoteLogic.EnhancedLogging}");
                    return;
                }

                // Values are in milliseconds, matching the WaitOne call in ExecuteChannelCommand.
                if (settingsCommand.Name.Equals("WaveFileTimeout"))
                {
                    WavefileTimeOut = Convert.ToInt32(settingsCommand.Value);
                    logger.Info($"Setting WaveFileTimeout updated to {WavefileTimeOut}");
                }
            }
            catch (FormatException)
            {
                logger.Error("Invalid value type for " + settingsCommand.Name + " = " + settingsCommand.Value);
                throw new InvokerException(CommandError.SettingInvalidFormat);
            }
            catch (Exception e)
            {
                logger.Error($"Unkown exception for {settingsCommand.Name} = {settingsCommand.Value}{Environment.NewLine}{e}");
                throw new InvokerException(CommandError.SettingInvalidFormat);
            }

            if (settingsCommand.Name.Equals("LicenseCode"))
            {
                if (!DeviceManager.DeviceSource.IsSpiritIAudiometer())
                {
                    return;
                }

                // The comparison with true treats both a false write result and a null anywhere in
                // the chain as a failure.
                if (DeviceManager?.DeviceSource?.AudSpiritILicense?.WriteSpiritILicense(settingsCommand.Value) != true)
                {
                    throw new Exception("Unable to update license");
                }

                logger.Info("Setting licenese updated");
            }
        }

        /// <summary>
        /// An invalid routing is rejected before either channel's multi-speaker routing is changed.
        /// </summary>
        private void ExecuteSpeakerLeftRight(SpeakerLeftRightCommand speakerLeftRightCommand)
        {
            if (speakerLeftRightCommand.HasValidRouting == false)
            {
                throw new InvokerException(CommandError.InvalidMultiSpeakerRouting);
            }

            remoteLogic.Channel1MultiSpeakerRouting = speakerLeftRightCommand.Channel1Routing;
            remoteLogic.Channel2MultiSpeakerRouting = speakerLeftRightCommand.Channel2Routing;
        }

        private void ExecuteSpeechFilterCommand(SpeechFilterCommand command)
        {
            // Later Channel and SpeechFilter queries report this flag back as AllowEff.
            remoteLogic.UseEquivalentFreeFieldFilter = command.AllowEFF;
        }

        /// <summary>
        /// Each query type builds a reply object from the current device state and appends it to
        /// ReturnQueryCommands; a query type not listed here adds nothing. Replies are sent only
        /// after all sub-commands have run.
        /// </summary>
        private void ExecuteQueryCommand(SubCommand subCommand)
        {
            var command = subCommand as QueryCommand;
            if (command == null)
            {
                return;
            }

            if (command.Query == QueryType.Channel1)
            {
                // Snapshot of channel 1's current maximum level, level, tone switch, EFF filter
                // use and EFF permission.
                var channel1 = new ChannelCommand
                {
                    Channel = enums.Channel.Channel1,
                    MaxLevelOut = remoteLogic.MaxIntensityChannel1,
                    level = remoteLogic.IntensityChannel1,
                    present = remoteLogic.ToneSwitchChannel1,
                    UsingEffFilterOut = remoteLogic.Audiometer.VirtualChannel1.FilterType == FilterType.EffFilter,
                    AllowEff = remoteLogic.UseEquivalentFreeFieldFilter
                };

                channel1.Transducer = TransducerCommandFactory.CreateTransducerCommand(deviceManager);
                channel1.Transducer.DeviceTransducer = remoteLogic.IXTADORTransducer1;
                // Routing goes through ConvertDeviceRouting, so on a Spirit3 a RadioEar1
                // transducer is reported as Left whatever the stored routing is.
                channel1.Transducer.routing = DeviceToCommandConverters.EarsideToXmlCommandRouting(ConvertDeviceRouting(remoteLogic.Channel1Routing, remoteLogic.IXTADORTransducer1));

                // A frequency-based input is reported as a FrequencySignal carrying frequency and
                // pulse state; any other input is reported as a plain Signal.
                if (DeviceToCommandConverters.IsFrequencySignal(remoteLogic.InputChannel1))
                {
                    channel1.FrequencySignal = new FrequencySignal
                    {
                        Signal = EnumConverter.InputChannel2SignalType(remoteLogic.InputChannel1, remoteLogic.Channel1Routing),
                        frequency = remoteLogic.FrequencyChannel1,
                        IsPulsed = remoteLogic.IsPulsedChannel1
                    };
                }
                else
                {
                    channel1.Signal = new Signal
                    {
                        SignalType = EnumConverter.InputChannel2SignalType(
                            remoteLogic.InputChannel1,
                            remoteLogic.Channel1Routing)
                    };
                }
                ReturnQueryCommands.Add(channel1);
            }
            else if (command.Query == QueryType.Channel2)
            {
                // Mirrors the channel 1 branch, reading channel 2's state and transducer instead.
                var channel2 = new ChannelCommand
                {
                    Channel = enums.Channel.Channel2,
                    MaxLevelOut = remoteLogic.MaxIntensityChannel2,
                    level = remoteLogic.IntensityChannel2,
                    present = remoteLogic.ToneSwitchChannel2,
                    UsingEffFilterOut = remoteLogic.Audiometer.VirtualChannel2.FilterType == FilterType.EffFilter,
                    AllowEff = remoteLogic.UseEquivalentFreeFieldFilter
                };

                channel2.Transducer = TransducerCommandFactory.CreateTransducerCommand(deviceManager);
                channel2.Transducer.DeviceTransducer = remoteLogic.IXTADORTransducer2;
                channel2.Transducer.routing = DeviceToCommandConverters.EarsideToXmlCommandRouting(ConvertDeviceRouting(remoteLogic.Channel2Routing, remoteLogic.IXTADORTransducer2));

                if (DeviceToCommandConverters.IsFrequencySignal(remoteLogic.InputChannel2))
                {
                    channel2.FrequencySignal = new FrequencySignal
                    {
                        Signal = EnumConverter.InputChannel2SignalType(remoteLogic.InputChannel2, remoteLogic.Channel2Routing),
                        frequency = remoteLogic.FrequencyChannel2,
                        IsPulsed = remoteLogic.IsPulsedChannel2
                    };
                }
                else
                {
                    channel2.Signal = new Signal
                    {
                        SignalType = EnumConverter.InputChannel2SignalType(remoteLogic.InputChannel2, remoteLogic.Channel2Routing)
                    };
                }
                ReturnQueryCommands.Add(channel2);
            }
            else if (command.Query == QueryType.Patient)
            {
                var patientCommand = new PatientCommand();
                // Reads the session data stored on the device, using the same UpdateSessionData
                // store that ExecutePatientCommand writes to.
                string patientData = deviceManager.RemoteAud.GetSessionData(1);

                // With secure communication on, the stored data is encrypted and must be decrypted
                // before it can be parsed as XML.
                if (deviceManager.DeviceSource.IxtadorSecureCommunication.IsSecureCommEnabled)
                {
                    logger.Debug("Secure communications: Remote Aud wants patient info, need to decrypt data from device.");
                    patientData = deviceManager.DeviceSource.AesDecrypt.Invoke(deviceManager.DeviceSource.Instrument, patientData);
                }

                // On empty data, no patient reply is added. If no other query added a reply, the
                // command still reports Passed.
                if (string.IsNullOrEmpty(patientData))
                {
                    logger.Error("Error getting patient from device.");
                    return;
                }

                var doc = new XmlDocument();
                // Malformed XML throws here and reaches TryExecuteCommand's general catch as
                // UnkownException.
                doc.LoadXml(patientData);

                // Each field takes the text of the first element with that tag anywhere in the
                // document; a missing tag gives an empty string.
                patientCommand.FirstName = ExtractString(doc.GetElementsByTagName("FirstName"), string.Empty);
                patientCommand.LastName = ExtractString(doc.GetElementsByTagName("LastName"), string.Empty);
                patientCommand.Id = ExtractString(doc.GetElementsByTagName("Id"), string.Empty);
                patientCommand.Guid = ExtractString(doc.GetElementsByTagName("Guid"), string.Empty);
                patientCommand.Gender = ExtractString(doc.GetElementsByTagName("Gender"), string.Empty);
                patientCommand.DateOfBirth = ExtractString(doc.GetElementsByTagName("DateOfBirth"), string.Empty);
                ReturnQueryCommands.Add(patientCommand);
            }
            else if (command.Query == QueryType.SpeechFilter)
            {
                SpeechFilterCommand speechFilterCommand = new SpeechFilterCommand {AllowEFF = remoteLogic.UseEquivalentFreeFieldFilter};
                ReturnQueryCommands.Add(speechFilterCommand);
            }
            else if (command.Query == QueryType.Transducer)
            {
                // The reply is built for the current device manager, and transducers are added one
                // by one below.
                var transducerList = new TransducerListCommand(deviceManager);
                // Only calibrated transducers are listed in the reply, each value once although
                // the enum gives some values several names.
                foreach (Transducer nextTransducer in Enum.GetValues(typeof(Transducer)).Cast<Transducer>().Distinct())
                {
                    if (remoteLogic.Transducercalibrated(nextTransducer))
                    {
                        transducerList.AddTransducer(nextTransducer);
                    }
                }

                ReturnQueryCommands.Add(transducerList);
            }
            else if (command.Query == QueryType.SpeakerLeftRight)
            {
                var speakerLeftRightCommand = new SpeakerLeftRightCommand
                {
                    Channel1Routing = remoteLogic.Channel1MultiSpeakerRouting,
                    Channel2Routing = remoteLogic.Channel2MultiSpeakerRouting
                };

                ReturnQueryCommands.Add(speakerLeftRightCommand);
            }
            else if (command.Query == QueryType.WaveFile)
            {
                // Only cd, wordList and word are copied into the reply.
                var waveFile = new WaveFile {cd = CurrentWaveFile.cd, wordList = CurrentWaveFile.wordList, word = CurrentWaveFile.word};
                ReturnQueryCommands.Add(waveFile);
            }
            else if (command.Query == QueryType.License)
            {
                ReturnQueryCommands.Add(new LicenseListCommand(DeviceManager));
            }
            else if (command.Query == QueryType.LastCalibration)
            {
                // The date is formatted with ToShortDateString, so its format follows the current
                // culture.
                ReturnQueryCommands.Add(new SettingsCommand() {Name = "LastCalibration", Value = DeviceManager.LastCalibration.ToShortDateString()});
            }
            else if (command.Query == QueryType.NextCalibration)
            {
                ReturnQueryCommands.Add(new SettingsCommand() {Name = "NextCalibration", Value = DeviceManager.NextCalibration.ToShortDateString()});
            }
        }

        /// <summary>
        /// Used only for query replies: on a Spirit3 the RadioEar1 transducer is reported as Left,
        /// and every other case returns the stored routing unchanged.
        /// </summary>
        private EarSide ConvertDeviceRouting(EarSide channelRouting, Transducer ixtadorTransducer1)
        {
            if (ixtadorTransducer1 == Transducer.RadioEar1 && deviceManager.DeviceSource.DeviceInformation.Instrument == (int) InstrumentType.Spirit3)
            {
                return EarSide.Left;
            }

            return channelRouting;
        }

        /// <summary>
        /// Returns the inner text of the first node, or defaultValue when the list is empty.
        /// </summary>
        private string ExtractString(XmlNodeList xmlNode, string defaultValue)
        {
            if (xmlNode.Count == 0)
            {
                return defaultValue;
            }

            return xmlNode[0].InnerText;
        }

        /// <summary>
        /// Sends the Patient markup to the device's session data, encrypted when secure
        /// communication is on. Nothing happens if the manager or the node is null.
        /// </summary>
        private void ExecutePatientCommand(XmlNode patient)
        {
            if (DeviceManager != null && patient != null)
            {
                string patientData = patient.InnerXml;

                if (deviceManager.DeviceSource.IxtadorSecureCommunication.IsSecureCommEnabled)
                {
                    logger.Debug("Secure communications: Remote Aud sends patient info to device, need to encrypt data.");
                    patientData = deviceManager.DeviceSource.AesEncrypt.Invoke(deviceManager.DeviceSource.Instrument, patientData);
                }

                DeviceManager.RemoteAud.UpdateSessionData(patientData);
            }
        }

        /// <summary>
        /// Resolves and checks a wave file but does not play it; playback starts only when a later
        /// channel command presents a wave input. For example, cd "CD1", wordList "List2" and word
        /// "dog" on an instrument above Spirit3 give the path \SD\Wavefiles\CD1\List2\dog.wav.
        /// Stored state changes only once every check has passed.
        /// </summary>
        private void ExecuteWaveFileCommand(SubCommand subCommand)
        {
            var waveFile = subCommand as WaveFile;
            if (string.IsNullOrEmpty(waveFile.cd))
            {
                // A blank cd is taken from the last accepted wave file; if that is blank too, the
                // command fails.
                if (string.IsNullOrEmpty(CurrentWaveFile.cd))
                {
                    throw new InvokerException(CommandError.MissingCDRomSetting);
                }

                // Writes the inherited value back into the incoming sub-command, so the stored
                // CurrentWaveFile below carries it forward.
                waveFile.cd = CurrentWaveFile.cd;
            }

            if (string.IsNullOrEmpty(waveFile.wordList))
            {
                if (string.IsNullOrEmpty(CurrentWaveFile.wordList))
                {
                    throw new InvokerException(CommandError.MissingWordListSetting);
                }

                waveFile.wordList = CurrentWaveFile.wordList;
            }

            var cdCalibrationLevel = DeviceManager.RemoteAud.GetCdCalibrationLevel(waveFile.cd);
            // A negative calibration level for the cd is treated as invalid.
            if (cdCalibrationLevel < 0)
            {
                throw new InvokerException(CommandError.InvalidCalibrationLevel);
            }

            // Instruments numbered above Spirit3 keep wave files under \SD; Spirit3 and lower keep
            // them under \Storage Card.
            var waveFolder = DeviceManager.DeviceSource.DeviceInformation.Instrument > (int)InstrumentType.Spirit3 ? "\\SD\\Wavefiles" : "\\Storage Card\\Wavefiles";
            var wordPath = Path.Combine(waveFolder, waveFile.cd, waveFile.wordList);
            // Appends ".wav" unless the word already ends with ".wav" in any letter case: "dog"
            // becomes "dog.wav", while "DOG.WAV" stays as it is.
            var updatedSpeechFile = $"{waveFile.word}{(waveFile.word.EndsWith(".WAV", StringComparison.OrdinalIgnoreCase) ? string.Empty : ".wav")}";
            var wordFile = $"{wordPath}\\{updatedSpeechFile}";
            // If cd, wordList or word contain segments such as ".." that resolve outside the wave
            // folder, the file is reported as not found.
            if (!IsInsideFolder(waveFolder, wordFile))
            {
                throw new InvokerException(CommandError.CD_WavefileNotFound);
            }

            var filer = DeviceManager.SpiritHardware.GetInterface<IFileHandler>();

            var found = true;
            // When the hardware offers no file handler, the file is assumed to exist.
            if (filer != null)
            {
                found = filer.GetFileNames(wordPath, updatedSpeechFile).Any();
            }
            if (found == false)
            {
                throw new InvokerException(CommandError.CD_WavefileNotFound);
            }

            // Only reached when every check has passed, so a failed wave command leaves the
            // previous file, path and level in place.
            CurrentWaveFile = waveFile;
            WaveFilePath = wordFile;
            WaveFileLevel = cdCalibrationLevel;
            BroadcastStatus(wordFile);
        }

        /// <summary>
        /// Compares full paths case-insensitively. The root gets exactly one trailing separator, so
        /// "\SD\WavefilesX\a.wav" does not count as inside "\SD\Wavefiles".
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        // Executes the delay in the command
        private void ExecuteDelay(SubCommand subCommand)
        {
            // Blocks the calling thread for DelayTime milliseconds. For example, 1500 sleeps and
            // then broadcasts "00:00:01.5000000 Delay executed".
            var command = subCommand as Delay;
            if (command != null)
            {
                var time = new TimeSpan(0, 0, 0, 0, command.DelayTime);
                Thread.Sleep(time);
                BroadcastStatus(time + " Delay executed");
            }
        }

        // Executes Channel Command.
        private void ExecuteChannelCommand(SubCommand subCommand)
        {
            // Applies one channel's settings in a fixed order: transducer and routing, then
            // frequency or signal, then level, then present. Each check throws before its own
            // change is made, but changes from earlier steps in the same command stay in effect.
            var channel = subCommand as ChannelCommand;
            // Setting the event here makes the WaitOne below return at once, unless a wave file is
            // loaded and the event is reset.
            wavefileSignalEvent.Set();
            //Convert the level
            var level = channel.level;
            // Any channel value other than Channel1 is treated as Channel2.
            enums.Channel legitchannel = channel.Channel == enums.Channel.Channel1 ? enums.Channel.Channel1 : enums.Channel.Channel2;
            BroadcastStatus("Executing Channel Command");
            //Exceptions
            if (remoteLogic.Audiometer == null)
            {
                throw new InvokerException(CommandError.AudiometerNotLoaded);
            }
            // RadioEar1 always uses LeftRight routing, whatever routing was requested.
            if (channel.Transducer != null && channel.Transducer.DeviceTransducer == Transducer.RadioEar1)
            {
                channel.Transducer.routing = "LeftRight";
            }

            // RadioEar2 cannot play left and right together.
            if (channel.Transducer != null && channel.Transducer.DeviceTransducer == Transducer.RadioEar2 && ConvertToRouting(channel.Transducer.routing) == EarSide.LeftRightTogether)
            {
                throw new InvokerException(CommandError.RadioEarSingleSpeakerRouting);
            }

            //Set the parameters
            if (channel.Transducer != null)
            {
                //Set the parameters for earphone/loudspeaker
                if (!remoteLogic.Transducercalibrated(channel.Transducer.DeviceTransducer))
                {
                    // An uncalibrated transducer is rejected before any channel state is changed.
                    remoteLogic.EnhancedLog($"Transducer ({channel.Transducer.DeviceTransducer}) not calibrated");
                    throw new InvokerException(CommandError.TransducerNotCalibrated);
                }

                if (channel.Channel == enums.Channel.Channel1)
                {
                    //Reset Channel Intensity and Frequency on Transducer Change
                    if (remoteLogic.IXTADORTransducer1 != channel.Transducer.DeviceTransducer)
                    {
                        // Switching transducer resets intensity to 0 and frequency to 1000. Any
                        // level or frequency in this same command is applied afterwards and
                        // overrides the reset.
                        remoteLogic.EnhancedLog("Transducer change Channel1. Reset intensity");
                        remoteLogic.IntensityChannel1 = 0;
                        
                        remoteLogic.EnhancedLog("Transducer change Channel1. Reset frequency");
                        remoteLogic.FrequencyChannel1 = 1000;
                    }
                    // In four-speaker mode the outputs of both channels together may not exceed 4.
                    // For example, if channel 2 uses 2 outputs and a MAAdaptorBoard1 on channel 1
                    // asks for LeftRight with a routing count of 3, the total is 5 and the command
                    // is rejected. The transducer and routing are not yet changed at that point.
                    if (remoteLogic.FourSpeakerMode)
                    {
                        int otherchannelOutputs = remoteLogic.OutputCount(AUDCommonCE.Enums.Channel.Channel2, remoteLogic.OutputChannel2, remoteLogic.GetEarSide(AUDCommonCE.Enums.Channel.Channel2));

                        int outputLeft = 0;
                        // ConvertToRouting throws ArgumentOutOfRangeException for an unknown
                        // routing string, which TryExecuteCommand reports as UnkownException.
                        switch (ConvertToRouting(channel.Transducer.routing))
                        {
                            case EarSide.Right:
                            case EarSide.Left:
                                outputLeft = 1;
                                break;

                            case EarSide.LeftRightTogether:
                                outputLeft = channel.Transducer.DeviceTransducer == Transducer.MAAdaptorBoard1 ? remoteLogic.Channel1MultiSpeakerRouting.RoutingCount : 2;
                                break;
                        }

                        if (otherchannelOutputs + outputLeft > 4)
                        {
                            remoteLogic.EnhancedLog($"FourSpeakerMode: Outputs exceeded: Ch1({outputLeft}) Ch2({otherchannelOutputs})");
                            throw new InvokerException(CommandError.FourSpeakerModeExceeded);
                        }
                    }
                    // The transducer is set before the routing, so SetRouting works against the
                    // new transducer.
                    remoteLogic.IXTADORTransducer1 = channel.Transducer.DeviceTransducer;
                    remoteLogic.EnhancedLog("Setting Ch1 transducer");
                    remoteLogic.SetRouting(AUDCommonCE.Enums.Channel.Channel1, ConvertToRouting(channel.Transducer.routing));
                    remoteLogic.EnhancedLog("Setting Ch1 Routing");

                    // If the new transducer needs a headset change, channel 2 is moved to the same
                    // transducer with intensity 0, frequency 1000 and its existing routing
                    // reapplied.
                    if(remoteLogic.UpdateWillRequireHeadsetChange(channel.Transducer.DeviceTransducer, remoteLogic.IXTADORTransducer2))
                    {
                        remoteLogic.EnhancedLog("Processing headset change matching Ch2 to Ch1 transducer"); 

                        remoteLogic.EnhancedLog("Processing headset reset Ch2 intensity and frequency");
                        remoteLogic.IntensityChannel2 = 0;
                        remoteLogic.FrequencyChannel2 = 1000;

                        remoteLogic.EnhancedLog("Processing headset updating Ch2 transducer");
                        remoteLogic.IXTADORTransducer2 = channel.Transducer.DeviceTransducer;

                        remoteLogic.EnhancedLog("Processing headset reset Ch2 routing");
                        remoteLogic.SetRouting(AUDCommonCE.Enums.Channel.Channel2, remoteLogic.Channel2Routing);

                        remoteLogic.EnhancedLog("Processing headset change complete");
                    }
                }
                else
                {
                    //Reset Channel Intensity on Transducer Change
                    if (remoteLogic.IXTADORTransducer2 != channel.Transducer.DeviceTransducer)
                    {
                        // Mirrors the channel 1 reset: switching transducer resets intensity to 0
                        // and frequency to 1000 before this command's own values are applied.
                        remoteLogic.EnhancedLog("Transducer change Channel2. Reset intensity");
                        remoteLogic.IntensityChannel2 = 0;
                        
                        remoteLogic.EnhancedLog("Transducer change Channel2. Reset frequency.");
                        remoteLogic.FrequencyChannel2 = 1000;
                    }

                    // Same limit of 4 outputs as the channel 1 branch, counting channel 1's
                    // current outputs plus the outputs requested here.
                    if (remoteLogic.FourSpeakerMode)
                    {
                        int otherChannelOutputs = remoteLogic.OutputCount(AUDCommonCE.Enums.Channel.Channel1, remoteLogic.OutputChannel1, remoteLogic.GetEarSide(AUDCommonCE.Enums.Channel.Channel1));
                        int channelLeft = 0;
                        switch (ConvertToRouting(channel.Transducer.routing))
                        {
                            case EarSide.Right:
                            case EarSide.Left:
                                channelLeft = 1;
                                break;

                            case EarSide.LeftRightTogether:
                                channelLeft = channel.Transducer.DeviceTransducer == Transducer.MAAdaptorBoard1 ? remoteLogic.Channel2MultiSpeakerRouting.RoutingCount : 2;
                                break;
                        }

                        if (otherChannelOutputs + channelLeft > 4)
                        {
                            remoteLogic.EnhancedLog($"FourSpeakerMode: Outputs exceeded: Ch1({otherChannelOutputs}) Ch2({channelLeft})");
                            throw new InvokerException(CommandError.FourSpeakerModeExceeded);
                        }
                    }

                    remoteLogic.IXTADORTransducer2 = channel.Transducer.DeviceTransducer;

                    remoteLogic.EnhancedLog("Setting Ch2 transducer");
                    remoteLogic.SetRouting(AUDCommonCE.Enums.Channel.Channel2, ConvertToRouting(channel.Transducer.routing));
                    remoteLogic.EnhancedLog("Setting Ch2 Routing");


                    // Mirrors the channel 1 headset handling: channel 1 is moved to this
                    // transducer and reset.
                    if (remoteLogic.UpdateWillRequireHeadsetChange(channel.Transducer.DeviceTransducer, remoteLogic.IXTADORTransducer1))
                    {
                        remoteLogic.EnhancedLog("Processing headset change matching Ch1 to Ch2 transducer");

                        remoteLogic.EnhancedLog("Processing headset reset Ch1 intensity and frequency");
                        remoteLogic.IntensityChannel1 = 0;
                        remoteLogic.FrequencyChannel1 = 1000;

                        remoteLogic.EnhancedLog("Processing headset updating Ch1 transducer");
                        remoteLogic.IXTADORTransducer1 = channel.Transducer.DeviceTransducer;

                        remoteLogic.EnhancedLog("Processing headset reset Ch1 routing");
                        remoteLogic.SetRouting(AUDCommonCE.Enums.Channel.Channel1, remoteLogic.Channel1Routing);

                        remoteLogic.EnhancedLog("Processing headset change complete");
                    }
                }
            }

            // The frequency is checked against the chosen channel before it is applied.
            if (channel.FrequencySignal != null)
            {
                frequency = channel.FrequencySignal.frequency;
                if (!channel.FrequencySignal.CheckForValidFrequency(remoteLogic, legitchannel))
                {
                    remoteLogic.EnhancedLog($"Frequency Error: Invalid Frequency ({channel.FrequencySignal.frequency})");
                    throw new InvokerException(CommandError.FrequencyInvalid);
                }

                // A valid frequency of 0 leaves the channel's frequency and stimulus unchanged.
                if (frequency != 0)
                {
                    remoteLogic.EnhancedLog("Update Frequency");
                    if (channel.Channel == enums.Channel.Channel1)
                    {
                        remoteLogic.FrequencyChannel1 = frequency;
                        remoteLogic.SetStimulus(enums.Channel.Channel1,channel.FrequencySignal.Signal, channel.FrequencySignal.IsPulsed);
                    }
                    else
                    {
                        remoteLogic.FrequencyChannel2 = frequency;
                        remoteLogic.SetStimulus(enums.Channel.Channel2,  channel.FrequencySignal.Signal, channel.FrequencySignal.IsPulsed);
                    }
                }
            }

            // A plain Signal is always set as non-pulsed. If both kinds of signal are given, this
            // one is applied last and sets the final stimulus.
            if (channel.Signal != null)
            {
                remoteLogic.EnhancedLog("Update Signal");
                remoteLogic.SetStimulus(channel.Channel == enums.Channel.Channel1 ? enums.Channel.Channel1: enums.Channel.Channel2, channel.Signal.SignalType, false);
            }

            // Only levels from short.MinValue + 1 up to 120 are applied; any other value leaves
            // the intensity unchanged.
            if (level <= 120 && level > short.MinValue)
            {
                if (channel.Channel == enums.Channel.Channel1)
                {
                    // Levels above the channel's current maximum intensity are rejected, not
                    // clamped.
                    if (level > remoteLogic.MaxIntensityChannel1)
                    {
                        remoteLogic.EnhancedLog("Invalid level for Ch1");
                        throw new InvokerException(CommandError.InvalidLevel);
                    }

                    remoteLogic.EnhancedLog("Update Ch1 level");
                    remoteLogic.IntensityChannel1 = level;
                }
                else
                {
                    if (level > remoteLogic.MaxIntensityChannel2)
                    {
                        remoteLogic.EnhancedLog("Invalid level for Ch2");
                        throw new InvokerException(CommandError.InvalidLevel);
                    }

                    remoteLogic.EnhancedLog("Update Ch2 level");
                    remoteLogic.IntensityChannel2 = level;
                }
            }

            if (channel.present != null)
            {
                // present is converted with Convert.ToBoolean; the state is applied below whether
                // it is on or off.
                var present = Convert.ToBoolean(channel.present);

                // Presenting on either channel while any input is a wave requires a wave command
                // to have succeeded earlier.
                if (present && (remoteLogic.InputChannel1.IsWave() || remoteLogic.InputChannel2.IsWave()))
                {
                    if (string.IsNullOrEmpty(WaveFilePath))
                    {
                        throw new InvokerException(CommandError.InvalidWaveFile);
                    }

                    var channelONeedsWaveLoaded = channel.Channel == enums.Channel.Channel1 && remoteLogic.InputChannel1.IsWave();
                    // Channel 2 loads the file only when channel 1's input is not a wave, so when
                    // both inputs are waves the file is loaded once, through channel 1.
                    var channelTwoNeedsWaveLoaded = channel.Channel == enums.Channel.Channel2 && remoteLogic.InputChannel2.IsWave() && !remoteLogic.InputChannel1.IsWave();
                    if (channelONeedsWaveLoaded || channelTwoNeedsWaveLoaded)
                    {
                        remoteLogic.LoadWaveFile(WaveFilePath, WaveFileLevel);
                        // Reset after loading, so the WaitOne below blocks until PlayBackEnded
                        // sets the event again.
                        wavefileSignalEvent.Reset();
                    }
                }

                remoteLogic.EnhancedLog($"Present {(channel.Channel == enums.Channel.Channel1 ? "Ch1" : "Ch2")} {(present ? "on" : "off")}");
                remoteLogic.SetPresent(channel.Channel, present);

                //Wait Until the WaveFile Playback is completed
                if (!wavefileSignalEvent.WaitOne(WavefileTimeOut, false))
                {
                    // On timeout, playback is stopped and the end handler is run by hand so that
                    // wave channels are switched off and listeners are told before the error is
                    // thrown. With the default timeout this happens after 120000 ms.
                    remoteLogic.Audiometer.StopWave();
                    AudiometerOnPlayBackEnded();
                    throw new InvokerException(CommandError.CD_WavefileTimeout);
                }
            }
        }

        private bool CheckForWavefileSignal(SignalType type)
        {
            // True only for the Wave and Word signal types.
            if ((type == SignalType.Wave) || (type == SignalType.Word))
            {
                return true;
            }

            return false;
        }

        // Used to publish the status of the current commands execuction.
        private void broadcastState(int state)
        {
            if (eventAggregator != null)
            {
                // Payload is (command ID, state), for example (currentCommand.ID, Passed).
                var payload = new Tuple<int, int>(currentCommand.ID, state);
                eventAggregator.GetEvent<CommandExecutedStatusEvent>().Publish(payload);
            }
        }

        //Broadcasting some information on the execution of a command.
        private void BroadcastStatus(string status)
        {
            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<CommandExecutingEvent>().Publish(status);
            }
        }

        // Publish the result. 
        private void BroadcastReturnStatus(Command cmd)
        {
            if (eventAggregator != null)
            {
                // Query replies are converted to XML and always published with the NoError code.
                string xml = CreateReturnData(cmd);
                var payload = new Tuple<int, string, int>(cmd.ID, xml, (int)CommandError.NoError);
                eventAggregator.GetEvent<CommandQueryReturnExecuted>().Publish(payload);
            }
        }

        // Convert from the command to xml response for test feedback.
        private string CreateReturnData(Command cmd)
        {
            return commandConverter.ConvertCommandToXml(cmd);
        }

        //convert the routing from a string
        private EarSide ConvertToRouting(string routing)
        {
            // Matching is exact and case-sensitive. Both "LeftRight" and "Left/Right" map to
            // LeftRightTogether; any other value, null included, throws.
            switch (routing)
            {
                case "Right":
                    return EarSide.Right;
                case "Left":
                    return EarSide.Left;
                case "LeftRight":
                case "Left/Right":
                    return EarSide.LeftRightTogether;

                default: throw new ArgumentOutOfRangeException(nameof(routing));
            }
        }
    }
}
