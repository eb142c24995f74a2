using System.ServiceModel;

namespace ValbeLia.PublicInterface
{
    /// <summary>
    /// Lets a client take an instrument over for a while, hosted at
    /// net.pipe://localhost/GalvoTor/DeviceService: the service lets the instrument go and pings the
    /// client's <see cref="IDeviceClient"/>; the client answers each ping with Nak, and once the
    /// answers stop, or the client closes, the service connects the instrument again.
    /// </summary>
    [ServiceContract]
    public interface IDeviceService
    {
        /// <summary>False when the service holds no enabled instrument of that id.</summary>
        [OperationContract]
        bool HardwareDisconnectRequested(int deviceId);

        [OperationContract]
        void ClientConnectionClose(int deviceId);

        [OperationContract]
        void Nak();
    }

    /// <summary>The client that holds the instrument, at net.pipe://localhost/GalvoTor/DeviceClient.</summary>
    [ServiceContract]
    public interface IDeviceClient
    {
        /// <summary>The service's ping, every few seconds.</summary>
        [OperationContract]
        void Ack();
    }
}
