namespace ValbeLia.Instruments.Audiometers.Norrinix.Communication
{
    using System;
    using System.IO;
    using System.IO.Ports;
    using ValbeLia.IxtadorCore.Util;

    /// <summary>
    ///     A wrapper around Norrinix's serial protocol.
    /// </summary>
    public class CommunicationUtil
    {
        /// <summary>
        /// Key under which ComPortManager tracks this instrument's registration; Register and
        /// Unregister must use the same value.
        /// </summary>
        private const string ComPortManagerMoniker = "NORRINIX";
        /// <summary>
        /// Fixed line settings: 115200 baud, 8 data bits, no parity, two stop bits, no handshake.
        /// Both CreateSerialPort and RegisterForComPort use them, so a change here applies to both
        /// paths.
        /// </summary>
        private const int BaudRate = 115200;
        private const int DataBits = 8;
        /// <summary>
        /// Reads and writes time out after 500 ms instead of blocking indefinitely.
        /// </summary>
        private const int ReadTimeoutMs = 500;
        private const int WriteTimeoutMs = 500;
        private const Parity ParityValue = Parity.None;
        private const StopBits StopBitsValue = StopBits.Two;
        private const Handshake HandshakeValue = Handshake.None;
        /// <summary>
        /// DTR is raised when the port opens.
        /// </summary>
        private const bool DtrEnable = true;

        /// <summary>
        ///     Creates a <see cref="SerialPort" />.
        /// </summary>
        /// <param name="portName">The name of the <see cref="SerialPort" /> to create.</param>
        /// <returns>The created <see cref="SerialPort"/>. May be <c>null</c>.</returns>
        public static SerialPort CreateSerialPort(string portName)
        {
            // A null or empty port name returns null instead of throwing, so callers must check
            // the result. The port is created but not opened.
            return string.IsNullOrEmpty(portName)
                ? null
                : new SerialPort
                {
                    PortName = portName,
                    BaudRate = BaudRate,
                    DataBits = DataBits,
                    ReadTimeout = ReadTimeoutMs,
                    WriteTimeout = WriteTimeoutMs,
                    Parity = ParityValue,
                    StopBits = StopBitsValue,
                    Handshake = HandshakeValue,
                    DtrEnable = DtrEnable
                };
        }

        /// <summary>
        ///     Registers for a com port.
        /// </summary>
        /// <param name="offer">
        ///     A method that can be called to offer a specific <see cref="Stream" />. This value must
        ///     <b>never</b> be <code>null</code>.
        /// </param>
        /// <param name="portName">
        ///     The name of the port for which access is requested; may or may not be supported by all
        ///     implementations of this interface.
        /// </param>
        public static void RegisterForComPort(Action<Stream> offer, string portName)
        {
            // Timeouts are not passed to ComPortManager, so streams it offers may not use the 500
            // ms limits set in CreateSerialPort.
            ComPortManager.Instance.Register(
                ComPortManagerMoniker,
                offer,
                portName,
                BaudRate,
                DataBits,
                ParityValue,
                StopBitsValue,
                HandshakeValue,
                DtrEnable);
        }

        /// <summary>
        ///     Unregisters for a com port.
        /// </summary>
        public static void UnRegisterForComPort()
        {
            ComPortManager.Instance.Unregister(ComPortManagerMoniker);
        }
    }
}
