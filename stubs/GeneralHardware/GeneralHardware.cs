// Stand-in for GeneralHardware.dll (not served), the interfaces of the instruments: only the types and
// members that the project's code uses. The interfaces hold no implementation: a connected
// instrument answers them, so without one nothing is found and nothing answers.
using System;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.GeneralHardware
{
    public delegate void ConnectionLostDelegate();

    public delegate void ConnectionEstablishedDelegate();

    public delegate void CommunicationChangedDelegate(IStandardCommunication communication);

    public delegate void EndMeasurementDelegate(int errorCode);

    public enum ConnectionType
    {
        Usb
    }

    public enum HardwareId
    {
        AC640,
        AC741,
        AT235,
        AT535
    }

    /// <summary>
    /// The maker, read from the high nibble of the USB product id (pid &amp; 0xF000). Disconnected and
    /// Evrovex share 0x0000, so that every product id of SpiritHardwareFactory.AllHardware has a
    /// default PC control mode.
    /// </summary>
    public enum Company
    {
        Disconnected = 0x0000,
        Evrovex = 0x0000,
        Dratelio = 0x1000,
        ValbeLia = 0x4000
    }

    public interface IGeneralHardware
    {
        long Serial { get; }

        bool Connected { get; }

        string ProductName { get; }

        IMeasurement RunningMeasurement { get; }

        bool Connect(long serialnumber);

        void Disconnect();

        T CreateMeasurement<T>();

        T GetInterface<T>();

        bool GetFeatureSupported(string name);

        event ConnectionLostDelegate ConnectionLost;
    }

    public interface ICommunicationControl
    {
        IStandardCommunication Communication { get; set; }
    }

    /// <summary>
    /// The root object of an instrument's remote interface.
    /// </summary>
    public interface IMasterInterface
    {
        T GetInterface<T>();

        bool SetPcControlledMode(PcControlMode pcControlMode);
    }

    public interface IMeasurement
    {
        int MeasurementId { get; }

        Type GetInterfaceType { get; }

        bool Running { get; }

        void Start();

        void Stop();

        event EndMeasurementDelegate EndMeasurement;
    }
}
