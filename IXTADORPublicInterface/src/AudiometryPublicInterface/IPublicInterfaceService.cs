using System;
using System.ServiceModel;

namespace ValbeLia.AudiometryPublicInterface
{
    /// <summary>
    /// The older interface for AudioStar Pro clients, hosted at net.pipe://localhost/GalvoTor/Server.
    /// A client opens its <see cref="IPublicInterfaceCallbacks"/> host at
    /// net.pipe://localhost/GalvoTor/Client_{client id} before it registers.
    /// </summary>
    [ServiceContract]
    public interface IPublicInterfaceService
    {
        [OperationContract]
        void Register(Guid clientId);

        /// <summary>Asks for the session; it comes back through OnNewData.</summary>
        [OperationContract]
        void RequestData(Guid clientId);

        [OperationContract]
        void ClearSession();

        [OperationContract]
        Version GetDeviceVersion();

        [OperationContract]
        string GetSerialNumber();

        [OperationContract]
        string GetInstrumentType();

        [OperationContract]
        string GetData();

        [OperationContract]
        bool IsConnected();

        [OperationContract]
        bool ServerReady();

        [OperationContract]
        void DisconnectInstrument(int timeout);

        [OperationContract]
        void ConnectInstrument();
    }

    [ServiceContract]
    public interface IPublicInterfaceCallbacks
    {
        [OperationContract]
        void OnNewData(string xmlData);

        [OperationContract]
        void OnDeviceConnected(string serialNumber, string instrumentType);

        [OperationContract]
        void OnDeviceDisconnected();
    }
}
