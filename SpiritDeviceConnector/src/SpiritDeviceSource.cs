namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    using CommonInterfaceDefs.SpiritII;
    using CommonInterfaceDefs.SpiritII.Old;
    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.GeneralHardware.Auxiliary;
    using ZALNERO.Common.GeneralHardware.DeviceSync;
    using IPatient = Ixtador.Spirit.ClinicInformation.Interface.IPatient;
    using IPatientList = Ixtador.Spirit.ClinicInformation.Interface.IPatientList;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.ModelProperties;
    using ValbeLia.IxtadorCore.Framework;
    using Ixtador.Spirit.ClinicInformation.Interface;
    using IxtadorCore.Xml;
    using NLog;
    using ValbeLia.Instruments.Common;
    using Properties;
    using PublicInterface;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Xml;
    using System.Xml.Linq;
    using EvnoVik;
    using Timer = System.Timers.Timer;
    using Instruments = ValbeLia.Instruments.Common.Instrument;

    /// <summary>
    ///     This class monitors the following Spirit Devices
    ///     - Audiometer (AudioStar Pro or AudioStar Pro Plus or Spirit II)
    ///     - Tymp (TympStar)     
    ///     - Pello
    /// </summary>
    public class SpiritDeviceSource : DeviceSource
    {
        /// <summary>
        ///     Logging object
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Default serial number
        /// </summary>
        private static readonly ShortText DefaultSerialNumber = new ShortText(Resources.UnknownSerialNumberValuePhrase);

        /// <summary>
        /// Extended license keys.
        /// </summary>
        private static List<string> AudLicenseFeatureKeys = new List<string>()
        {
             "IXTADOR-AMTAS",
             "Ixtador-Cloud Upload",
             "PelloBellSpeech",
             "PelloSpecialTests",
             "PelloHighFreq"
        };

        private static List<string> AudSpiritILicenseFeatureKeys = new List<string>()
        {
             "Ixtador-Cloud Upload"
        };

        /// <summary>
        ///     Remote PDF printing puesdo Preferences
        ///     These enums should match the Spirit Instrument Service's RemotePrintOption 
        ///     enum as defined in the ValbeLia.XInstrumentService.SpiritII.csproj file.
        /// </summary>
        private const int RemotePrintStatusOk = 0;
        private const int RemotePrintStatusInvalidOption = 1;
        private const int RemotePrintStatusInvalidDevicePdfSettingsFolder = 2;

        private readonly SpiritDeviceFanboy spiritDeviceFanboy;

        private List<string> audLicenseFeatures;

        // Need to store the extended license list because it is needed by the SendAudData() method.
        private List<string> audExtendedLicenseFeatures;

        /// <summary>
        /// Device Sync instance
        /// </summary>
        private IDeviceSync deviceSync;

        /// <summary>
        ///     Remote PDF printing puesdo Preferences
        /// </summary>
        private string transferDirectory;
        private string remotePrintDirectory;

        /// <summary>
        /// Device Notification instance
        /// </summary>
        private INotify deviceNotify;

        /// <summary>
        ///     Device communication handle
        /// </summary>
        private IIxtadorDataTransfer ixtadorDataTransfer;
        private IIxtadorRemotePrint ixtadorRemotePrint;
        private IIxtadorFileHandler ixtadorFileHandler;

        /// <summary>
        ///     Hardware instance of the device
        /// </summary>
        private IGeneralHardware spiritHardware;

        /// <summary>
        /// Flag if the Saved Session Transfer Message should update the attentional point of the device when received
        /// </summary>
        private bool updateDateTime;

        /// <summary>
        /// Timer to check periodically if the device has the right date and time
        /// </summary>
        private readonly Timer updateDateTimeTimer = new Timer(new TimeSpan(0, 1, 0, 0).TotalMilliseconds);   //  one hour work timer

        private Timer communicationsErrorReconnectTimer;

        /// <summary>
        /// Initializes a new instance of the SpiritDeviceSource class.
        /// </summary>
        /// <param name="usbVid">
        /// The usb vid.
        /// </param>
        /// <param name="usbPid">
        /// The usb pid.
        /// </param>
        /// <param name="instrument">
        /// The instrument.
        /// </param>
        public SpiritDeviceSource(int usbVid, int usbPid, int instrument)
            : base(instrument)
        {
            // The fanboy is created and subscribed before the timer flag is set. When
            // UpdateDateTime is set here, no hardware is attached yet, so the timer stays stopped
            // until a device connects.
            this.spiritDeviceFanboy = new SpiritDeviceFanboy(usbVid, usbPid, instrument);
            this.spiritDeviceFanboy.PropertyChanged += this.OnSpiritDeviceFanboyPropertyChangedEvent;
            this.updateDateTimeTimer.Elapsed += this.OnUpdateDateTimerElapsed;
            this.UpdateDateTime = true;
        }

        /// <summary>
        /// When the spirit device fan boy current device property
        /// changes.This handler is registered events to all the
        /// interface implementations that indicate there are
        /// changes in data stored in the instrument, i.e. sessions,
        /// Saved Sessions, patient list, configuration, etc.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSpiritDeviceFanboyPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != SpiritDeviceFanboy.CurrentDevicePropertyName)
            {
                return;
            }

            log.Info("Method Entry: OnSpiritDeviceFanboyPropertyChangedEvent(...)");

            var spirit = sender as SpiritDeviceFanboy;
            if (spirit == null)
            {
                return;
            }

            int spiritDeviceType = spirit.DeviceType;

            // If this SpiritDeviceSource had previously connected to a spirit hardware
            // then disconnect from it 
            if (this.spiritHardware != null)
            {
                // Disable the device ConnectionInfo; invoke handlers to indicate this
                this.DeviceInformation.IsEnabled = false;
                this.DeviceConnectionChanged?.Invoke(this);

                // unregister event handlers for spirit hardware
                if (this.deviceSync != null)
                {
                    // A failure while unsubscribing from the old device is only logged, so that
                    // the switch to the new hardware still goes ahead.
                    try
                    {
                        this.deviceSync.DataTransferEvent -= this.OnDataTransferEvent;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                    }

                    this.deviceSync = null;
                }

                if (this.deviceNotify != null)
                {
                    // The SessionTransfer and PatientListRequested handlers are removed only while
                    // the fanboy still reports hardware. deviceNotify is cleared in both cases.
                    if (this.spiritDeviceFanboy.CurrentDeviceHardware != null)
                    {
                        this.deviceNotify.SessionTransfer -= this.OnSavedSessionTransfer;
                        this.deviceNotify.PatientListRequested -= this.OnPatientListRequested;
                    }

                    this.deviceNotify = null;
                }

                if (this.ixtadorDataTransfer != null)
                {
                    this.ixtadorDataTransfer.DeviceRequestSessionTransfer -= this.OnDeviceRequestSessionTransfer;
                    this.ixtadorDataTransfer = null;
                }

                /////     Remote PDF printing puesdo Preferences
                if (this.ixtadorRemotePrint != null)
                {
                    this.ixtadorRemotePrint.DeviceRequestRemotePrintStatus -= this.OnDeviceRequestRemotePrintStatus;
                    this.ixtadorRemotePrint.DeviceRequestRemotePrint -= this.OnDeviceRequestRemotePrint;
                    this.ixtadorRemotePrint = null;
                }

                this.spiritHardware = null;
            }

            // This is taken from the fanboy's current value. A null here means the device went
            // away, and the else branch below handles that.
            this.spiritHardware = this.spiritDeviceFanboy.CurrentDeviceHardware;

            if (this.spiritHardware != null)
            {
                try
                {
                    this.deviceSync = this.spiritHardware.GetInterface<IDeviceSync>();
                    this.deviceNotify = this.spiritHardware.GetInterface<INotify>();

                    var version = this.spiritHardware.GetInterface<IVersionInfo>();
                    // A device without IVersionInfo reports version 0.0 rather than null.
                    this.DeviceInformation.FirmwareVersion = version == null ? new Version() : version.FirmwareVersion;

                    var remoteAud = this.spiritHardware.GetInterface<IIxtadorRemoteAudiometry>();
                    this.spiritDeviceFanboy.SupportsRemoteAud = remoteAud != null;
                    if (this.spiritDeviceFanboy.SupportsRemoteAud)
                    {
                        this.DetermineLicenses(remoteAud);
                    }

                    this.ixtadorDataTransfer = this.spiritHardware.GetInterface<IIxtadorDataTransfer>();

                    /////     Remote PDF printing puesdo Preferences
                    this.ixtadorRemotePrint = this.spiritHardware.GetInterface<IIxtadorRemotePrint>();
                    this.ixtadorFileHandler = this.spiritHardware.GetInterface<IIxtadorFileHandler>();
                    // Both directories are read once at connect time, and the handlers below build
                    // every remote path from them. They stay null when the interface is missing.
                    this.transferDirectory = this.ixtadorDataTransfer?.GetSessionTransferDirectory();
                    this.remotePrintDirectory = this.ixtadorRemotePrint?.GetRemotePrintDirectory();

                    if (this.deviceSync != null)
                    {
                        // register event handlers for the hardware 
                        this.deviceSync.DataTransferEvent += this.OnDataTransferEvent;

                        // Only device types 1 to 6 get the patient-list, saved-session,
                        // session-transfer and remote-print handlers. Other types still get
                        // DataTransferEvent and are enabled.
                        if (this.deviceNotify != null && (spiritDeviceType >= 1 && spiritDeviceType <= 6))
                        {
                            this.deviceNotify.PatientListRequested += this.OnPatientListRequested;
                            this.deviceNotify.SessionTransfer += this.OnSavedSessionTransfer;

                            if (this.ixtadorDataTransfer != null)
                            {
                                this.ixtadorDataTransfer.DeviceRequestSessionTransfer += this.OnDeviceRequestSessionTransfer;
                            }

                            /////     Remote PDF printing puesdo Preferences
                            if (this.ixtadorRemotePrint != null)
                            {
                                this.ixtadorRemotePrint.DeviceRequestRemotePrintStatus += this.OnDeviceRequestRemotePrintStatus;
                                this.ixtadorRemotePrint.DeviceRequestRemotePrint += this.OnDeviceRequestRemotePrint;
                            }
                        }

                        // Update the serial number
                        var instrument = this.spiritHardware.GetInterface<IInstrument>();
                        // A device without IInstrument keeps the default serial number, which
                        // HasValidSerialNumber treats as invalid.
                        this.DeviceInformation.SerialNumber = instrument == null ? DefaultSerialNumber : instrument.SerialNumber;

                        // Finally, enable the device 
                        this.DeviceInformation.IsEnabled = true;

                        log.Info(String.Format("{0}: Version: {1}  Serial Number:  {2}", this.DeviceInformation.Instrument.ToInstrumentString(), this.DeviceInformation.FirmwareVersion, this.DeviceInformation.SerialNumber));
                    }
                    else
                    {
                        log.Error("Failed to obtain reference to the spirt hardware; spiritHardware.GetInterface<IDeviceSync>() returned a null reference.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }

                // The hourly clock timer runs only while hardware is present and UpdateDateTime is
                // set. This mirrors the rule kept in the property setter.
                if (this.updateDateTime)
                {
                    this.updateDateTimeTimer.Start();
                }
                else
                {
                    this.updateDateTimeTimer.Stop();
                }
            }
            else
            {
                this.DeviceInformation.IsEnabled = false;
                this.MostRecentSession = null;
                this.updateDateTimeTimer.Stop();
            }

            this.DeviceConnectionChanged?.Invoke(this);

            log.Info("Method Exit: OnSpiritDeviceFanboyPropertyChangedEvent(...)");
        }

        /// <summary>
        /// Determine which of the Spirit-I feature licenses are possesed by this instrument.
        /// </summary>
        /// <param name="remoteAud">
        /// The remote aud.
        /// </param>
        private void DetermineLicenses(IIxtadorRemoteAudiometry remoteAud)
        {
            if (remoteAud == null)
            {
                return;
            }

            // The first connection allocates the list; later connections clear and reuse it. Keys
            // are checked in the order of AudLicenseFeatureKeys.
            if (this.audLicenseFeatures == null)
            {
                this.audLicenseFeatures = new List<string>();
            }
            else
            {
                this.audLicenseFeatures.Clear();
            }

            AudLicenseFeatureKeys.ForEach(x =>
            {
                if (remoteAud.CheckFeatureLicense(x))
                {
                    this.audLicenseFeatures.Add(x);
                }
            });

            // Extended licences are read only for Spirit-I audiometers. For any other instrument,
            // AudExtendedLicenseFeatures keeps its earlier value, which stays null if it was never
            // set.
            if (!this.IsSpiritIAudiometer())
            {
                return;
            }

            if (this.spiritHardware == null)
            {
                return;
            }

            // A new license reader is built for each connection, so the extended list reflects the
            // hardware currently attached.
            this.AudSpiritILicense = new AudSpiritILicense(this.spiritHardware, this);
            this.AudSpiritILicense.ReadSpiritILicense();

            if (this.audExtendedLicenseFeatures == null)
            {
                this.audExtendedLicenseFeatures = new List<string>();
            }
            else
            {
                this.audExtendedLicenseFeatures.Clear();
            }

            this.UpdateExtendedLicenseList();
        }

        /// <summary>
        /// This must be called only after AudSpiritILicense and audExtendedLicenseFeatures exist,
        /// which DetermineLicenses sets up for Spirit-I audiometers. It rebuilds the list from
        /// scratch on each call.
        /// </summary>
        public void UpdateExtendedLicenseList()
        {
            this.audExtendedLicenseFeatures.Clear();
            AudSpiritILicenseFeatureKeys.ForEach(x =>
            {
                if (this.AudSpiritILicense.CheckFeatureLicense(x))
                {
                    this.audExtendedLicenseFeatures.Add(x);
                }
            });
        }

        /// <summary>
        /// Gets the aud license features.
        /// </summary>
        public IEnumerable<string> AudLicenseFeatures => this.audLicenseFeatures;

        /// <summary>
        /// Gets the aud extended license features.
        /// </summary>
        public IEnumerable<string> AudExtendedLicenseFeatures => this.audExtendedLicenseFeatures;

        public AudSpiritILicense AudSpiritILicense { get; private set; }

        /// <summary>
        /// Convenience function - was aud support for remote mode detected?
        /// </summary>
        /// <returns></returns>
        public bool RemoteAudSupport() => this.spiritDeviceFanboy.SupportsRemoteAud;

        /// <summary>
        /// Determines whether the instrument of this device source is a Spirit-I audiometer.
        /// </summary>
        /// <returns>bool</returns>
        public bool IsSpiritIAudiometer() => this.Instrument == 1 || this.Instrument == 3;

        #region IDeviceSource Members

        /// <summary>
        /// Gets reference to the device hardware object
        /// </summary>
        public IGeneralHardware Device => this.spiritHardware;

        /// <summary>
        /// Gets a value indicating whether the device is available
        /// It determines this by comparing device serial number with
        /// the default value
        /// </summary>
        public bool HasValidSerialNumber => this.DeviceInformation.SerialNumber != DefaultSerialNumber && !string.IsNullOrEmpty(this.DeviceInformation.SerialNumber);

        /// <summary>
        /// Gets or sets a value that specifies if the device will warn the device of date andf time
        /// </summary>
        public bool UpdateDateTime
        {
            get
            {
                return this.updateDateTime;
            }

            // Turning the flag on starts the timer only while hardware is attached. Connecting
            // later starts it through the connection handler.
            set
            {
                this.updateDateTime = value;

                if (this.updateDateTime && this.spiritHardware != null)
                {
                    this.updateDateTimeTimer.Start();
                }
                else
                {
                    this.updateDateTimeTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Gets or sets the directory that contains all the pdf
        /// files printed by this device
        /// </summary>
        public string DevicePdfSettingsFolder { get; set; }
        #endregion

        /// <summary>
        ///     Gets interface for this device source's device diagnostic exports
        /// </summary>
        public IDeviceDiagnosticExports DeviceDiagnosticExports => this.Device.GetInterface<IDeviceDiagnosticExports>();

        /// <summary>
        ///     Gets interface for this device source's device file handler
        /// </summary>
        public IFileHandler DeviceFileHandler => this.spiritHardware.GetInterface<IFileHandler>();

        /// <summary>
        /// Gets the session xml.
        /// </summary>
        public string SessionXml { get; private set; }

        /// <summary>
        /// Gets or sets the ixtador secure communication.
        /// </summary>
        public IIxtadorSecureCommunication IxtadorSecureCommunication { get; set; }

        /// <summary>
        /// Gets or sets the aes encrypt.
        /// </summary>
        public Func<int, string, string> AesEncrypt { get; set; }

        /// <summary>
        /// Gets or sets the aes decrypt.
        /// </summary>
        public Func<int, string, string> AesDecrypt { get; set; }


        // 
        // Events section
        //

        #region Events and handler methods

        /// <summary>
        /// This event is raised by this DeviceSource to notify subscribers that this DeviceSource has
        /// connected/disconnected to its device or 
        /// </summary>
        public event Action<SpiritDeviceSource> DeviceConnectionChanged;

        /// <summary>
        /// This event is raised by this DeviceSource to notify subscribers that the device has requested a transfer;
        /// the device provides a list of session guids to send to the PC.  
        /// </summary>
        public event Action<RegisteredClientsEventArg> WantRegisteredClients;

        /// <summary>
        /// Event for file transfer to cloud
        /// </summary>
        public event Action<List<string>> CloudPrintAction;

        /// <summary>
        /// This timer is used to track communications errors after an initial communications error alert.
        /// As clients are notified of an error, they could perhaps attempt to call a method
        /// which wants to communicate with the device. this will also to produce an error which could be confusing.
        /// This timer should prevent more than one communications error alert from being posted.
        /// </summary>
        private const int CommunicationsErrorTimoutInMilliseconds = 5000;

        private void OnDeviceRequestRemotePrintStatus(int remotePrintOption)
        {
            try
            {
                log.Info("Method entry: OnDeviceRequestRemotePrintStatus");

                // Determine if the Device/Cloud Print option is valid 
                if (remotePrintOption < (int)RemotePrintOption.RemotePrint || remotePrintOption > (int)RemotePrintOption.Both)
                {
                    this.ixtadorRemotePrint.PcRemotePrintResponseStatus(RemotePrintStatusInvalidOption);
                    return;
                }

                // Determine if the remote process has valid PDF settings folder
                if (string.IsNullOrEmpty(this.DevicePdfSettingsFolder))
                {
                    this.ixtadorRemotePrint.PcRemotePrintResponseStatus(RemotePrintStatusInvalidDevicePdfSettingsFolder);
                    return;
                }

                this.ixtadorRemotePrint.PcRemotePrintResponseStatus(RemotePrintStatusOk); 
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Initiate Print PDF report
        /// </summary>
        private void OnDeviceRequestRemotePrint(string guid, string name, int destination)
        {
            int flagError = (int)PcRemotePrintResponses.RemotePrintPcOk;

            try
            {
                // The print work runs on a pool thread, and the caller waits on it, so the
                // response below is sent only after the work has finished. Exceptions from the
                // task come out of Wait as an AggregateException and are logged.
                Task task = Task.Factory.StartNew(() =>
                {
                    log.Info("Method entry: HandleRemotePrint");
                    //
                    // Get a local file path
                    //
                    string instrument = this.Instrument.ToIxtadorInstrumentEnum().ToString();
                    string destinationFolder = Path.Combine(this.DevicePdfSettingsFolder, instrument);
                    string path = Path.Combine(this.remotePrintDirectory, guid + ".pdf");

                    //
                    //  Section of the code to run the PDF on the PC.
                    //   
                    switch (destination)
                    {
                        case (int)RemotePrintOption.RemotePrint:
                        {
                            path = Path.Combine(this.remotePrintDirectory, guid + ".pdf");
                            string sessionPath = this.SaveRemotePdfFile(path, name);
                            if (string.IsNullOrEmpty(sessionPath))
                            {
                                // A failed save returns here without printing. The response below
                                // is still sent, and it carries the OK code.
                                return;
                            }

                            try
                            {
                                // Disposing the Process only releases the handle. The printing
                                // process goes on running after this block.
                                using (Process printingProcess = new Process())
                                {
                                    // The print tool is started by a relative file name, so it
                                    // must be found from the working directory or the path. Start
                                    // failures set flagError to the native Win32 code.
                                    printingProcess.StartInfo = new ProcessStartInfo(@"SumatraPDF-3.4.6-64.exe", @" -print-to-default -silent """ + sessionPath + @"""")
                                    {
                                        UseShellExecute = false
                                    };
                                    printingProcess.Start();
                                }
                            }
                            catch (System.ComponentModel.Win32Exception ex)
                            {
                                log.Error(ex);
                                flagError = ex.NativeErrorCode;
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex);
                                flagError = ex.HResult;
                            }

                            break;
                        }

                        case (int)RemotePrintOption.CloudPrint:
                        {
                            // The device is told the transfer is accepted before the session file
                            // is read. Otherwise it would not expose the file.
                            this.ixtadorDataTransfer.PcSessionTransferResponse((int)PcSessionTransferResponses.SessionTransferPcOk, guid);
                            
                            XElement xml = this.GetSessionFile(this.transferDirectory, guid);
                            if (xml is null)
                            {
                                return;
                            }

                            string pdf = this.SaveRemotePdfFile(path, name);                            

                            // Completion is signalled to the device even when the PDF save failed.
                            // In that case pdf is null in the list passed to the cloud.
                            this.ixtadorDataTransfer.PcTransferComplete(guid);

                            // The session XML is written beside the PDF under the instrument
                            // subfolder, with the guid as its name. The guid is checked to stay
                            // inside that folder.
                            path = Path.Combine(destinationFolder, guid) + ".xml";
                            if (!IsPathInsideFolder(destinationFolder, path))
                            {
                                log.Error("OnDeviceRequestRemotePrint: session file name resolves outside of the PDF settings folder.");
                                return;
                            }

                            File.WriteAllText(path, xml.ToString());

                            List<string> list = new List<string> { path, pdf };
                            this.CloudPrintAction?.Invoke(list);

                            break;
                        }

                        // Options other than RemotePrint and CloudPrint only save the PDF locally.
                        default:
                            this.SaveRemotePdfFile(path, name);
                            break;
                    }
                });

                task.Wait();
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            // The device's reply code replaces the local flag. Completion is always signalled
            // last, even after an error.
            flagError = this.ixtadorRemotePrint.PcRemotePrintResponse(flagError, guid);
            if (flagError != (int)PcRemotePrintResponses.RemotePrintPcOk)
            {
                log.Error("ixtadorRemotePrint.PcRemotePrintResponse returns an exception response");
            }

            this.ixtadorRemotePrint.PcRemotePrintComplete(guid);  
        }

        private string SaveRemotePdfFile(string remotePath, string name)
        {
            // The path stays null on the early exits. After a failure inside try, null is
            // returned as well.
            string path = null;

            try
            {
                log.Info("Method entry: SaveRemotePdfFile");
                var fileHandler = this.DeviceFileHandler;
                if (fileHandler == null)
                {
                    return null;
                }
                
                //
                //  Replace the illegal ':'.
                //
                name = name.Replace(':', '-');

                
                //
                // Save the PDF file locally; 
                //  The device remote print command is lurking for the folder file to submit the session history 
                //  to either the CLoud and Printer Q
                //
                string instrument = this.Instrument.ToIxtadorInstrumentEnum().ToString();
                string destinationFolder = Path.Combine(this.DevicePdfSettingsFolder, instrument);

                if (!System.IO.Directory.Exists(destinationFolder))
                {
                    // The per-instrument subfolder is created on first use.
                    System.IO.Directory.CreateDirectory(destinationFolder);
                }

                path = Path.Combine(destinationFolder, name + ".pdf");
                if (!IsPathInsideFolder(destinationFolder, path))
                {
                    log.Error("SaveRemotePdfFile: report file name resolves outside of the PDF settings folder.");
                    return null;
                }

                byte[] buffer;

                // With secure communications on, the file is read encrypted and decrypted on the
                // PC. Otherwise it is read in plain form through the file handler.
                if (this.IxtadorSecureCommunication != null && this.IxtadorSecureCommunication.IsSecureCommEnabled)
                {
                    log.Info("SaveRemotePdfFile: Secure communications enabled. Calling GetDecryptedBytes(path) with path = " + remotePath);
                    buffer = this.GetDecryptedBytes(remotePath);
                }
                else
                {
                    log.Info("SaveRemotePdfFile: Secure communications NOT enabled. Calling GetFile(path) with path = " + remotePath);
                    buffer = fileHandler.GetFile(remotePath);
                }

                File.WriteAllBytes(path, buffer);
            }
            catch (Exception e)
            {
                log.Error(e);
                return null;
            }

            return path;
        }

        // Determines whether a path resolves to a location within the given folder
        private static bool IsPathInsideFolder(string folder, string path)
        {
            // The trailing separator is trimmed and then added back once, so the root always ends
            // in exactly one separator. Without it, a folder such as "C:\Pdf" would also match a
            // sibling such as "C:\PdfOther\x.pdf".
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments before the prefix test, so a name such as
            // "..\..\x" fails here. The comparison ignores case, because Windows paths ignore
            // case.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        // Decrypt byte[] data file from Spirt instrument
        private byte[] GetDecryptedBytes(string remotePath)
        {
            // The encrypted bytes go through Base64 to the string-based AesDecrypt, and its string
            // result is decoded from Base64 back into bytes. AesDecrypt must be set whenever
            // secure communications is on.
            string encPath = Convert.ToBase64String(this.IxtadorSecureCommunication.GetEncryptedFile(remotePath));
            return Convert.FromBase64String(this.AesDecrypt(this.Instrument, encPath));
        }

        private void OnDeviceRequestSessionTransfer(string sessionGuid)
        {
            log.Info(@"Method Entry: OnDeviceRequestSessionTransfer");
            // Subscribers raise Count to show how many clients will take the session. When none
            // do, the device is answered Busy.
            RegisteredClientsEventArg e = new RegisteredClientsEventArg { SpiritDeviceSource = this, Count = 0 };
            this.WantRegisteredClients?.Invoke(e);

            int response = (int)PcSessionTransferResponses.SessionTransferPcOk;                 // Yes, the device requested session should be sent to the Spirit PC Server.  
            if (e.Count == 0)
            {
                response = (int)PcSessionTransferResponses.SessionTransferPcBusy;               // No, there are not any registered clients to send the session
            }

            log.Info("Method Call: PcSessionTransferResponse");
            int flagError = this.ixtadorDataTransfer.PcSessionTransferResponse(response, sessionGuid);
            log.Info("Method Return: PcSessionTransferResponse");

            // The Busy answer has already been sent, so nothing is fetched.
            if (e.Count == 0)
            {
                return;                                         // No registered clients to handle the Device's Indentification Request Reponse.  
            }

            if (flagError == (int)PcSessionTransferResponses.SessionTransferPcOk)
            {
                log.Info("Method Call: GetSessionFile");
                this.MostRecentSession = this.GetSessionFile(this.transferDirectory, sessionGuid);
                log.Info("Method Return: GetSessionFile");
                this.ixtadorDataTransfer.PcTransferComplete(sessionGuid);

                log.Info(@"Method Exit: OnDeviceRequestSessionTransfer");
                return;
            }
            else if (flagError == (int)XPcSessionTransferErrors.XSessionTransferPcAlreadyProcessing)
            {
                log.Error("OnDeviceRequestSessionTransfer.  Device cannot send session due to being busy.");
                this.PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.SpiritInstrumentEmptySession);
            }

            log.Info(@"Method Exit: OnDeviceRequestSessionTransfer");
        }

        #endregion

        #region API

        /// <summary>
        /// Initiate transfer of all the sessions on the device to Spirit PC Server
        /// </summary>
        /// <returns>
        /// <para>
        /// 0: successful - session transfer has started
        /// 1: error - device was invalid
        /// 10: error - internal error
        /// 11: error - pc already processing request
        /// 12: error - device busy
        /// 20: error - invalid session
        /// </para>         
        /// </returns>
        public int PcRequestTransfer()
        {
            log.Info(@"Method Entry: PcRequestTransfer(...)");

            // A null ixtadorDataTransfer means the device lacks the interface or is disconnected. Both
            // give return code 1.
            if (this.ixtadorDataTransfer == null)
            {
                if (this.deviceSync == null)
                {
                    this.MostRecentSession = null;
                    log.Error(@"PcRequestTransfer IIxtadorDataTransfer interface is null.");
                }

                log.Info(@"Method Exit: PcRequestTransfer(...)");
                return 1;            // Device is not available
            }

            string sessionGuid = string.Empty;

            log.Info(@"Method Call: PcRequestSessionTransfer(...)");
            // The device fills sessionGuid with the session it will send. That guid names the XML
            // file in the transfer directory.
            int flagError = this.ixtadorDataTransfer.PcRequestSessionTransfer(ref sessionGuid);
            log.Info(@"Method Return: PcRequestSessionTransfer(...)");

            if (flagError == (int)PcRequestSessionTransferErrors.PcSessionTransferPcOk)
            {
                try
                {
                    // The task is not waited on. The method returns success while the fetch is
                    // still running, and MostRecentSession is set later on a pool thread. An
                    // exception inside the task is not seen by the catch here.
                    Task task = Task.Factory.StartNew(() =>
                   {
                       log.Info(@"Method Call: GetSessionFile(...)");
                       XElement session = this.GetSessionFile(this.transferDirectory, sessionGuid);
                       log.Info(@"Method Return: GetSessionFile(...)");
                       this.ixtadorDataTransfer.PcTransferComplete(sessionGuid);
                       this.MostRecentSession = session;
                   });
                }
                catch (Exception exception)
                {
                    log.Error(exception);
                    throw;
                }

                log.Info(@"Method Exit: PcRequestTransfer(...)");
                return (int)XPcRequestSessionTransferErrors.XSessionTransferPcOk;                 // Session transfer to cloud was successful
            }

            // On any failure, the previous session is dropped so that callers cannot read a stale
            // one.
            this.MostRecentSession = null;

            switch (flagError)
            {
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcServerHardwareError:      // Pc's server has hardware error
                    log.Error($@"PcRequestTransfer internal error. Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcServerHardwareError;
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcAlreadyProcessing:        // Pc is already processing a session transfer 
                    log.Error($@"PcRequestTransfer already processing Pc request. Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcAlreadyProcessing;
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcBusy:                     // Pc is busy
                    log.Warn($@"PcRequestTransfer busy.  Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcBusy;
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcInvalidSessionGuid:       // Pc server found invalid session guid
                    log.Warn($@"PcRequestTransfer invalid session guid.  Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcInvalidSessionGuid;
                default:
                    log.Warn($@"PcRequestTransfer internal error.  Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return 1;
            }
        }

        /// <summary>
        /// Returns the root element, or null if no file handler exists or no bytes were received.
        /// IIxtadorFileHandler is preferred, and IFileHandler is used when it is absent.
        /// </summary>
        private XElement GetSessionFile(string folder, string sessionGuid)
        {
            log.Info(@"Method Entry: GetSessionFile(...)");

            string path = Path.Combine(folder, sessionGuid) + ".xml";

            // Get the file from the device
            if (this.ixtadorFileHandler != null)
            {
                byte[] buffer;
                var retVal = false;
                int chunkStartPosition = 0;
                byte[] sessionBytes = new byte[this.ixtadorFileHandler.GetFileSize(path)];

                log.Info("Getting file chunks");
                // Chunks are read until the device returns nothing, rather than for a fixed count.
                // The file size decides only how large the buffer is.
                do
                {
                    log.Info(@"Method Entry: ixtadorFileHandler.GetFile(...).  Getting a file chunk");
                    buffer = this.ixtadorFileHandler.GetFile(path, chunkStartPosition);
                    log.Info(@"Method Return: ixtadorFileHandler.GetFile(...).  Getting a file chunk");

                    if (buffer != null && buffer.Length > 0)
                    {
                        retVal = true;
                        // Each chunk is copied at the running offset into a buffer sized once from
                        // GetFileSize. Chunks that add up to more than that size make Array.Copy
                        // throw, and the exception goes to the caller.
                        Array.Copy(buffer, 0, sessionBytes, chunkStartPosition, buffer.Length);
                        chunkStartPosition = chunkStartPosition + buffer.Length;
                    }
                }
                while (buffer?.Length > 0);

                log.Info("Finished getting file chunks");
                
                log.Info("Method Call: ixtadorDataTransfer.PcTransferComplete(...).");
                // This signals completion to the device a second time. The callers also call
                // PcTransferComplete after this method returns.
                this.ixtadorDataTransfer.PcTransferComplete(sessionGuid);
                log.Info("Method Return: ixtadorDataTransfer.PcTransferComplete(...).");

                if (retVal)
                {
                    log.Info(@"Method Call: XDocument.Load and then returning xml.Root.");
                    using (MemoryStream memoryStream = new MemoryStream(sessionBytes))
                    {
                        // XmlResolver is set to null so that DTDs and external entities in the
                        // device file are never fetched during parsing.
                        using (XmlTextReader sessionTransferReader = new XmlTextReader(memoryStream) { XmlResolver = null })
                        {
                            XDocument result = XDocument.Load(sessionTransferReader);
                            log.Info(@"Method Exit: GetSessionFile(...)");
                            return result.Root;
                        }
                    }
                }
            }
            else
            {
                // Get the file from the device
                IFileHandler fileHandler = this.spiritHardware.GetInterface<IFileHandler>();

                if (fileHandler != null)
                {
                    log.Info(@"Method Entry: fileHandler.GetFile(...)");
                    byte[] sessionBytes;

                    if (this.IxtadorSecureCommunication != null && this.IxtadorSecureCommunication.IsSecureCommEnabled)
                    {
                        log.Info("GetSessionFile: Secure communications enabled. Calling GetDecryptedBytes(path) with path = " + path);
                        sessionBytes = this.GetDecryptedBytes(path);
                    }
                    else
                    {
                        log.Info("GetSessionFile: Secure communications NOT enabled. Calling GetFile(path) with path = " + path);
                        sessionBytes = fileHandler.GetFile(path);
                    }

                    log.Info(@"Method Return: fileHandler.GetFile(...)");

                    log.Info(@"Method Call: XDocument.Load and then returning xml.Root.");
                    using (MemoryStream memoryStream = new MemoryStream(sessionBytes))
                    {
                        using (XmlTextReader sessionTransferReader = new XmlTextReader(memoryStream) { XmlResolver = null })
                        {
                            XDocument result = XDocument.Load(sessionTransferReader);
                            log.Info(@"Method Exit: GetSessionFile(...)");

                            // Reform file if necessary
                            string testString = result.ToString();
                            if (!string.IsNullOrEmpty(testString))
                            {
                                // An empty DateOfBirth element is given the value 0001-01-01,
                                // which is DateTime.MinValue, so later typed reads of the date do
                                // not fail on an empty string. The text is then parsed again into
                                // a fresh XDocument.
                                testString = Regex.Replace(
                                    testString,
                                    @"<DateOfBirth></DateOfBirth>",
                                    @"<DateOfBirth>0001-01-01</DateOfBirth>");

                                result = XDocument.Load(new StringReader(testString));
                            }

                            return result.Root;
                        }
                    }
                }
            }

            log.Info(@"GetSessionFile: Unable to get IFileHandler interface.");
            log.Info(@"Method Exit: GetSessionFile(...)");
            return null;
        }

        /// <summary>
        /// Initiate transfer of all the sessions on the device to Spirit PC Server - the kind clinicians wants this API update to Mobile Referral App
        /// </summary>
        /// <returns>
        /// <para>
        /// 0: successful - session transfer has started
        /// 1: error - device was invalid
        /// 10: error - internal error
        /// 11: error - pc already processing request
        /// 12: error - device busy
        /// 20: error - invalid session
        /// </para>        
        /// </returns>
        public int PcRequestTransfer2()
        {
            log.Info(@"Method Entry: PcRequestTransfer2(...)");

            // SessionXml is cleared first, so a failed transfer leaves it empty rather than
            // showing the previous session.
            this.SessionXml = string.Empty;

            if (this.ixtadorDataTransfer == null)
            {
                // Note: On obsolete devcies, which do not offer the ixtadorDataTransfer 
                //      interface, a device sync is obtained to transfer data.
                if (this.deviceSync == null)
                {
                    this.MostRecentSession = null;
                    log.Error(@"PcRequestTransfer2 IIxtadorDataTransfer interface is null.");
                }
                else
                {
                    log.Info(@"Method Call: RefreshMostRecentSession(...)");
                    this.RefreshMostRecentSession();
                    log.Info(@"Method Return: RefreshMostRecentSession(...)");
                }

                log.Info(@"Method Exit: PcRequestTransfer2(...)");
                return 1;            // Device is not available
            }

            string sessionGuid = string.Empty;

            log.Info(@"Method Call: PcRequestSessionTransfer(...)");
            int flagError = this.ixtadorDataTransfer.PcRequestSessionTransfer(ref sessionGuid);
            log.Info(@"Method Return: PcRequestSessionTransfer(...)");

            if (flagError == (int)PcRequestSessionTransferErrors.PcSessionTransferPcOk)
            {
                try
                {
                    Task task = Task.Factory.StartNew(() =>
                    {
                        log.Info(@"Method Call: GetSessionFile(...)");
                        XElement session = this.GetSessionFile(this.transferDirectory, sessionGuid);
                        log.Info(@"Method Return: GetSessionFile(...)");
                        this.ixtadorDataTransfer.PcTransferComplete(sessionGuid);
                        // A null session from GetSessionFile makes this throw. Wait rethrows it as
                        // an AggregateException, which is logged and rethrown to the caller.
                        this.SessionXml = session.ToString();
                    });
                    // Unlike PcRequestTransfer, this waits, so SessionXml is filled in before the
                    // method returns.
                    task.Wait();
                }
                catch (Exception exception)
                {
                    log.Error(exception);
                    throw;
                }

                log.Info(@"Method Exit: PcRequestTransfer2(...)");

                return (int)XPcRequestSessionTransferErrors.XSessionTransferPcOk;                 // Session transfer to cloud was successful
            }

            this.MostRecentSession = null;

            switch (flagError)
            {
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcServerHardwareError:      // Pc's server has hardware error
                    log.Error($@"PcRequestTransfer internal error. Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcServerHardwareError;
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcAlreadyProcessing:        // Pc is already processing a session transfer 
                    log.Error($@"PcRequestTransfer already processing Pc request. Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcAlreadyProcessing;
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcBusy:                     // Pc is busy
                    log.Warn($@"PcRequestTransfer busy.  Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcBusy;
                case (int)XPcRequestSessionTransferErrors.XSessionTransferPcInvalidSessionGuid:       // Pc server found invalid session guid
                    log.Warn($@"PcRequestTransfer invalid session guid.  Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return (int)XPcRequestSessionTransferErrors.XSessionTransferPcInvalidSessionGuid;
                default:
                    log.Warn($@"PcRequestTransfer internal error.  Return code from PcRequestSessionTransfer is {flagError}");
                    log.Info(@"Method Exit: PcRequestTransfer(...)");
                    return 1;
            }
        }

        #endregion

        #region Updating Date and time

        /// <summary>
        ///     Handle when the timer get elapsed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnUpdateDateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            log.Info(@"Method Entry: OnUpdateDateTimerElapsed(...)");
            this.CheckDateTime();
            log.Info(@"Method Return: OnUpdateDateTimerElapsed(...)");
        }

        /// <summary>
        ///     Checks the device's date and time.   If it does not match the computer it is updated
        /// </summary>
        public void CheckDateTime()
        {
            // The check is skipped while disconnected or while updating is switched off. The timer
            // can still fire once after it has been stopped.
            if (this.spiritHardware == null || !this.updateDateTime)
            {
                return;
            }

            log.Info(@"Method Entry: CheckDateTime(...)");
            try
            {
                INotify notify = this.spiritHardware.GetInterface<INotify>();
                if (notify == null)
                {
                    return;
                }

                // The PC's local time is pushed every time, whatever the device currently shows.
                notify.NotifyDateUpdated(DateTime.Now);
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            log.Info(@"Method Return: CheckDateTime(...)");
        }

        #endregion

        #region Saved Session

        /// <summary>
        ///     This implementation of the saved session event does not set the sessions spot.
        /// </summary>
        private void OnSavedSessionTransfer()
        {
            log.Info(@"Method Entry: OnSavedSessionTransfer(...)");

            // An absent ISessionList leaves the string empty, so the load below throws to the
            // device's event caller.
            ISessionList sessionList = this.spiritHardware.GetInterface<ISessionList>();
            string xmlTransfer = string.Empty;

            log.Info("Saved Session Transfer");

            if (sessionList != null)
            {
                xmlTransfer = sessionList.ArchivedSession;
            }

            var stringReader = new StringReader(xmlTransfer);
            try
            {
                using (var reader = XmlReader.Create(stringReader))
                {
                    this.MostRecentSession = XDocument.Load(reader).Root;
                }
            }
            finally
            {
                stringReader.Close();
            }

            log.Info(@"Method Return: OnSavedSessionTransfer(...)");
        }

        #endregion

        #region Control
        /// <summary>
        ///     Start this device source.
        /// </summary>
        public void Start()
        {
            log.Info(@"Method Entry: Start(...)");
            this.spiritDeviceFanboy.Start();
            log.Info(@"Method Return: Start(...)");
        }

        /// <summary>
        ///     Stop this device source.
        /// </summary>
        public void Stop()
        {
            log.Info(@"Method Entry: Stop(...)");
            // The source is marked disabled and its serial number is reset before the fanboy is
            // stopped, so any change event raised during the stop sees a disabled source.
            this.DeviceInformation.IsEnabled = false;
            this.DeviceInformation.SerialNumber = DefaultSerialNumber;
            this.spiritDeviceFanboy.Stop();
            this.spiritHardware = null;
            this.deviceSync = null;

            log.Info(@"Method Return: Stop(...)");
        }

        public void Connect()
        {
            log.Info(@"Method Entry: Connect(...)");
            this.spiritDeviceFanboy.ConnectToDevice();
            log.Info(@"Method Exit: Connect(...)");
        }

        public void Disconnect()
        {
            try
            {
                log.Info("Method Entry: Disconnect(...)");
                this.spiritHardware = null;
                this.deviceSync = null;
                this.spiritDeviceFanboy.DisconnectFromInstrument();

                this.DeviceInformation.IsEnabled = false;
                log.Info("Method Exit: Disconnect(...)");
            }
            catch (Exception ex)
            {
                // Any exception is logged under the method name. The finally block flushes the log
                // so the entry is written even if the process ends soon after.
                log.Error(ex, MethodBase.GetCurrentMethod()?.Name ?? "");
            }
            finally
            {
                LogManager.Flush();
            }
        }

        public override void RefreshMostRecentSession()
        {
            if (this.deviceSync == null)
            {
                return;
            }

            log.Info(@"Method Entry: RefreshMostRecentSession(...)");

            // The device call runs on a pool thread, and this method returns at once. The session
            // itself arrives later through OnDataTransferEvent.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Notify the device. Causes subscribers to device data transfer event to receive notification.
                    log.Info(@"Method Call: deviceSync.NotifyDataTransferEvent(...)");
                    this.deviceSync.NotifyDataTransferEvent();
                    log.Info(@"Method Return: deviceSync.NotifyDataTransferEvent(...)");
                }
                catch (Exception ex)
                {
                    this.PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.SpiritInstrumentComError);

                    log.Error(ex.Message);

                    // On a communications error, clients get one alert. A reconnect through Start
                    // is then attempted after 5 seconds, and the source is torn down in the
                    // meantime.
                    this.communicationsErrorReconnectTimer = new Timer(CommunicationsErrorTimoutInMilliseconds);
                    this.communicationsErrorReconnectTimer.Elapsed += this.CommunicationsErrorReconnectTimerElapsed;
                    this.communicationsErrorReconnectTimer.Start();

                    this.DeviceInformation.IsEnabled = false;
                    this.DeviceInformation.SerialNumber = DefaultSerialNumber;
                    this.spiritDeviceFanboy.DisconnectFromInstrument();
                    this.spiritHardware = null;
                    this.deviceSync = null;
                }
            });

            log.Info(@"Method Exit: RefreshMostRecentSession(...)");
        }

        private void CommunicationsErrorReconnectTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped and dropped before Start, so the reconnect is tried only once
            // for each error.
            this.communicationsErrorReconnectTimer?.Stop();
            this.communicationsErrorReconnectTimer = null;
            this.Start();
        }

        public override string GetCurrentXmlSession()
        {
            if (this.deviceSync == null)
            {
                return string.Empty;
            }

            log.Info(@"Method Entry: GetCurrentXmlSession(...)");
            IPatient patient = this.spiritHardware.GetInterface<IPatient>();
            log.Info(@"Method Exit: GetCurrentXmlSession(...)");
            // This returns the first session, or null when the patient has none.
            return patient?.XmlSessions.FirstOrDefault();
        }

        public void ClearSession()
        {
            if (this.deviceSync == null)
            {
                return;
            }

            log.Info(@"Method Entry: ClearSession(...)");
            this.spiritHardware.GetInterface<IPatient>()?.ClearSession();
            log.Info(@"Method Exit: ClearSession(...)");
        }

        #endregion

        #region Event Handling

        /// <summary>
        ///     Handle the data transfer event from the device
        /// </summary>
        private void OnDataTransferEvent()
        {
            log.Info(@"Method Entry: OnDataTransferEvent(...)");

            string currentSession = null;

            if (this.spiritHardware == null)
            {
                log.Info(@"Method Exit: OnDataTransferEvent(...).  spirit hardware is null");
                return;
            }

            try
            {
                log.Info(@"Method Call: GetPatient(...)");
                IPatient patient = this.GetPatient();
                log.Info(@"Method Return: GetPatient(...)");

                if (patient == null)
                {
                    this.PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.SpiritInstrumentInvalidDeviceInSteadyState);
                    this.MostRecentSession = null;
                    log.Error("IPatient not defined");
                    log.Info(@"Method Exit: OnDataTransferEvent(...)");
                    return;
                }

                // Only the first session is read. The enumerator is disposed on every path out of
                // this try block.
                IEnumerator<string> enumerator = patient.XmlSessions.GetEnumerator();
                if (!enumerator.MoveNext())
                {
                    this.PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.SpiritInstrumentEmptySession);
                    this.MostRecentSession = null;
                    log.Warn("Missing sessions from device; patient has no sessions.");
                    enumerator.Dispose();
                    log.Info(@"Method Exit: OnDataTransferEvent(...)");
                    return;
                }

                currentSession = enumerator.Current;

                if (currentSession == null)
                {
                    this.PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.SpiritInstrumentInvalidDeviceInSteadyState);
                    this.MostRecentSession = null;
                    log.Warn("Current Session is null.");
                    enumerator.Dispose();
                    log.Info(@"Method Exit: OnDataTransferEvent(...)");
                    return;
                }

                // A failure in this block leaves currentSession null, so the task below exits
                // without setting a session.
                enumerator.Dispose();
            }
            catch (Exception e)
            {
                this.PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.SpiritInstrumentComError);
                this.MostRecentSession = null;
                log.Error(e.Message);
            }

            // Parsing runs on a pool thread, so MostRecentSession is set after this handler
            // returns. A parse failure is only logged and keeps the earlier value.
            Task.Factory.StartNew(() =>
            {
                log.Info(@"Method Entry: MostRecentSessionAction(...)");

                StringReader stringReader = null;
                try
                {
                    if (currentSession == null)
                    {
                        return;
                    }

                    stringReader = new StringReader(currentSession);
                    XElement xElement;
                    using (XmlReader reader = XmlReader.Create(stringReader))
                    {
                        xElement = XDocument.Load(reader).Root;
                    }

                    stringReader.Close();
                    this.MostRecentSession = xElement;
                }
                catch (Exception exception)
                {
                    stringReader?.Close();
                    log.Error(exception);
                }

                log.Info(@"Method Exit: MostRecentSessionAction(...)");
            });

            log.Info(@"Method Exit: OnDataTransferEvent(...)");
        }

        /// <summary>
        ///     Gets patient that exists in the device memory.
        ///     If the spirit hardware has not started it waits
        ///     until it is
        /// </summary>
        /// <returns>
        /// From the spirit hardware, the patient object that is the collection
        /// of sessions, or
        /// null if there was a problem.
        /// </returns>
        private IPatient GetPatient()
        {
            log.Info(@"Method Entry: GetPatient(...)");
            int attempt = 0;

            if (this.spiritHardware == null)
            {
                log.Warn("Spirit hardware is null.");
                log.Info(@"Method Exit: GetPatient(...)");
                return null;
            }

            IPatient patient;

            // GetInterface<IPatient> is asked again on every pass, because the interface can
            // appear only after the hardware has finished starting. The loop ends as soon as a
            // non-null patient comes back.
            while ((patient = this.spiritHardware.GetInterface<IPatient>()) == null)
            {
                IInstrument instrument = this.spiritHardware.GetInterface<IInstrument>();
                log.Info("Testing for instrument:  {0}.", instrument != null ? instrument.SerialNumber : "No Instrument");

                Thread.Sleep(500);

                // The post-increment compares the old count, so the check fails on the fifth pass.
                // With the 500 ms sleep before each check, the wait lasts about 2.5 seconds before
                // null is returned.
                if (attempt++ > 3)
                {
                    log.Warn("Missing patient from device; spiritHardware.GetInterface<IPatient> did not return a patient.");
                    log.Info(@"Method Exit: GetPatient(...)");
                    return null;
                }
            }

            log.Info(@"Method Exit: GetPatient(...)");
            return patient;
        }

        /// <summary>
        /// This implementation of the patient list request executes on a different thread.
        /// It polls the instrument until the patient list file becomes available in the mapped drive.
        /// Then it loads the patient list file as a TextReader, after which the file is deleted.
        /// Lastly, the patient list is converted to a string and sent to the device as an
        /// XML.InnerText string.
        /// </summary>
        private void OnPatientListRequested()
        {
            log.Info(@"Method Entry: OnPatientListRequested(...)");

            // The file is read on a separate thread, so the device's notification call is not
            // blocked by file I/O.
            var thread = new Thread(this.GetPatientListFile)
            {
                Name = "Patient List Request"
            };
            thread.Start();
            log.Info(@"Method Exit: OnPatientListRequested(...)");
        }

        /// <summary>
        /// Set the Patient List for PC instrument based on a what type of instrument is
        /// connected.
        /// </summary>
        /// <param name="patientXml">
        /// The patient xml.
        /// </param>
        private void SetPatientList(string patientXml)
        {
            log.Info(@"Method Entry: SetPatientList(...)");

            // Without device sync, the patient list is not sent at all, even an empty one.
            if (this.deviceSync == null)
            {
                // hack to proveed for the possibility that the 
                // events would be in some other order and we 
                // would not have refreshed the most recent session yet.
                return;
            }

            // Secure Communications
            IPatientList patientList = this.spiritHardware.GetInterface<IPatientList>();
            if (patientList != null)
            {
                if (this.IxtadorSecureCommunication != null && this.IxtadorSecureCommunication.IsSecureCommEnabled)
                {
                    log.Info("Secure communications: Save encrypted patient list to device");

                    // With secure communications on, the list is encrypted with the instrument
                    // number as the key selector. AesEncrypt must be set.
                    string encPatientXml = this.AesEncrypt(this.Instrument, patientXml);
                    patientList.SavePatientList(encPatientXml);
                }
                else
                {
                    log.Info("Secure communications: Save unencrypted patient list to device");
                    patientList.SavePatientList(patientXml);
                }
            }
            else
            {
                log.Error("Failed to get IPatientList interface");
            }

            log.Info(@"Method Exit: SetPatientList(...)");
        }

        /// <summary>
        /// Helper function used by OnPatientListRequested;
        /// repeatedly polls the expected folder to find and then load
        /// a device patient list file that has been exported from PC Client as either .xml or .csv.
        /// After the file get loaded, it is immediately deleted.        /// </summary>
        private void GetPatientListFile()
        {
            log.Info(@"Method Entry: GetPatientListFile(...)");

            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                var result = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ValbeLia\GalvoTor\PatientList\";
                string fileName;
                switch (this.Instrument)
                {
                    // Legacy Audiometer
                    case Instruments.AudioStarPro:
                    case Instruments.AudioStarProPlus:
                        fileName = "AudioStarPatientList";
                        break;

                    // Legacy Typmanometer
                    case Instruments.TympStar:
                    case Instruments.TympStarPlus:
                        fileName = "TympStarPatientList";
                        break;

                    // Legacy Pello
                    case Instruments.Pello:
                    case Instruments.DdPello:
                        fileName = "PelloPatientList";
                        break;

                    // Instruments outside the three legacy families get an empty patient list
                    // rather than no reply.
                    default:
                        log.Error("No Patient List found.");
                        this.SetPatientList(string.Empty);
                        log.Info(@"Method Exit: GetPatientListFile(...)");
                        return;
                }

                string fileXml = $"{fileName}.xml";
                string fileCsv = $"{fileName}.csv";

                // Only files named after the instrument family with .xml or .csv endings are
                // considered. The EndsWith test is case-sensitive, but the Contains tests below
                // ignore case.
                List<string> pcFileInstrumentPatientList = new List<string>(Directory.EnumerateFiles(result, $"{fileName}.*").Where(s => s.EndsWith(@".xml") || s.EndsWith(@".csv")));

                // When both formats exist, XML wins, and the CSV file is left in place.
                if (pcFileInstrumentPatientList.Contains(result + fileXml, StringComparer.InvariantCultureIgnoreCase))
                {
                    // First priority is .XML format
                    fileName = result + fileXml;
                    xmlDocument.Load(fileName);
                }
                else if (pcFileInstrumentPatientList.Contains(result + fileCsv, StringComparer.InvariantCultureIgnoreCase))
                {
                    // Second priority is .CSV format
                    fileName = result + fileCsv;
                    xmlDocument = this.CsvToXml(fileName);
                }
                else
                {   // Default to 0 file patients
                    this.SetPatientList(string.Empty);
                    log.Info(@"Method Exit: GetPatientListFile(...)");
                    return;
                }

                // A list that fails validation is replaced by an empty list. The file is kept so
                // that it can be corrected.
                var validationError = XmlPatientList.ValidatePatientList(xmlDocument);
                if (validationError != null)
                {
                    log.Warn(validationError);
                    this.SetPatientList(string.Empty);
                    log.Info(@"Method Exit: GetPatientListFile(...)");
                    return;
                }

                this.SetPatientList(xmlDocument.InnerXml);
                // The file is deleted only after the list was handed to the device. A failure
                // before this point leaves it to be used on the next request.
                File.Delete(fileName);                                                      // Remove the patientList file after sent to device
            }
            catch (Exception ex)
            {
                log.Error("Patient List Failed");
                log.Error(ex);
            }

            log.Info(@"Method Exit: GetPatientListFile(...)");
        }

        private XmlDocument CsvToXml(string filename)
        {
            log.Info(@"Method Entry: CsvToXml(...)");
            
            XmlPatientList xmlPatientList = new XmlPatientList();
            string[] lines = File.ReadAllLines(filename);
            // Row 0 is skipped as a header. Fields are split on plain commas, so quoted commas
            // inside a value shift the columns.
            for (int i = 1; i < lines.Length; i++)
            {
                xmlPatientList.AddPatient(this.CreatePatientDemographics(lines[i].Split(',')));
            }

            var result = xmlPatientList.Serialize();

            log.Info(@"Method Exit: CsvToXml(...)");
            return result;
        }

        private PatientDemographics CreatePatientDemographics(string[] fields)
        {
            log.Info(@"Method Entry: CreatePatientDemographics(...)");

            PatientDemographics retVal = new PatientDemographics
            {
                EntityId = Guid.TryParse(fields[0], out var value) ? value : default
            };
            PatientDemographics patient = retVal;

            // A row with too few fields throws at the first missing index, is logged, and keeps
            // only the fields set before that point.
            try
            {
                // Set base information first
                patient.Identifier = new ShortText(fields[1]);
                patient.FirstName = new ShortText(fields[2]);
                patient.LastName = new ShortText(fields[3]);
                patient.MiddleName = new ShortText(fields[4]);

                // A numeric gender of 1 or 2 is mapped directly. Any other number leaves Gender
                // unset, and text values go through the enum converter.
                if (int.TryParse(fields[5], out int genderstring))
                {
                    switch (genderstring)
                    {
                        // [male,1
                        // female,2]    
                        case 1:
                            patient.Gender = Gender.Male;
                            break;
                        case 2:
                            patient.Gender = Gender.Female;
                            break;
                    }
                }
                else
                {
                    patient.Gender = Enumeration<Gender>.Convert(fields[5]);
                }

                // A date that cannot be parsed leaves birthdate as DateTime.MinValue. Parsing uses
                // the invariant culture, so the result does not depend on the PC's regional
                // settings.
                DateTime.TryParse(fields[6], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birthdate);
                patient.Birthdate = birthdate;

                patient.Address1 = fields[7];
                patient.Address2 = fields[8];
                patient.ZipCode = fields[11];
                patient.City = fields[14];
                patient.State = fields[17];
                patient.Country = fields[19];
                patient.PhoneNumber = fields[19];
                patient.Email = fields[22];
            }
            catch (Exception e)
            {
                log.Error("Patient List, CSV to XML failed");
                log.Error(e);
            }

            log.Info(@"Method Exit: CreatePatientDemographics(...)");

            return patient;
        }

        /// <summary>
        /// Converts the most recent session into a format that will be accepted by the
        /// legacy Spirit Aud/Tymp instruments. This cannot be saved in the database.
        /// </summary>
        /// <returns>a valid XElement or null</returns>
        public override XElement ConvertMostRecentSessionToSpirit1Format()
        {
            string sessionString =
                this.MostRecentSession !=
                null ?
                this.MostRecentSession.ToString() :
                string.Empty;

            if (string.IsNullOrEmpty(sessionString))
            {
                log.Error("ConvertMostRecentSessionToSpirit1Format() MostRecentSession is empty string.");
                return null;
            }

            // The creation date is read from the raw XML string before deserialising, and is
            // passed to the writer separately.
            string sessionCreated = ToSpirit_I_ConverterHelper.GetSessionCreatedDateFromXmlString(sessionString);
            var spirit1Converter = new Spirit_I_DataWriter(Client.Deserialize(sessionString), sessionCreated);

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true,
                IndentChars = "    "
            };
            // The XML declaration is left out, so the string can be parsed back into a plain
            // element below.
            spirit1Converter.XmlDoc.Save(XmlWriter.Create(sb, settings));

            sessionString = sb.ToString();

            var stringReader = new StringReader(sessionString);
            try
            {
                using (var reader = XmlReader.Create(stringReader))
                {
                    return XDocument.Load(reader).Root;
                }
            }
            finally
            {
                stringReader.Close();
            }
        }


        #endregion
    }
}
