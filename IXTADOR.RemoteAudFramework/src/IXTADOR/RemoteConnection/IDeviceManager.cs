using System;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using IXTADOR.RemoteAudFramework.Models;
using Ixtador.Spirit.ClinicInformation.Interface;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection
{
    /// <summary>
    /// InternalError is 10, leaving a gap after the codes below 10.
    /// </summary>
    public enum PrepareConnectErrors
    {
        NoErr = 0,
        HighFreqPhonesNotCalibrated = 1,
        InternalError = 10
    }

    /// <summary>
    /// Contract for preparing, licensing and releasing one remote-controlled audiometer.
    /// PrepareDevice must succeed before the remote objects can be used.
    /// </summary>
    public interface IDeviceManager
    {
        PrepareConnectErrors PrepareDevice();
        void Disconnect();
        bool CheckForLicence(string featureLicence);

        /// <summary>
        ///     A quickly peaked marker that can be used by any object that needs to know if the remote connection
        ///     is healthy at any given instance.
        /// </summary>
        bool IsConnected { get; set; }

        /// <summary>
        /// Reports true until PrepareDevice reads the real calibration state.
        /// </summary>
        bool IsHighFreqCalibrated { get; }

        /// <summary>
        ///     this will perform the reset/startup sequence that is included with Spirit
        ///     through the imprint of a PC Controlled Client
        /// </summary>
        bool SetPcControlMode { get; set; }

        /// <summary>
        ///     true when the feature license is valid
        /// </summary>
        bool IsLicensed { get; set; }

        /// <summary>
        ///     handy reference to the device source used for license purposes. Also
        ///     lets us enable/disable logging for feature dbms, etc
        /// </summary>
        SpiritDeviceSource DeviceSource { get; }

        /// <summary>
        ///     connected hardware is stored here
        /// </summary>
        IGeneralHardware SpiritHardware { get; }

        /// <summary>
        ///     feature library object used for checking flags/keys/logging
        /// </summary>
        IIxtadorRemoteAudiometry RemoteAud { get; }

        /// <summary>
        ///     simple object for connecting the test signal to the chosen device output
        /// </summary>
        RemoteTestLogic RemoteLogic { get; }

        /// <summary>
        ///     Keyboard object for monitoring the audiometer's keyboard
        /// </summary>
        IAudiometerKeyboard Keyboard { get; }

        /// <summary>
        ///     the parsed device serial number in string form
        /// </summary>
        string LicenseSerialNumber { get; }

        /// <summary>
        /// Writes nothing when RemoteAud is not yet set.
        /// </summary>
        void LogConnectionToDevice(string clientStr);

        void LogDisconnect();

        /// <summary>
        /// These dates are cached, and reloaded only upon implementing a new instance of DeviceManager, so they do not get updated when
        /// a calibration is done.
        /// </summary>
        DateTime LastCalibration { get; }

        /// <summary>
        /// Cached with LastCalibration and never refreshed by this contract.
        /// </summary>
        DateTime NextCalibration { get; }
    }
}
