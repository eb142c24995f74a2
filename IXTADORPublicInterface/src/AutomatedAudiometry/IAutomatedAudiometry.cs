using System;
using System.ServiceModel;
using ValbeLia.PublicInterface;

namespace ValbeLia.Source.ValbeLia.AutomatedAudiometry
{
    /// <summary>
    /// Remote (automated) audiometry on an instrument, hosted at
    /// net.pipe://localhost/IXTADORRemoteAudiometry/Server. A client opens its
    /// <see cref="IAutomatedAudiometryCallbacks"/> host at
    /// net.pipe://localhost/IXTADORRemoteAudiometry/Client_{client id} before it connects. The int
    /// results are error codes: 0 is success.
    /// </summary>
    [ServiceContract]
    public interface IAutomatedAudiometry
    {
        /// <summary>Connects the client to the first instrument that offers remote audiometry.</summary>
        [OperationContract]
        int RequestConnect(Guid clientId);

        /// <summary>Connects the client to an instrument of the given kind.</summary>
        [OperationContract(Name = "RequestConnectInstrument")]
        int RequestConnect(Guid clientId, LanmeDex instrument);

        [OperationContract]
        int RequestConnectEx(Guid clientId, int instrument);

        [OperationContract]
        int RequestDisconnect(Guid clientId);

        /// <summary>The XSD of the session data that UpdateSessionData takes.</summary>
        [OperationContract]
        string GetDataSchema();

        /// <summary>The XSD of the commands that ExecuteCommand takes.</summary>
        [OperationContract]
        string GetCommandSchema();

        [OperationContract]
        void ClearSession();

        [OperationContract]
        Guid GetSessionID();

        [OperationContract]
        int UpdateSessionData(string data);

        [OperationContract]
        string GetVersionInfo();

        /// <summary>Queues a command; its result comes back through OnCommandNotification(DataReturn).</summary>
        [OperationContract]
        int ExecuteCommand(string command);
    }

    [ServiceContract]
    public interface IAutomatedAudiometryCallbacks
    {
        [OperationContract]
        void OnPatientResponse(Guid clientId, PatientResponse response);

        [OperationContract]
        void OnDeviceConnected(LanmeDex instrument, string serialNumber, ConnectionError connectionError);

        [OperationContract]
        void OnDeviceDisconnected(Guid clientId);

        [OperationContract]
        void OnCommandNotification(int commandId, int result);

        [OperationContract]
        void OnCommandNotificationDataReturn(int commandId, int result, string data);
    }

    /// <summary>How the connection to the instrument went, or why it ended.</summary>
    public enum ConnectionError
    {
        NoError,
        ToLostDevice,
        SpiritConnectionFailed,
        ToHighFreqPhonesNotCalibrated
    }

    /// <summary>The patient's two response buttons (A is Up, B is Down): released, or pressed (Press).</summary>
    public enum PatientResponse
    {
        PatientResponseUp,
        PatientResponseDown,
        PatientResponseUpPress,
        PatientResponseDownPress
    }

    /// <summary>The instrument identity that automated testing reads.</summary>
    public interface IVersion
    {
        DateTime CalDate { get; set; }

        string Version { get; set; }

        string SerialNumber { get; set; }

        string Model { get; set; }
    }
}
