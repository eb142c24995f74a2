// Stand-in for Interop.VSPortLib.dll, the interop types of the VSPortLib virtual serial port ActiveX
// (not served), with only the members that the project's code calls. The ActiveX itself is a driver
// of the machine: where it is not registered, creating it fails as it does without the driver.
using System.Runtime.InteropServices;

namespace VSPortLib
{
    public delegate void _IVSPortAxEvents_OnRxCharEventHandler([In] int Count);

    /// <summary>One virtual serial port: created under a COM name, then read and written like a port.</summary>
    public interface VSPortAx
    {
        bool IsCreated { get; }

        bool IsOpened { get; }

        int InCount { get; }

        int Baudrate { get; set; }

        int Parity { get; set; }

        int Databits { get; set; }

        int StopBits { get; set; }

        int ControlHandShake { get; set; }

        int FlowReplace { get; set; }

        void ResetBus();

        bool CreatePort(string portName);

        bool Attach(string portName);

        void DeletePort();

        object ReadArray(int count);

        void WriteArray(object data);

        string ReadStr();

        void WriteStr(string data);

        event _IVSPortAxEvents_OnRxCharEventHandler OnRxChar;
    }
}
