using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using ValbeLia.ClientIdData;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using IXTADOR.RemoteAudFramework.Models;
using Ixtador.Spirit.ClinicInformation.Interface;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.HardwareCalibration;
using NLog;


namespace IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection
{
    /// <summary>
    /// Wraps one connected audiometer. Build it, call PrepareDevice before touching RemoteLogic,
    /// Audiometer, Keyboard or RemoteAud, and call Disconnect to stop measurements and drop the
    /// connection-lost handler.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        private readonly Logger log;
        private bool setPcMode;
        private ClientIdentifyingData clientIdDataHandle;

        /// <summary>
        /// Only reachable through the public constructor, so the logger and the high-frequency
        /// default are in place before any other setup.
        /// </summary>
        private DeviceManager()
        {
            this.log = LogManager.GetCurrentClassLogger();
            IsHighFreqCalibrated = true; // default to true so we wont unnecessarily block usage
        }

        public DeviceManager(
            SpiritDeviceSource deviceSource,
            ClientIdentifyingData clientIdData)
            : this()
        {
            DeviceSource = deviceSource;
            SpiritHardware = deviceSource.Device;
            this.clientIdDataHandle = clientIdData; 
            // The serial is zero-padded to eight digits, so serial 1234 becomes "00001234".
            LicenseSerialNumber = SpiritHardware.Serial.ToString("D8");
            // The dates are read once here, so a calibration done later is not seen until a new
            // DeviceManager is built.
            SetCalibrationDates(SpiritHardware);
        }

        public bool IsHighFreqCalibrated { get; private set; }

        /// <summary>
        ///     true when the feature license is valid
        /// </summary>
        public bool IsLicensed { get; set; }

        /// <summary>
        ///     Keyboard object for monitoring the audiometer's keyboard
        /// </summary>
        public IAudiometerKeyboard Keyboard { get; private set; }

        /// <summary>
        ///     simple object for connecting the test signal to the chosen device output
        /// </summary>
        public RemoteTestLogic RemoteLogic { get; private set; }

        /// <summary>
        ///     connected hardware is stored here
        /// </summary>
        public IGeneralHardware SpiritHardware { get; private set; }

        /// <summary>
        ///     handy reference to the device source used for license purposes. Also
        ///     lets us enable/disable logging for feature dbms, etc
        /// </summary>
        public SpiritDeviceSource DeviceSource { get; private set; }

        /// <summary>
        ///     audiometer object interacts with audiometer library
        ///     generates part four calibration signals.
        /// </summary>
        private IAudiometer Audiometer { get; set; }

        /// <summary>
        ///     feature library object used for checking flags/keys/logging
        /// </summary>
        public IIxtadorRemoteAudiometry RemoteAud { get; private set; }

        /// <summary>
        ///     the parsed device serial number in string form
        /// </summary>
        public string LicenseSerialNumber { get; private set; }

        /// <summary>
        ///     a quick way to tell if the device is communicating
        /// </summary>
        public bool IsConnected { get; set; }

        public DateTime LastCalibration { get; private set; }

        public DateTime NextCalibration { get; private set; }

        /// <summary>
        /// Calibration dates are calculated during initialization, and retained there after
        /// This means only a restart of spirit will cause them to change after a calibration has been done
        /// </summary>
        /// <param name="spiritHardware"></param>
        private void SetCalibrationDates(IGeneralHardware spiritHardware)
        {
            // This reads the instance property, not the parameter, so the property must be
            // assigned before this runs.
            LastCalibration = SpiritHardware.GetInterface<ICalibrationInformation>().LastCalibrationDate;
            NextCalibration = SpiritHardware.GetInterface<ICalibrationInformation>().NextCalibrationDate;
        }

        /// <summary>
        ///     this will perform the reset/startup sequence that is included with Spirit
        ///     through the imprint of a PC Controlled Client
        /// </summary>
        public bool SetPcControlMode
        {
            get { return this.setPcMode; }
            set
            {
                // The new value is stored before any hardware call, so the getter reports it even
                // if a later step throws.
                this.setPcMode = value;

                var pcControlMode = SpiritHardware.GetInterface<IPcControlMode>();

                // force mode update
                if (this.setPcMode)
                {
                    // Stop current measurement before setting control mode, so that "Test off"
                    //  is displayed on local UI
                    if (SpiritHardware.RunningMeasurement != null && SpiritHardware.RunningMeasurement.Running)
                    {
                        SpiritHardware.RunningMeasurement.Stop();
                    }

                    // The measurement is checked again after the mode change, in case the switch
                    // left one running.
                    pcControlMode.PcControlMode = PcControlMode.PcControlled;

                    if (SpiritHardware.RunningMeasurement != null && SpiritHardware.RunningMeasurement.Running)
                    {
                        SpiritHardware.RunningMeasurement.Stop();
                    }

                    // This blocks the calling thread for two seconds before the remote logic is
                    // activated.
                    Thread.Sleep(2000);

                    // activate the remote framework
                    RemoteLogic.Activate();
                }
                else
                {
                    // The off path may run before PrepareDevice, so RemoteLogic can still be null
                    // here.
                    if (RemoteLogic != null)
                    {
                        RemoteLogic.RequestDeactivate();
                    }

                    // Stop current measurement before setting control mode, so that "Test off"
                    //  is displayed on local UI
                    if (SpiritHardware.RunningMeasurement != null && SpiritHardware.RunningMeasurement.Running)
                    {
                        SpiritHardware.RunningMeasurement.Stop();
                    }

                    // Deactivation is requested before the device goes back to user control.
                    pcControlMode.PcControlMode = PcControlMode.UserControlled;
                }
            }
        }

