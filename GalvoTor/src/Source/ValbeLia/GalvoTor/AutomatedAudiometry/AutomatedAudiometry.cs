using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using ValbeLia.GalvoTor.PublicInterface;
using ValbeLia.Instruments.Common;
using ValbeLia.PublicInterface;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;
using ValbeLia.SpiritDeviceConnector;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using IXTADOR.RemoteAudFramework;
using IXTADOR.RemoteAudFramework.Events;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using JetBrains.Annotations;
using Microsoft.Practices.Prism.PubSubEvents;
using NLog;

namespace ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry
{
    /// <summary>
    /// Single instance with multiple concurrency: one object serves every client call and calls may
    /// run at once, so the shared fields below (registeredClient, deviceManager, remoteFacade) are
    /// read and replaced from several threads.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AutomatedAudiometry : IAutomatedAudiometry, IDisposable
    {
        // ---------------------------------------------------------------------
        // Data
        // ---------------------------------------------------------------------
        #region  Private Constants   //

        #region Error Codes
        private const int NoErr = 0;                      // No error.
        /// <summary>
        /// These codes are the int results of the public operations and the client compares against
        /// them, so the numbers must stay as they are; 0 is the only success value.
        /// </summary>
        private const int InvalidXml = 3;                 // The xml is not compatible with the schema.
        private const int CommandParamterNullEmpty = 10;  // The Command Parameter was null or an empty string.
        private const int StringIsNullOrEmpty = 12;       // The passed in string is null or empty string.
        private const int UnknownClientId = 20;           // The Client Id passed in does not match with the current Client's Id.
        private const int NoClientToDisconnect = 21;      // No clients are registered.
        private const int NoDevice = 404;                 // No device available to connect to.
        private const int UnableToAddCommand = 500;       // Unable to queue command for device.
        private const int InternalErrDeviceManagerErr = 510;  // Unable to access device Manager object.
        private const int InternalErrRemotAudErr = 511;       // Unable to access the RemoteAud object.
        private const int InternalErrInvalidDataSchema = 512; // Data schema could not be read and parsed.
        private const int ErrorDataContainsAMTAS = 600;   // Data being saved contains AMTAS data and client does NOT have AMTAS mode enabled.
        private const int NotLicensed = 999;              // AMTAS license not found
        private const int HighFreqPhonesNotCalibrated = 899;  // High frequency phones not calibrated.
        private const int RemoteAudNotSupportedOnDevice = 900; // Remote Audiometry is not supported on the requested device.
        private const int ErrorCreatingRemoteAud = 901;       // Error requesting connection to the device.
        #endregion

        #region Instrument Ids
        /// <summary>
        /// Instrument ids compared against DeviceInformation.Instrument and
        /// SpiritDeviceSource.Instrument when choosing a device and when reporting the connected
        /// type.
        /// </summary>
        private const int ArmstrongInstrument = 1;
        private const int Spirit21CInstrument = 4;
        private const int SpiritXInstrument = 6;
        #endregion

        /// <summary>
        /// Fixed pipe address of this host; each client's callback endpoint is
        /// ".../IXTADORRemoteAudiometry/Client_" followed by its client Guid.
        /// </summary>
        private const string HostAutomatedAudUrl = "net.pipe://localhost/IXTADORRemoteAudiometry/Server";
        #endregion

        #region Private Members     //
        /// <summary>
        /// The list of SpiritDeviceSources (like devices).
        /// </summary>
        private readonly List<SpiritDeviceSource> spiritDeviceSources;

        [NotNull]
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>The client currently registered with this Host.</summary>
        private ClientInformation registeredClient;

        /// <summary>The connection the AA server has to talk to audiometer / spirit device.</summary>
        private IDeviceManager deviceManager = null;

        /// <summary>The Remote Audiometry Facade object.</summary>
        private IRemoteAudiometryFacade remoteFacade;

        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Cached data schema, filled on first read of RemoteAudDataSchemaSet and kept until the
        /// next connection.
        /// </summary>
        private XmlSchemaSet remoteAudDataSchemaSet;

        private XmlSchemaSet RemoteAudDataSchemaSet
        {
            get
            {
                // Without a device manager or RemoteAud there is nothing to read the schema from,
                // so null is returned and UpdateSessionData reports InternalErrInvalidDataSchema.
                if (deviceManager?.RemoteAud == null) /* XmlSchema set will also be null if this is the case. */
                {
                    return null;
                }

                // Once built, the cached set is returned until a new connection clears it, so each
                // device is validated against its own data schema.
                if (remoteAudDataSchemaSet != null)
                {
                    return remoteAudDataSchemaSet;
                }

                // The data schema is not cached.  Grab it from the device and cache it as an XmlSchema set.
                string dataSchema = deviceManager.RemoteAud.GetDataSchema();
                // The schema is added under the empty target namespace, so documents validated
                // against it must use no namespace for the schema's elements.
                remoteAudDataSchemaSet = new XmlSchemaSet();
                remoteAudDataSchemaSet.Add("", XmlReader.Create(new StringReader(dataSchema)));

                return remoteAudDataSchemaSet;
            }
        }

        #endregion

        // ---------------------------------------------------------------------
        // Constructor
        // ---------------------------------------------------------------------
        #region  Construction and Destruction  //
        /// <summary>
        /// AutomatedAudiometry.cs constructor.
        /// </summary>
        /// <param name="spiritDevices">Ref to a single object containing a list of all Spirit devices.</param>
        public AutomatedAudiometry(List<SpiritDeviceSource> spiritDevices)
        {
            // The aggregator is private to this instance and is handed to each
            // RemoteAudiometryFacade, so command results only reach the subscriptions made at the
            // end of this constructor.
            eventAggregator = new EventAggregator();
            spiritDeviceSources = new List<SpiritDeviceSource>();

            // The list passed in is copied, so devices added to it afterwards are neither chosen
            // nor watched for connection changes.
            foreach (var spiritDevice in spiritDevices)
            {
                spiritDeviceSources.Add(spiritDevice);
                spiritDevice.DeviceConnectionChanged += OnDeviceConnectionChanged;
            }

            //Start AutomatedAudiometry Service Host
            var host = new ServiceHost(this);
            // "BindingSettings" names a binding configuration that must be in the application
            // configuration; without it this constructor throws.
            var binding = new NetNamedPipeBinding("BindingSettings");
            host.AddServiceEndpoint(typeof(IAutomatedAudiometry), binding, HostAutomatedAudUrl);
            // The host is opened before the command-result subscriptions below, so a very early
            // call could queue a command before the responses are wired up.
            host.Open();

            // register for events from the RemoteAoFacade:
            eventAggregator.GetEvent<CommandExecutedStatusEvent>().Subscribe(CommandResponseEvent);
            // Both subscriptions bind to CommandResponseEvent by overload: Tuple<int,int> for
            // execution status and Tuple<int,string,int> for returned query data.
            eventAggregator.GetEvent<CommandQueryReturnExecuted>().Subscribe(CommandResponseEvent);
        }
        #endregion
        
        /// <summary>
        /// Called when the connection of a device has changed.
        /// </summary>
        /// <param name="obj"></param>
        private void OnDeviceConnectionChanged(SpiritDeviceSource obj)
        {
            var device = obj;
            // Any change on a device the registered client subscribed to is treated as a loss: the
            // client is told ToLostDevice and then disconnected, whatever IsEnabled now holds.
            if (device == null)
            {
                return;
            }
            logger.Info($"{device.Instrument.ToInstrumentString()}.  Connection Changed: {device.IsEnabled}");

            try
            {
                // Returns when no client is registered; nothing is reported and no cleanup runs.
                if (registeredClient == null)
                {
                    return;
                }
                // The lock is taken on the client object itself, and ProcessDisconnect sets
                // registeredClient to null inside it, so the check at 177 guards against another
                // thread having cleared it.
                lock (registeredClient)
                {
                    if (!registeredClient.InstrumentSubscriptions.Contains(device.DeviceInformation.Instrument))
                    {
                        return;
                    }
                    // there is a registered client and it is connected to the device...indicated it lost connection then clean up  
                    logger.Info("AA report Connection Lost");
                    // The lost-device notice has to go out before ProcessDisconnect, because that
                    // nulls registeredClient, which DeviceConnection needs to build the callback
                    // address.
                    DeviceConnection(device, ConnectionError.ToLostDevice);
                    if (registeredClient != null)
                    {
                        ProcessDisconnect(registeredClient.ClientData.ClientId);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged so a failing callback never reaches the device source
                // raising the event.
                logger.Error("Error in notifying registered clients: " + e.Message);
            }

        }

        /// <summary>
        /// Called when the button of interest gets released.
        /// </summary>
        /// <param name="key"></param>
        private void KeyboardOnKeyUp(Key key)
        {
            // Only the two patient buttons are forwarded; every other key is ignored. Key-up gives
            // the plain Up/Down response and key-down gives the Press variant.
            switch ((int)key)
            {
                case 4270: // BUTTON_A_ON
                    ReportPatientResponse(PatientResponse.PatientResponseUp);
                    break;
                case 4271: // BUTTON_B_ON
                    ReportPatientResponse(PatientResponse.PatientResponseDown);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when the button of interest gets pressed.
        /// </summary>
        /// <param name="key"></param>
        private void KeyboardOnKeyDown(Key key)
        {
            switch ((int)key)
            {
                case 4270: // BUTTON_A_ON
                    ReportPatientResponse(PatientResponse.PatientResponseUpPress);
                    break;
                case 4271: // BUTTON_B_ON
                    ReportPatientResponse(PatientResponse.PatientResponseDownPress);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Report the passed in patient response back to the Automated Audiometry client.
        /// </summary>
        /// <param name="response"></param>
        private void ReportPatientResponse(PatientResponse response)
        {
            try
            {
                // A new channel factory is made per notification and disposed at once, so no open
                // channel to the client is kept between events.
                var channelFactory = new ChannelFactory<IAutomatedAudiometryCallbacks>(
                       new NetNamedPipeBinding("BindingSettings"),
                       new EndpointAddress("net.pipe://localhost/IXTADORRemoteAudiometry/Client_"
                       + registeredClient.ClientData.ClientId));
                using (channelFactory)
                {
                    logger.Info("AAC.OnPatientResponse( res = {0})", response);
                    IAutomatedAudiometryCallbacks channel = channelFactory.CreateChannel();
                    // Uses registeredClient without a null check; if the client has just been
                    // disconnected the resulting exception is only logged.
                    channel.OnPatientResponse(registeredClient.ClientData.ClientId, response);
                }
            }
            catch (Exception e)
            {
                logger.Error("Error in ReportPatientResponse" + e.Message);
            }
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        public void Close()
        {
            try
            {
                // Each device goes through the connection-changed handler first so a registered
                // client on it gets a lost-device notice and is disconnected, and only then is the
                // handler detached.
                foreach (var device in spiritDeviceSources)
                {
                    OnDeviceConnectionChanged(device);
                    device.DeviceConnectionChanged -= OnDeviceConnectionChanged;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        #region //---------------------  IAutomatedAudiometry -------------------//

        ///  IAutomatedAudiometry -------------------------------------------  ///
        ///  Properties  //
        ///  Methods     //
        public string RemoteAudCommandSchema { get; private set; }

        /// <summary>
        /// Returns true if we should modify the command schema for SPIRIT imitating Armstrong commands.
        /// </summary>
        /// <returns></returns>
        private bool ShouldUpdateCommandSchema()
        {
            var spirit = deviceManager?.DeviceSource;
            var device = spirit;
            if (device == null)
            {
                return false;
            }
            if (device.IsSpiritIAudiometer())
            {
                return true;
            }
            if (device.Instrument != Spirit21CInstrument)
            {
                return false;
            }
            // Major and minor both have to match, e.g. 2.0 and 2.0.5 qualify, while 2.1 or 1.0 do
            // not.
            var firmware = device.FirmwareVersion;
            return (firmware.Major == 2 && firmware.Minor == 0);
        }

        /// <summary>
        /// Modify the SPIRIT remote audiometry command schema on legacy (2.0) firmware so
        /// that it imitates Armstrong.
        /// </summary>
        /// <param name="xsdData"></param>
        /// <returns></returns>
        private string UpdateCommandSchema(string xsdData)
        {
            // Make the changes only if this is a Spirit device...
            if (!ShouldUpdateCommandSchema())
            {
                return xsdData;
            }

            // Insert these so it imitates Armstrong
            System.Text.RegularExpressions.Match waveMatch = Regex.Match(xsdData, "<xs:enumeration value=\"WaveFile\" />");
            // The text match is exact, including the space before "/>"; a schema written
            // differently is passed through unchanged and no error is raised.
            if (waveMatch.Success)
            {
                // Three enumeration values go straight after the WaveFile value so the command set
                // accepts License, NextCalibration and LastCalibration requests.
                xsdData = xsdData.Insert(waveMatch.Index + waveMatch.Length, "<xs:enumeration value=\"License\"/> " + 
                                                                             "<xs:enumeration value=\"NextCalibration\"/>" + 
                                                                             "<xs:enumeration value=\"LastCalibration\"/>");
            }

            // The first match is taken; re-searching xsdData after the first insert is safe
            // because that insert only adds text after WaveFile.
            System.Text.RegularExpressions.Match settingMatch = Regex.Match(xsdData, "<xs:element name=\"Setting\" type=\"SettingType\" />");
            if (settingMatch.Success)
            {
                // The License element is added right after the Setting element, with any number of
                // Feature children and LicenseNumber/LicenseCode attributes.
                xsdData = xsdData.Insert(settingMatch.Index + settingMatch.Length, "<xs:element name=\"License\">" +
                                                                                   "<xs:complexType>" +
                                                                                   "<xs:sequence>" +
                                                                                   "<xs:element name=\"Feature\" type=\"xs:string\" minOccurs=\"0\" maxOccurs=\"unbounded\"/>" +
                                                                                   "</xs:sequence>" +
                                                                                   "<xs:attribute name=\"LicenseNumber\" type=\"xs:string\"/>" +
                                                                                   "<xs:attribute name=\"LicenseCode\" type=\"xs:string\"/>" +
                                                                                   "</xs:complexType>" +
                                                                                   "</xs:element>");
            }
            return xsdData;
        }

        private int CreateRemoteAudConnection()
        {
            int errorCode = NoErr;

            try
            {
                // The device must be prepared before the schema is read; an uncalibrated
                // high-frequency phone is returned as its own code so the caller can still go on
                // connecting.
                PrepareConnectErrors prepareErrorCode = deviceManager.PrepareDevice();

                if (prepareErrorCode != PrepareConnectErrors.NoErr)
                {
                    if (prepareErrorCode == PrepareConnectErrors.HighFreqPhonesNotCalibrated)
                    {
                        // The code is kept and returned at the end, after the facade is created
                        // and keys are hooked.
                        errorCode = HighFreqPhonesNotCalibrated;
                    }
                    else
                    {
                        logger.Info($"Error preparing device: {prepareErrorCode}");
                        return ErrorCreatingRemoteAud;
                    }
                }

                try
                {
                    // Get the non-modified, raw command schema from the device
                    string rawSchema = deviceManager.RemoteAud.GetCommandSchema();
                    // The stored schema is the possibly modified one; GetCommandSchema returns
                    // this and the facade validates commands against it.
                    RemoteAudCommandSchema = UpdateCommandSchema(rawSchema);

                    // The facade receives the shared eventAggregator so its command results reach
                    // the subscriptions made in the constructor.
                    remoteFacade = new RemoteAudiometryFacade(RemoteAudCommandSchema, eventAggregator, deviceManager, true);
                }
                catch (Exception ex)
                {
                    logger.Info($"Unable to get Command Schema during connection creation, exception: {ex}");
                    return ErrorCreatingRemoteAud;
                }

                // Patient button events are only hooked when the device has a keyboard;
                // ProcessDisconnect unhooks them under the same check.
                if (deviceManager.Keyboard != null)
                {
                    deviceManager.Keyboard.KeyDown += KeyboardOnKeyDown;
                    deviceManager.Keyboard.KeyUp += KeyboardOnKeyUp;
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Exception during connection creation, exception: {ex}");
                errorCode = ErrorCreatingRemoteAud;
            }

            return errorCode;
        }

        /// <summary>
        ///Get the current audiometer InterOperable Schema document. 
        ///The consumer needs to dynamically retrieve Data schema from API 
        ///before each XML manipulation. 
        /// </summary>
        /// <returns>String of the Data schema</returns>
        public string GetDataSchema()
        {
            logger.Info("AA.GetDataSchema");
            try
            {
                // Reads the schema fresh from the device each time, unlike RemoteAudDataSchemaSet,
                // which caches it; returns an empty string when not connected.
                if ((deviceManager?.RemoteAud != null) && deviceManager.IsConnected)
                {
                    // get the data schema from the device: !! The device needs to be connected.
                    return deviceManager.RemoteAud.GetDataSchema();
                }
            }
            catch (Exception e)
            {
                logger.Error($"Exception in AA.GetDataSchema. exception: {Environment.NewLine}{e}");
            }
            logger.Info($"Unable to get Data Schema {(deviceManager != null)}, {deviceManager?.RemoteAud != null}. {(deviceManager != null && deviceManager.IsConnected)}");
            return string.Empty;
        }

        /// <summary>
        /// This methods returns the Command Schema. ( the schema set is determined by 
        /// firmware, hardware, and model. )
        /// </summary>
        /// <returns> Command Schema </returns>
        public string GetCommandSchema()
        {
            logger.Info("AA.GetCommandSchema");
            try
            {
                if ((deviceManager?.RemoteAud != null) && deviceManager.IsConnected)
                {
                    return RemoteAudCommandSchema;
                }
            }
            catch (Exception e)
            {
                logger.Error($"Exception in AA.GetCommandSchema. exception: {Environment.NewLine}{e}");
            }
            logger.Info($"Unable to get Command Schema {deviceManager != null}, {deviceManager?.RemoteAud != null}. " +
                $"{deviceManager != null && deviceManager.IsConnected}");
            return string.Empty;
        }

        /// <summary>
        /// The function clears all variables associated with a test session on the audiometer device.
        /// </summary>
        public void ClearSession()
        {
            logger.Info("AA.ClearSession");
            try
            {
                // Besides a connection, the device source must still be enabled; otherwise the
                // session is left and only a log line is written.
                if (deviceManager?.RemoteAud != null && deviceManager.IsConnected && deviceManager.DeviceSource.IsEnabled)
                {
                    deviceManager.RemoteAud.ClearSession();
                    return;
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception in AA.ClearSession. exception: {0}{1}", Environment.NewLine, e);
            }
            logger.Info($"Unable to get CClear Session {deviceManager != null}, {deviceManager?.RemoteAud != null}. " +
                $"{deviceManager != null && deviceManager.IsConnected}");
        }

        /// <summary>
        /// This function gets the current session ID  - to use this service the 
        /// client will need to request connect again.
        /// </summary>
        /// <returns>The session ID string.</returns>
        public Guid GetSessionID()
        {
            logger.Info("AA.GetSessionID");
            try
            {
                if ((deviceManager?.RemoteAud != null) && deviceManager.IsConnected)
                {
                    return deviceManager.RemoteAud.SessionID;
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception in AA.GetSessionID. exception: {0}{1}", Environment.NewLine, e);
            }
            logger.Info($"Unable to get sessionID {deviceManager != null}, {deviceManager?.RemoteAud != null}. " +
                $"{deviceManager != null && deviceManager.IsConnected}");
            // Guid.Empty is the no-session answer when there is no connected device or the read
            // failed.
            return Guid.Empty;
        }

        /// <summary>
        /// This function requests the audiometry interface service to disconnect the client.
        /// </summary>
        /// <param name="clientId">The client's Guid.</param>
        /// <returns>Returns the result code.</returns>
        public int RequestDisconnect(Guid clientId)
        {
            logger.Info("AA.RequestDisconnect");
            // Only the client that is registered now may disconnect; any other Guid gets
            // UnknownClientId and nothing changes.
            if (registeredClient == null)
            {
                logger.Info("AA.RequestDisconnect -- no client to disconnect");
                return NoClientToDisconnect;
            }
            if (!registeredClient.ClientData.ClientId.Equals(clientId))
            {
                logger.Info("AA.RequestDisconnect -- clientId does not match current client.");
                return UnknownClientId;
            }

            /* Process the disconnect on a background thread.  This allows this RequestDisconnect operation to return immediately which might then
             * service the client disconnect event which that thread initiated before invoking this call.
            */
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (registeredClient != null)
                    {
                        ProcessDisconnect(clientId);
                    }
                }
                catch (Exception e)
                {
                    logger.Error("Exception in AA.RequestDisconnect. Exception:{0}{1}", Environment.NewLine, e);
                }
            });

            logger.Info("AA.RequestDisconnect return: NoErr");
            return NoErr;
        }

        /// <summary>
        /// This method is called by the client to create a connection with the Automated Audiometry service. Calling RequestConnect 
        /// with a client ID that is not already registered with the host will cause the AutomatedAudiometry service to 
        /// begin queuing events. Calling RequestConnect with a client ID that was previously registered would cause the service 
        /// to re-register the client callbacks and send the items in the queue that have been queued since the client 
        /// unregistered. After events have been sent from the queue the queue would be destroyed but the service would continue 
        /// queuing events until the Client's ClientId is removed from the AutomatedAudiometry Service.
        /// </summary>
        /// <param name="clientId">The client ID to register queuing for and use in the pipe name</param>
        /// <returns> ErrorCode. 0 = Success. Greater than 0 means failure. </returns>
        public int RequestConnect(Guid clientId) 
        {
            logger.Info("AA.RequestConnect()");

            // Devices are taken in the order of the list passed to the constructor, and the first
            // enabled one that supports remote audiometry is used.
            var enabledSpiritDevices = spiritDeviceSources.Where(hardware => hardware.IsEnabled).ToList();
            if (enabledSpiritDevices.Count == 0)
            {
                logger.Info("AA.RequestConnect -- NoDevice");
                return NoDevice;
            }

            var remoteAudSpiritDevices = enabledSpiritDevices.Where(device => device.RemoteAudSupport()).ToList();
            if (remoteAudSpiritDevices.Count == 0)
            {
                logger.Info("AA.RequestConnect -- Device does not support Remote Audiometry");
                return RemoteAudNotSupportedOnDevice;
            }

            // Arbitrarily choose which device to use the first in the filtered list.
            var spiritDevice = remoteAudSpiritDevices.First();

            return RequestConnectCommon(clientId, spiritDevice);
        }

        /// <summary>
        /// This method is called by the client to create a connection with the Automated Audiometry service. Calling RequestConnect 
        /// with a client ID that is not already registered with the host will cause the AutomatedAudiometry service to 
        /// begin queuing events. Calling RequestConnect with a client ID that was previously registered would cause the service 
        /// to re-register the client callbacks and send the items in the queue that have been queued since the client 
        /// unregistered. After events have been sent from the queue the queue would be destroyed but the service would continue 
        /// queuing events until the Client's ClientId is removed from the AutomatedAudiometry Service.
        /// </summary>
        /// <param name="clientId">The client ID to register queuing for and use in the pipe name</param>
        /// <param name="instrument">Instrument type to connect</param>
        /// <returns> ErrorCode. 0 = Success. Greater than 0 means failure. </returns>
        public int RequestConnect(Guid clientId, LanmeDex instrument)
        {
            logger.Info("AA.RequestConnect to {0}", instrument);

            var instrumentId = instrument.ToIxtadorInstrumentConstant();

            // First look for a device of the right instrument type.
            var enabledSpiritDevices = 
                spiritDeviceSources.Where(hardware => hardware.IsEnabled && hardware.DeviceInformation.Instrument == instrumentId).ToList();


            // If not found look for a spirit with the ear we need..
            if (enabledSpiritDevices.Count == 0)
            {
                // Fallback: an AvSoft request tries a Spirit 21C and any other instrument tries a
                // Spirit X; from here instrumentId names the fallback type.
                instrumentId = instrument == LanmeDex.AvSoft ? Spirit21CInstrument : SpiritXInstrument;
                enabledSpiritDevices = spiritDeviceSources
                    .Where(hardware => hardware.IsEnabled && hardware.DeviceInformation.Instrument == instrumentId)
                    .ToList();
            }

            // If still not found, return not found.
            if (enabledSpiritDevices.Count == 0)
            {
                logger.Info("AA.RequestConnect -- NoDevice");
                return NoDevice;
            }

            // Make sure the device that should be connected to support remote audiometry.
            // If not, then return a value telling the connector that.
            var remoteAudSpiritDevices = enabledSpiritDevices.Where(device => device.RemoteAudSupport() &&
                                 device.DeviceInformation.Instrument == instrumentId).ToList();
            if (remoteAudSpiritDevices.Count == 0)
            {
                logger.Info("AA.RequestConnect -- Device does not support Remote Audiometry");
                return RemoteAudNotSupportedOnDevice;
            }

            // Arbitrarily choose which device to use the first in the filtered list.
            var spiritDevice = remoteAudSpiritDevices.First();

            return RequestConnectCommon(clientId, spiritDevice);
        }

        /// <summary>
        /// This method creates the connection and returns the result value.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="spiritDevice"></param>
        /// <returns></returns>
        private int RequestConnectCommon(Guid clientId, SpiritDeviceSource spiritDevice)
        {
            var chosenDevice = spiritDevice;
            if (spiritDevice.IxtadorSecureCommunication != null && spiritDevice.IxtadorSecureCommunication.IsSecureCommEnabled)
            {
                logger.Info($"AA.RequestConnect: AES Encryption enabled");
            }
            else
            {
                logger.Info($"AA.RequestConnect: AES Encryption disabled");
            }

            // A new connect always replaces the present client: the old one is disconnected and
            // told so before the new one is registered.
            if (deviceManager != null)
            {
                // we don't allow connect if there is already a client connected.
                ProcessDisconnect(registeredClient.ClientData.ClientId);
            }

            // The client is registered before the licence check, so a NotLicensed result still
            // leaves this client and its device manager in place.
            registeredClient = new ClientInformation(clientId, chosenDevice.DeviceInformation.Instrument);
            var clientStr = registeredClient.ClientData.AmtasMode ? "AMTAS client" : clientId.ToString();
            logger.Info("AA.RequestConnect client -- {0}", clientStr);

            deviceManager = new DeviceManager(chosenDevice, registeredClient.GetClientData());
            remoteAudDataSchemaSet = null;

            // AMTAS clients need the "IXTADOR-AMTAS" licence on the device; other clients skip this
            // check.
            if (registeredClient.ClientData.AmtasMode && !deviceManager.CheckForLicence("IXTADOR-AMTAS"))
            {
                logger.Info("AA.RequestConnect -- AMTAS not licensed on device");
                return NotLicensed;
            }

            // Connect to the device.  Note: This is done on a background thread so there is time to update the UI and such.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    EstablishConnection(chosenDevice, clientStr);
                }
                catch (Exception e)
                {
                    logger.Error("Exception raised while establishing connection to device: {0}{1}", Environment.NewLine, e);
                }
            });

            logger.Info("AA.RequestConnect return: NoErr");
            return NoErr;
        }

        /// <summary>
        /// Checks run in this order, so the result code shows the first failing step: no manager
        /// 510, no RemoteAud 511, empty data 12, parse or schema failure 3, missing schema 512,
        /// AMTAS data from a non-AMTAS client 600; otherwise the device's own result is returned.
        /// </summary>
        public int UpdateSessionData(string data)
        {
            if (deviceManager == null)
            {
                logger.Info("UpdateSessionData could not access deviceManager(ret 510):");
                return InternalErrDeviceManagerErr;
            }
            if (deviceManager.RemoteAud == null)
            {
                logger.Info("UpdateSessionData could not access RemoteAud(ret 511):");
                return InternalErrRemotAudErr;
            }

            if (string.IsNullOrEmpty(data))
            {
                logger.Info("RemoteAud Data null or empty(ret 12):");
                return StringIsNullOrEmpty;
            }
            
            try
            {
                XDocument testDoc = XDocument.Parse(data);
                XmlSchemaSet xmlSchemaSet = RemoteAudDataSchemaSet;
                if (xmlSchemaSet == null)
                {
                    logger.Info("RemoteAud could not get data schema");
                    return InternalErrInvalidDataSchema;
                }
                // Validate with a null handler throws on the first schema error, which the catch
                // below turns into InvalidXml.
                testDoc.Validate(xmlSchemaSet, null);

                // Validate data to disallow non AMTAS clients from writing AMTAS data.
                var amtasResults = testDoc.Descendants("AMTASResults").ToList();
                // An AMTASResults element anywhere in the document is refused unless the client is
                // in AMTAS mode.
                if (!registeredClient.ClientData.AmtasMode && amtasResults.Any())
                {
                    logger.Error("Error: Generic Automated Audiometry client writting AMTAS exclusive data.");
                    return ErrorDataContainsAMTAS;
                }
            }
            catch (Exception e)
            {
                logger.Error($"Exception validating RemoteAud Data (ret 3): {e}");
                return InvalidXml;
            }

            return deviceManager.RemoteAud.UpdateRemoteAudData(data);
        }

        /// <summary>
        /// Returns information about this assembly.
        /// </summary>
        /// <returns>The assembly's version information.</returns>
        public string GetVersionInfo()
        {
            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;

                string tail = string.Empty;
                if (deviceManager?.SpiritHardware != null)
                {
                    var source = spiritDeviceSources.Find(d => d.Device == deviceManager.SpiritHardware);
                    if (source != null)
                    {
                        tail = $", {source.Instrument.ToInstrumentString()}: {source.FirmwareVersion}";
                    }
                }

                var ret = $"IS: {version}{tail}";
                logger.Info($"GetVersionInfo: {ret}");
                return ret;
            }
            catch (Exception e)
            {
                logger.Error("Exception during GetVersion Info. Exception: {0}{1}", Environment.NewLine, e);
            }
            return string.Empty;
        }

        /// <summary>
        /// This function is called to execute a remote audiometry setting or command.
        /// </summary>
        /// <param name="command">  Xml string containing the remote audiometry command to execute.  
        ///                         <xs:schema id="command" type="command/"
        ///                         <xml version="1.0" standalone="yes">
        ///                         <Command id="Command.ActiveEar.0" type="Setting">
        ///                             <value xml:space="preserve">RightEar</value>
        ///                         </Command>
        ///                         </xml>
        ///                         </xs:schema>
        /// </param>
        /// <returns> 0 means Success. It is expected that the command response will be 
        ///           sent to the OnCommandResponse event.
        ///           Non-0 means that an error occurred while validating the xml against the CommandSchema.
        ///           The schema can change based on the device hardware, firmware, and model. </returns>
        public int ExecuteCommand(string command)
        {
            if (remoteFacade == null)
            {
                logger.Info("AA.ExecuteCommand: Unable to AddCommand to Queue");
                return UnableToAddCommand;
            }

            if (string.IsNullOrEmpty(command))
            {
                logger.Info("AA.ExecuteCommand: command is null or empty");
                return CommandParamterNullEmpty;
            }
            int ret;
            try
            {
                var doc = XDocument.Parse(command);
                // The command is queued before its id is read, so a document without a Command
                // element or id attribute is queued and still gets InvalidXml back.
                ret = remoteFacade.QueueCommand(doc);
                var cmdid = doc.Descendants("Command").ToList().First().Attributes()
                    .Where(x => x.Name.ToString().Equals("id")).First().Value;
                logger.Info($"AA.ExecuteCommand: Queue command id = {cmdid}");
            }
            catch (Exception e)
            {
                ret = InvalidXml;
                logger.Error("Exception during AA.ExecuteCommand (during xml validate) Exception: {0}{1}", Environment.NewLine, e);
            }
            return ret;
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        private void ProcessDisconnect(Guid clientId)
        {
            logger.Info("Processing Disconnect Request");

            // Create callback endpoint
            var binding = new NetNamedPipeBinding();
            var clientPipe = "net.pipe://localhost/IXTADORRemoteAudiometry/Client_";
            var channelFactory = new ChannelFactory<IAutomatedAudiometryCallbacks>(binding, new EndpointAddress(clientPipe + clientId));
            using (channelFactory)
            {
                // The session is cleared and the keys unhooked before Disconnect, while the device
                // can still be reached.
                if (deviceManager?.DeviceSource.Device != null)
                {
                    if (deviceManager.IsConnected && deviceManager.DeviceSource.IsEnabled)
                    {
                        deviceManager.RemoteAud?.ClearSession();
                    }
                    if (deviceManager.Keyboard != null)
                    {
                        deviceManager.Keyboard.KeyDown -= KeyboardOnKeyDown;
                        deviceManager.Keyboard.KeyUp -= KeyboardOnKeyUp;
                    }

                    deviceManager.LogDisconnect();
                    deviceManager.Disconnect();
                    // PC control mode is cleared after Disconnect, so the device returns to local
                    // operation.
                    deviceManager.SetPcControlMode = false;
                    deviceManager = null;
                }

                // The facade stops after the device manager is released; a positive return is the
                // time-out in milliseconds spent waiting for the queue.
                if (remoteFacade != null)
                {
                    int timeoutMs = remoteFacade.Stop();
                    if (timeoutMs > 0)
                    {
                        logger.Info($"time-out occurred during command queue stop: {timeoutMs}");
                    }
                    remoteFacade = null;
                }

                // Handles a manager that is set while its device source has no hardware object,
                // which the block above skips.
                if (deviceManager != null)
                {
                    deviceManager.Disconnect();
                    deviceManager = null;
                }

                // deregister from the eventStore so we not longer expect to receive 
                // events.  A requirement to have future events saved queued / held for
                // a new registered client.
                if (registeredClient != null)
                {
                    registeredClient.Dispose();
                    registeredClient = null;
                }

                // Call OnDeviceDisconnected callback
                logger.Info("AAC.OnDeviceDisconnected");
                // The client gets OnDeviceDisconnected after all state is cleared; a failure here
                // goes to the caller, whose catch logs it.
                IAutomatedAudiometryCallbacks channel = channelFactory.CreateChannel();
                channel.OnDeviceDisconnected(clientId);
            }
        }


        /// <summary>
        /// Establish a device connection.
        /// </summary>
        /// <param name="spiritDevice">The device to connect to.</param>
        /// <param name="clientStr"></param>
        private void EstablishConnection(SpiritDeviceSource spiritDevice, string clientStr)
        {
            // Set-up the Spirit hardware with a remote audiometry connection.
            var errorCode = CreateRemoteAudConnection();

            // Only a general failure aborts; an uncalibrated high-frequency phone lets the
            // connection go on.
            if (errorCode == ErrorCreatingRemoteAud)
            {
                DeviceConnection(spiritDevice, ConnectionError.SpiritConnectionFailed);
                throw new Exception("Error Creating RemoteAud");
            }

            deviceManager.LogConnectionToDevice(clientStr);

            // The calibration warning only goes to AMTAS clients and comes before the final
            // NoError notice, so an AMTAS client receives two OnDeviceConnected calls.
            if (errorCode == HighFreqPhonesNotCalibrated && registeredClient.ClientData.AmtasMode)
            {
                DeviceConnection(spiritDevice, ConnectionError.ToHighFreqPhonesNotCalibrated);
            }
            // PC control mode must be on before the session clear and the NoError notice, so the
            // client only hears of the connection once the device takes remote commands.
            deviceManager.SetPcControlMode = true;

            // this call ensures that no Patient is currently in session on the device.  It clears the remote audiometry session.
            deviceManager.RemoteAud.ClearSession();

            // Call call back OnDeviceConnected
            // Normally an error condition is not reported to the AA service.  When it is wee will set the ConnectionError message to other than "NoError."
            DeviceConnection(spiritDevice, ConnectionError.NoError);
        }

        private void DeviceConnection(SpiritDeviceSource device, ConnectionError status)
        {
            try
            {
                var channelFactory = new ChannelFactory<IAutomatedAudiometryCallbacks>(
                       new NetNamedPipeBinding("BindingSettings"),
                       new EndpointAddress("net.pipe://localhost/IXTADORRemoteAudiometry/Client_"
                       + registeredClient.ClientData.ClientId));
                using (channelFactory)
                {
                    IAutomatedAudiometryCallbacks channel = channelFactory.CreateChannel();

                    try
                    {
                        // The serial number is only sent when the status is NoError; for any error
                        // status an empty string is sent.
                        channel.OnDeviceConnected(device.Instrument.ToIxtadorInstrumentEnum(), status == ConnectionError.NoError ? device.SerialNumber : "", status);
                        logger.Info("AAC.OnDeviceConnected: {0} {1}, {2}",
                            device.Instrument.ToInstrumentString(), status == ConnectionError.NoError ? device.SerialNumber : "", status);
                    }
                    catch (Exception e)
                    {
                        logger.Error($"Exception in DeviceConnection on Spirit device: {device.Device}");
                        logger.Error(e);
                        logger.Info($"Retry connection as an Armstrong device");
                        // When the first call fails, the same notice is sent again reporting an
                        // Armstrong instrument.
                        channel.OnDeviceConnected(ArmstrongInstrument.ToIxtadorInstrumentEnum(), status == ConnectionError.NoError ? device.SerialNumber : "", status);
                        logger.Info("AAC.OnDeviceConnected: {0} {1}, {2}",
                            ArmstrongInstrument, status == ConnectionError.NoError ? device.SerialNumber : "", status);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error($"Exception in DeviceConnection on Spirit device: {device.Device}");
                logger.Error(e);
            }
        }

        /// <summary>
        /// Forwards a command's execution status: Item1 is the command id and Item2 the result.
        /// </summary>
        private void CommandResponseEvent(Tuple<int, int> result)
        {
            try
            {

                var channelFactory =
                    new ChannelFactory<IAutomatedAudiometryCallbacks>(new NetNamedPipeBinding("BindingSettings"),
                        new EndpointAddress("net.pipe://localhost/IXTADORRemoteAudiometry/Client_" + registeredClient.ClientData.ClientId));
                using (channelFactory)
                {
                    logger.Info($"AAC.OnCommandNotification cmdid = {result.Item1}, result = {result.Item2}");
                    IAutomatedAudiometryCallbacks channel = channelFactory.CreateChannel();
                    channel.OnCommandNotification(result.Item1, result.Item2);
                }
            }
            catch (Exception e)
            {
                logger.Info(e);
            }
        }

        /// <summary>
        /// Forwards returned query data: Item1 is the command id, Item2 the data and Item3 the
        /// result; the client receives them in the order id, result, data.
        /// </summary>
        private void CommandResponseEvent(Tuple<int, string, int> result)
        {
            try
            {
                var channelFactory =
                    new ChannelFactory<IAutomatedAudiometryCallbacks>(new NetNamedPipeBinding("BindingSettings"),
                        new EndpointAddress("net.pipe://localhost/IXTADORRemoteAudiometry/Client_" + registeredClient.ClientData.ClientId));
                using (channelFactory)
                {
                    logger.Info($"AAC.OnCommandNotificationDataReturn cmdid = {result.Item1}, result = {result.Item3}, dataLength = {result.Item2.Length}");
                    IAutomatedAudiometryCallbacks channel = channelFactory.CreateChannel();
                    channel.OnCommandNotificationDataReturn(result.Item1, result.Item3, result.Item2);
                }
            }
            catch (Exception e)
            {
                logger.Info(e);
            }
        }

        /// <summary>
        /// Only the command queue is stopped; the device stays connected and the service host stays
        /// open.
        /// </summary>
        public void Dispose()
        {
            remoteFacade?.Stop();
        }

        /// <summary>
        /// This method is called by the client to create a connection with the Automated Audiometry service. 
        /// Calling RequestConnect with a client ID that is not already registered with the host will cause 
        /// the AutomatedAudiometry service to begin queuing events. 
        /// Calling RequestConnect with a client ID that was previously registered would cause the service to 
        /// re-register the client callbacks and send the items in the queue that have been queued since the 
        /// client unregistered. After events have been sent from the queue the queue would be destroyed but 
        /// the servicewould continue queuing events until the Client's ClientId is removed from the 
        /// AutomatedAudiometry Service.
        /// </summary>
        /// <param name="clientId">The client ID to register queuing for and use in the pipe name</param>
        /// <param name="instrument">Instrument type to connect</param>
        /// <returns> ErrorCode. 0 = Success. Greater than 0 means failure. </returns>
        public int RequestConnectEx(Guid clientId, int instrument)
        {
            logger.Info("AA.RequestConnect to {0}", instrument);

            var instrumentId = instrument;

            // First look for a device of the right instrument type.
            var enabledSpiritDevices = spiritDeviceSources.Where(hardware =>
            hardware.IsEnabled && hardware.DeviceInformation.Instrument == instrumentId).ToList();


            // This second search uses the same filter as the first, so it finds nothing new;
            // unlike the LanmeDex overload, there is no Spirit fallback.
            if (enabledSpiritDevices.Count == 0)
            {
                enabledSpiritDevices = spiritDeviceSources
                    .Where(hardware => hardware.IsEnabled && hardware.DeviceInformation.Instrument == instrumentId)
                    .ToList();
            }

            // If still not found, return not found.
            if (enabledSpiritDevices.Count == 0)
            {
                logger.Info("AA.RequestConnect -- NoDevice");
                return NoDevice;
            }

            // Make sure the device that should be connected to support remote audiometry.
            // If not, then return a value telling the connector that.
            var remoteAudSpiritDevices = enabledSpiritDevices.Where(device => device.RemoteAudSupport() &&
                                 device.DeviceInformation.Instrument == instrumentId).ToList();
            if (remoteAudSpiritDevices.Count == 0)
            {
                logger.Info("AA.RequestConnect -- Device does not support Remote Audiometry");
                return RemoteAudNotSupportedOnDevice;
            }

            // Arbitrarily choose which device to use the first in the filtered list.
            var spiritDevice = remoteAudSpiritDevices.First();

            return RequestConnectCommon(clientId, spiritDevice);

        }
        #endregion
    }
}
