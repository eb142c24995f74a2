/*
 * Registers serial-port consumers under a registration moniker and removes them with Unregister.
 * Each Register overload takes a callback and the port settings, and returns a bool. The callbacks
 * receive either a Stream or a SerialPort. The manager also lists port names, can be asked to
 * exclude a port, has a test-data-port setting, and is disposable.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace ValbeLia.IxtadorCore.Util
{
    public interface IComPortManager : IDisposable
    {
        bool TestDataPort { get; set; }

        /// <summary>
        /// The callback receives a Stream and a string, returns a bool, and comes with full framing
        /// settings: data bits, parity, stop bits, handshake and DTR.
        /// </summary>
        bool Register(string registrationMoniker, Func<Stream, string, bool> offer, int baudRate, int dataBits, Parity parity, StopBits stopBits,  Handshake handshake, bool dtrEnable);

        /// <summary>
        /// Same framing settings, but the callback is given the SerialPort itself.
        /// </summary>
        bool Register(string registrationMoniker, Func<SerialPort, bool> serialPortoffer, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake, bool dtrEnable);

        /// <summary>
        /// Names a reserved port and gives write and read timeouts instead of framing settings.
        /// </summary>
        bool Register(string registrationMoniker, Func<SerialPort, bool> serialPortoffer, string reservedPortName, int baudRate, int writeTimeOut, int readTimeOut);

        /// <summary>
        /// Names a reserved port; the Action callback takes a Stream and returns nothing.
        /// </summary>
        bool Register(string registrationMoniker, Action<Stream> offer, string reservedPortName, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake, bool dtrEnable);

        bool Unregister(string registrationMoniker);

        string[] GetPortNames();

        void RequestToExcludeSpecificPort(string portName);

        void ShuttingDown();

        /// <summary>
        /// A method counterpart to the settable TestDataPort property.
        /// </summary>
        void SetTestDataPort(bool testDataPort);
    }
}