        public void LogConnectionToDevice(string clientStr)
        {
            // Nothing is logged before PrepareDevice has set RemoteAud.
            if (RemoteAud == null)
                return;

            string timestampStr = $"IS <--> device synchronization time: {DateTime.Now}";

            // The device log is written only when the device source is enabled; the NLog entry is
            // always written.
            if (DeviceSource.IsEnabled)
            {
                RemoteAud.WriteLog($"Remote Aud Connection to client: {clientStr}");
                RemoteAud.WriteLog(timestampStr);
            }
            log.Info(timestampStr);
 
        }

        public void LogDisconnect()
        {
            // Unlike LogConnectionToDevice, this still writes to NLog when RemoteAud is null.
            string timestampStr = $"IS <--> device synchronization time: {DateTime.Now}";
            if (DeviceSource.IsEnabled)
            {
                RemoteAud?.WriteLog(timestampStr);
                RemoteAud?.WriteLog("Remote Aud Disconnect to client");
            }
            log.Info(timestampStr);
        }

        /// <summary>
        /// Any exception from the feature check counts as unlicensed. A failed check does not clear
        /// IsLicensed; only success changes it, to true.
        /// </summary>
        public bool CheckForLicence(string featureLicence)
        {
            // determine if the device supports connections with
            // this feature will always be true for imprint, as the flag gets set only
            // by the meter if a valid Remote aud feature state exists
            try
            {
                // quick test to see if the value exists
                if (!SpiritHardware.GetInterface<IIxtadorRemoteAudiometry>().CheckFeatureLicense(featureLicence))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }

            // nothing (major) is missing license granted!
            return (IsLicensed = true);
        }

        public PrepareConnectErrors PrepareDevice()
        {
            log.Info("PrepareDevice()");
            try
            {
                // sometimes failure to initialize remote feature can cause problems too!

                // Null testFramework object handle as well, since it is always established now ...
                if (SpiritHardware == null)
                {
                    log.Error("PrepareDevice():Spirithardware null");
                    return PrepareConnectErrors.InternalError;
                }

                if (SpiritHardware.Connected == false)
                {
                    log.Error("PrepareDevice():Spirithardware not connected");
                    return PrepareConnectErrors.InternalError;
                }

                // Stop the measurement for 20aud after establishing connection,  This allows disconnected
                // test systems to stop their measurements after a sudden disconnect...if connected, it will stop and start up again
                if (SpiritHardware.RunningMeasurement != null && SpiritHardware.RunningMeasurement.Running)
                {
                    SpiritHardware.RunningMeasurement.Stop();
                }

                // pull some interface pointers off of the hardware object and let them
                // be available for the connector
                RemoteAud = SpiritHardware.GetInterface<IIxtadorRemoteAudiometry>();

                Audiometer = SpiritHardware.CreateMeasurement<IAudiometer>();

                Keyboard = SpiritHardware.GetInterface<IAudiometerKeyboard>();

                // create our remote frame work in a deactive mode from
                // which we will manage our connection
                RemoteLogic = new RemoteTestLogic(SpiritHardware, Audiometer);

                // This replaces the constructor's default of true with the device's real state.
                IsHighFreqCalibrated = RemoteLogic.HighFrequencyCalibrated();

                // get told when the connection to the HW is lost
                SpiritHardware.ConnectionLost += DeviceOnConnectionLost;

                // IsConnected is set before the ext levels are read, so a parse failure below
                // still leaves the device connected.
                IsConnected = true;

                var extA = RemoteAud.GetSessionData(2);
                var extB = RemoteAud.GetSessionData(3);
                var extC = RemoteAud.GetSessionData(4);

                // Session slots 2, 3 and 4 hold ext A, B and C. An empty or null value becomes
                // 0.0. Values use invariant culture, so "1.5" parses the same on any locale. A bad
                // value skips SetExtLevels for all three but does not fail preparation.
                try
                {
                    var fExtA = string.IsNullOrEmpty(extA) ? 0.0 : double.Parse(extA, CultureInfo.InvariantCulture);
                    var fExtB = string.IsNullOrEmpty(extB) ? 0.0 : double.Parse(extB, CultureInfo.InvariantCulture);
                    var fExtC = string.IsNullOrEmpty(extC) ? 0.0 : double.Parse(extC, CultureInfo.InvariantCulture);
                    RemoteLogic.SetExtLevels(fExtA, fExtB, fExtC);
                }
                catch (Exception ex)
                {
                    log.Info($"exception thrown parsing ext A/B values: {Environment.NewLine}{ex}");
                }

                log.Info("PrepareDevice() -- Complete");
                return PrepareConnectErrors.NoErr;
            }
            catch (Exception e)
            {
                log.Error($"Error Preparing device in Device Manager. Exception: {e}");
                return PrepareConnectErrors.InternalError;
            }
        }

        private void DeviceOnConnectionLost()
        {
            log.Error("Error Lost connection to SpiritHardware");
        }

        /// <summary>
        ///     Cleanup and reset stuff here!
        /// </summary>
        public void Disconnect()
        {
            // Errors are logged and swallowed, so callers never see an exception from cleanup.
            try
            {
                if (SpiritHardware == null)
                {
                    return;
                }

                // Stop any running measurements ...
                if (SpiritHardware.RunningMeasurement != null && SpiritHardware.RunningMeasurement.Running)
                {
                    SpiritHardware.RunningMeasurement.Stop();
                }

                // stop being told when the connection to the HW is lost
                SpiritHardware.ConnectionLost -= DeviceOnConnectionLost;

                IsConnected = false;
            }
            catch (Exception ex)
            {
                log.Error(ex, MethodBase.GetCurrentMethod()?.Name ?? "");
            }
            finally
            {
                // Flushes NLog on every exit path, including the early return when there is no
                // hardware.
                LogManager.Flush();
            }
        }
    }
}
