using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ValbeLia.PublicInterface
{
    /// <summary>
    /// The instrument service's interface for clients of every instrument, hosted at
    /// net.pipe://localhost/InstrumentInterfaceService/Server. A client opens its own
    /// <see cref="IInstrumentPublicInterfaceCallbacks"/> host at
    /// net.pipe://localhost/InstrumentInterfaceService/Client_{client id} before it registers. The
    /// Ex operations take the instrument id, the others its LanmeDex value. A channel of this
    /// contract is opened and closed as a communication object.
    /// </summary>
    [ServiceContract]
    public interface IInstrumentPublicInterfaceService : ICommunicationObject
    {
        [OperationContract]
        int Register(Guid clientId, LanmeDex instrument);

        [OperationContract]
        int RegisterEx(Guid clientId, int instrument);

        [OperationContract]
        void UnregisterInstrument(Guid clientId, LanmeDex instrument);

        [OperationContract]
        void UnregisterInstrumentEx(Guid clientId, int instrument);

        [OperationContract]
        void Unregister(Guid clientId);

        /// <summary>Asks for the instrument's session; it comes back through OnNewData(Ex). 0 is success.</summary>
        [OperationContract]
        int RequestData(Guid clientId, LanmeDex instrument);

        [OperationContract]
        int RequestDataEx(Guid clientId, int instrument);

        [OperationContract]
        int ClearSession(LanmeDex instrument);

        [OperationContract]
        int ClearSessionEx(int instrument);

        [OperationContract]
        List<LanmeDex> GetConnectedInstruments();

        [OperationContract]
        List<int> GetConnectedInstrumentsEx(int unused);

        [OperationContract]
        Version GetinstrumentVersion(LanmeDex instrument);

        [OperationContract]
        Version GetinstrumentVersionEx(int instrument);

        [OperationContract]
        string GetSerialNumber(LanmeDex instrument);

        [OperationContract]
        string GetSerialNumberEx(int instrument);

        /// <summary>The instrument's current session as XML.</summary>
        [OperationContract]
        string GetData(LanmeDex instrument);

        [OperationContract]
        string GetDataEx(int instrument);

        [OperationContract]
        void DisconnectDevice(int timeout, LanmeDex instrument);

        [OperationContract]
        void DisconnectDeviceEx(int timeout, int instrument);

        [OperationContract]
        void ConnectDevice(LanmeDex instrument);

        [OperationContract]
        void ConnectDeviceEx(int instrument);

        [OperationContract]
        bool IsConnected(LanmeDex instrument);

        [OperationContract]
        bool IsConnectedEx(int instrument);
    }

    /// <summary>
    /// What the instrument service tells a registered client. First-generation instruments come
    /// with their LanmeDex value, the others with their id (the Ex callbacks).
    /// </summary>
    [ServiceContract]
    public interface IInstrumentPublicInterfaceCallbacks
    {
        [OperationContract]
        void OnNewData(string xmlData, LanmeDex instrument);

        [OperationContract]
        void OnNewDataEx(string xmlData, int instrument);

        [OperationContract]
        void OnDeviceConnected(string serialNumber, LanmeDex instrument);

        [OperationContract]
        void OnDeviceConnectedEx(string serialNumber, int instrument);

        [OperationContract]
        void OnDeviceDisconnected(LanmeDex instrument);

        [OperationContract]
        void OnDeviceDisconnectedEx(int instrument);

        [OperationContract]
        void OnServerShuttingDown();
    }
}
