/*
 * Finds the audiometer and talks to it over a serial port handed out by a COM port manager. The
 * constructor registers an offer callback and starts a background thread. Every 3 seconds that
 * thread moves a connection state from Disconnected (wait for an offered port) to Connecting (send
 * unit-ID requests) and reports state changes to the connection handler. Incoming bytes arrive on
 * the serial port's event thread, are assembled into ':'...'\r\n' records, checksum-checked and
 * handed to each record parser. A fully consumed record marks the link Connected and answers the
 * pending offer with true. serialPortMonitor guards the offered and accepted port fields shared by
 * these threads.
 */
#region

using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Text;
using NLog;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.Instruments.Common;
using ValbeLia.Instruments.Audiometers.Model;
using ValbeLia.GaldaLin.Domain.Model;

#endregion

namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    public class Ixtador61Locator : IDisposable
    {
        #region Public and Private Enums


        #endregion

        #region Private Class Constants

        private const string RECORD_START_TOKEN = ":";
        private const string RECORD_END_TOKEN = "\r\n";
        private const int NUM_CHECKSUM_BYTES = 2;
        private const int NUM_TERMINATOR_BYTES = 2;
        /// <summary>
        /// The checksum is a character sum modulo this value, so it always fits in the two hex
        /// digits sent before the terminator.
        /// </summary>
        private const int CHECKSUM_MOD_MAX = 0x100;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        
        #endregion

        #region Public Class Constants

        public const string DescriptionValue = "IXTADOR 61 Clinical Audiometer";
        #endregion

        #region Public Enums


        private const int BAUD_RATE = 9600; // link speed in bits per second
        private const int DATA_BITS = 8;
        private const int DRIVER_TASK_PERIOD_MS = 3000;
        private const int MAX_CONNECT_ATTEMPTS = 2;
        #endregion
        #region Private and Protected Fields

        private string softwareRevision;
        private readonly ICollection<IRemoteRecord> recordTypes;
        public bool TestDataPort { get; set; }
        private SerialPort serialPort;
        private int numConnectTries;
        /// <summary>
        /// Written by the worker thread, OnDataReceived and CloseConnection; each cycle the worker
        /// compares it with its previous value to raise connection events.
        /// </summary>
        private ConnectionStatus connectionStatus;
        private readonly Thread ixtador61Thread;
        private IComPortManager comPortManager;

        public string Description => DescriptionValue;

        #region Port setup detection 

        private const string ComPortManagerMoniker = "Beldevia";
        /// <summary>
        /// A port the manager has offered that has not yet been confirmed or refused; while
        /// non-null, further offers are refused.
        /// </summary>
        private SerialPort offeredSerialPort;
        /// <summary>
        /// Reply to the pending offer: null while undecided, true once a complete valid record was
        /// parsed, false when the connection is closed or the locator disposed.
        /// </summary>
        private bool? offeredSerialPortAnswer;
        /// <summary>
        /// Set by Dispose and polled by the worker loop and by the half-second waits in
        /// FindBeldevia.
        /// </summary>
        private bool terminate;

        private event InstrumentConnectionHandler connectionChanged;
        public event Action DataReceived;

        /// <summary>
        /// Accumulates chunks from ReadExisting until the buffer ends with CR LF.
        /// </summary>
        private string rxData = string.Empty;

        private readonly object serialPortMonitor = new object();

        #endregion

        #endregion

        #region Constructors


        /// <summary>
        /// List order is the order in which each parser's ProcessData is called on a record. The
        /// manager's test-data-port flag is forced to false. Registration happens before the worker
        /// starts, so an early offer is parked in OnComPortManagerOffer until FindBeldevia takes
        /// it.
        /// </summary>
        public Ixtador61Locator(IComPortManager comPortManager, AudiometerTestBatteryChangeHandler testBatteryChangeHandler, 
            InstrumentConnectionHandler connectionHandler, Func<BoneVibrator> specificBoneConductor)
        {
            this.comPortManager = ArgumentUtil.VerifyMandatoryArgument(comPortManager, nameof(comPortManager));

            // Record types must be added in order. If a record type is found in the inbound message,
            // that record is processed and remove from the message.
            recordTypes = new List<IRemoteRecord>
            {
                new InstrumentTypeRecord(SetSoftwareRev),
                new ShortDataRecord(RequestTestData),
                new TestBatteryDataRecord(DescriptionValue, testBatteryChangeHandler, specificBoneConductor),
                new ErrorRecord()
            };

            this.connectionChanged = connectionHandler;
            TestDataPort = false;
            comPortManager.SetTestDataPort(false);       

            comPortManager.Register(ComPortManagerMoniker, OnComPortManagerOffer, 
                BAUD_RATE, DATA_BITS, Parity.None, StopBits.One, Handshake.RequestToSend, true);

            ixtador61Thread = new Thread(ThreadExecute)
            {
                IsBackground = true,
                Name = "BELDEVIA"
            };
            ixtador61Thread.Start();

            numConnectTries = 0;
        }

        /// <summary>
        /// Same setup as the other constructor, except that TestDataPort and the manager's
        /// test-data-port flag come from paramTestDataPort.
        /// </summary>
        public Ixtador61Locator(IComPortManager comPortManager, AudiometerTestBatteryChangeHandler testBatteryChangeHandler,
            InstrumentConnectionHandler connectionHandler, Func<BoneVibrator> specificBoneConductor, bool paramTestDataPort)
        {
            this.comPortManager = ArgumentUtil.VerifyMandatoryArgument(comPortManager, nameof(comPortManager));

            // Record types must be added in order. If a record type is found in the inbound message,
            // that record is processed and remove from the message.
            recordTypes = new List<IRemoteRecord>
            {
                new InstrumentTypeRecord(SetSoftwareRev),
                new ShortDataRecord(RequestTestData),
                new TestBatteryDataRecord(DescriptionValue, testBatteryChangeHandler, specificBoneConductor),
                new ErrorRecord()
            };

            this.connectionChanged = connectionHandler;
            TestDataPort = paramTestDataPort;
            comPortManager.SetTestDataPort(TestDataPort);

            comPortManager.Register(ComPortManagerMoniker, OnComPortManagerOffer,
                BAUD_RATE, DATA_BITS, Parity.None, StopBits.One, Handshake.RequestToSend, true);

            ixtador61Thread = new Thread(ThreadExecute)
            {
                IsBackground = true,
                Name = "BELDEVIA"
            };
            ixtador61Thread.Start();

            numConnectTries = 0;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Runs on the manager's thread and blocks it until this locator decides. The port is
        /// parked in offeredSerialPort and the worker is woken. The call then waits until
        /// OnDataReceived answers true, or CloseConnection or Dispose answer false. The offer is
        /// refused at once with false when another offer is pending or a port is already in use.
        /// </summary>
        private bool OnComPortManagerOffer(SerialPort _serialPort)
        {
            if (_serialPort == null)
            {
                return false;
            }

            // This method will be invoked by Comm Port Manager thread, not Beldevia Locator thread.

            Logger.Debug("Testing port " + _serialPort.PortName + " for presence of BELDEVIA.");

            lock (serialPortMonitor)
            {
                if (offeredSerialPort != null)
                {
                    return false;
                }

                if (serialPort != null)
                {
                    return false;
                }

                offeredSerialPort = _serialPort;
                offeredSerialPortAnswer = null;
                Monitor.PulseAll(serialPortMonitor);
            }

            bool answer = false;
            lock (serialPortMonitor)
            {
                while (!offeredSerialPortAnswer.HasValue)
                {
                    Monitor.Wait(serialPortMonitor);
                }
                answer = offeredSerialPortAnswer.Value;
                // Clearing the answer after reading it lets a later offer start out undecided.
                offeredSerialPortAnswer = null;
                Monitor.PulseAll(serialPortMonitor);
            }

            return answer;
        }


        /// <summary>
        /// Sends function 47 with subcode 3, giving ':5473'; ShortDataRecord calls this when a
        /// short data record arrives.
        /// </summary>
        public void RequestTestData()
        {
            PushButtonCodeRecord command = new PushButtonCodeRecord((int)PushButtonCodeRecord.FUNCTIONS.DataTransfer,
                    (int)PushButtonCodeRecord.DATA_TRANSFER_SUBCODES.TestBatteryDataRecord);
            WritePushButtonCodeRecord(command);
        }

        #endregion
        #region Worker Thread Implementation

        private void SetSoftwareRev(String softwareRev)
        {
            softwareRevision = softwareRev;
        }


        /// <summary>
        /// Each 3-second cycle first reports any state change made since the previous cycle,
        /// whether by this thread or by the serial event thread, and resets the retry counter. It
        /// then runs one DriverTask step. The loop ends only when terminate is seen at the top of a
        /// cycle.
        /// </summary>
        private void ThreadExecute()
        {
            ConnectionStatus oldStatus = connectionStatus;

            while (true)
            {
                if (terminate)
                {
                    return;
                }

                if (connectionStatus != oldStatus)
                {
                    numConnectTries = 0;
                    if (connectionChanged != null)
                    {
                        connectionChanged(connectionStatus);
                    }
                }

                oldStatus = connectionStatus;

                DriverTask();

                Thread.Sleep(DRIVER_TASK_PERIOD_MS);
            }
        }

        private void DriverTask()
        {
            if (terminate)
            {
                return;
            }

            ConnectionStatus currentStatus = connectionStatus;

            switch (currentStatus)
            {
                case ConnectionStatus.Disconnected:
                    // Blocks until a port is offered or terminate is set; the state moves to
                    // Connecting only if the wait ended with a port.
                    FindBeldevia();
                    if (!terminate)
                    {
                        connectionStatus = ConnectionStatus.Connecting;
                    }
                    break;

                case ConnectionStatus.Connecting: // Tried to connect last cycle but it didn't work.
                    // Post-increment means counts 0, 1 and 2 send a request and the fourth
                    // Connecting cycle closes. With the 3 s period, the port is refused about 9 s
                    // after the first request if no valid record arrives.
                    if (numConnectTries++ <= MAX_CONNECT_ATTEMPTS) // Request device info again.
                    {
                        RequestDeviceInfo();
                    }
                    else // Too many tries! Give up and begin FIND state again.
                    {
                        CloseConnection();
                        numConnectTries = 0;
                    }

                    break;

                case ConnectionStatus.Connected:
                    // Processing is event-driven.
                    break;
            }


            // Note that CloseConnection() assigns connectionStatus = ConnectionStatus.Disconnected;
            // but we still want both purposes to be executed, 
            if (this.serialPort != null && !this.serialPort.IsOpen)
            {
                // A port that was closed from outside is released, so a later cycle starts
                // searching again.
                CloseConnection();
            }
        }

        /// <summary>
        /// Takes the offered port as serialPort but leaves offeredSerialPort set, so the offer
        /// stays pending until a valid record or a close answers it; the data handler is attached
        /// after the lock is released.
        /// </summary>
        private void FindBeldevia()
        {
            SerialPort localSerialPort = null;

            lock (serialPortMonitor)
            {
                while (offeredSerialPort == null)
                {
                    Monitor.Wait(serialPortMonitor, 500); // Arbitrary 1/2 second timeout to check for terminate.
                    if (terminate)
                    {
                        return;
                    }
                }

                localSerialPort = serialPort = offeredSerialPort;
                Monitor.PulseAll(serialPortMonitor);
            }

            localSerialPort.DataReceived += OnDataReceived;
        }


        /// <summary>
        /// Sends function 43 with subcode 0, giving ':5430', once per Connecting cycle.
        /// </summary>
        private void RequestDeviceInfo()
        {
            PushButtonCodeRecord command = new PushButtonCodeRecord((int)PushButtonCodeRecord.FUNCTIONS.TransmitUnitIdRecord,
                PushButtonCodeRecord.UNIT_ID_RECORD_SUBCODE);
            WritePushButtonCodeRecord(command);
        }


        /// <summary>
        /// WriteLine appends the port's NewLine string. Any write failure, including a null or
        /// closed port, closes the connection so that searching starts over.
        /// </summary>
        private void WritePushButtonCodeRecord(PushButtonCodeRecord command)
        {
            try
            {
                serialPort.WriteLine(command.GetString());
            }
            catch (Exception e)
            {
                logger.Debug("Failed to write command '" + command.GetString() + "' through serial port, exception  '" + e.Message + "'.");
                CloseConnection();
            }
        }


        /// <summary>
        /// Sets Disconnected first, then clears the shared port fields under the lock and wakes
        /// waiters. When the port was only offered, the pending offer is answered false, and that
        /// reply goes to the manager with the registration left as it is. When the port had been
        /// confirmed, the locator unregisters and, by default, registers again so the manager can
        /// offer ports anew. With no port held, only the status change happens.
        /// </summary>
        private void CloseConnection(bool regristerAgain = true)
        {
            connectionStatus = ConnectionStatus.Disconnected;

            SerialPort localSerialPort = null;
            bool localOfferedSerialPort = false;
            lock (serialPortMonitor)
            {
                if (offeredSerialPort == null && serialPort == null)
                {
                    return;
                }

                localOfferedSerialPort = offeredSerialPort != null;

                if (localOfferedSerialPort)
                {
                    offeredSerialPortAnswer = false;
                    offeredSerialPort = null;
                }

                localSerialPort = serialPort;
                serialPort = null;
                Monitor.PulseAll(serialPortMonitor);
            }

            if (localSerialPort == null)
            {
                return;
            }
            localSerialPort.DataReceived -= OnDataReceived;
            if (localOfferedSerialPort)
            {
                return;
            }

            // Close and renopen port
            comPortManager.Unregister(ComPortManagerMoniker);
            if (regristerAgain)
            {
                comPortManager.Register(ComPortManagerMoniker, OnComPortManagerOffer,
                    BAUD_RATE, DATA_BITS, Parity.None, StopBits.One, Handshake.RequestToSend, true);
            }
        }

        /// <summary>
        /// Runs on the serial port's event thread. A chunk starting with ':' discards any partial
        /// record, and chunks are appended until the buffer ends with CR LF. The complete record is
        /// then checksum-checked and passed whole to each parser in list order. Afterwards the
        /// buffer and the port's input buffer are cleared, whether or not the checksum matched.
        /// </summary>
        private void OnDataReceived(Object s, SerialDataReceivedEventArgs e)
        {
            // The following method will callback to the TestPanelController
            // to update the GUI on background thread.
            DataReceived?.Invoke();

            string receivedData = string.Empty;
            try
            {
                // A failed read, including one on a port that has already been released, closes
                // the connection.
                receivedData = serialPort.ReadExisting();
            }
            catch (Exception)
            {
                // port disconnected, inform COM Port Manager that port is bad.
                CloseConnection();
                return;
            }
            logger.Debug("OnDataReceived, message = '" + receivedData + "'");

            if (receivedData.StartsWith(RECORD_START_TOKEN))
            {
                rxData = string.Empty;
            }

            rxData += receivedData;

            if (rxData.EndsWith(RECORD_END_TOKEN))
            {
                if (VerifyChecksum(rxData))
                {
                    logger.Debug("OnDataReceived, rxData = '" + rxData + "'");

                    int totalBytesProcessed = 0;
                    String recData = rxData;
                    foreach (IRemoteRecord type in recordTypes)
                    {
                        totalBytesProcessed += type.ProcessData(recData);
                    }

                    // Each parser shown returns either 0 or the full length. For example, a
                    // 13-character type-'7' record totals 13 when the other parsers return 0. Only
                    // then does the first valid record switch the link to Connected.
                    if (totalBytesProcessed == rxData.Length &&
                        connectionStatus != ConnectionStatus.Connected)
                    {
                        connectionStatus = ConnectionStatus.Connected;

                        // This indicate that port is operational.
                        lock (serialPortMonitor)
                        {
                            // Confirms the offer so that OnComPortManagerOffer returns true to the
                            // manager; the port stays in serialPort.
                            if (offeredSerialPort != null)
                            {
                                offeredSerialPortAnswer = true;
                                offeredSerialPort = null;
                                Monitor.PulseAll(serialPortMonitor);
                            }
                        }
                    }
                }
                rxData = string.Empty;
                try
                {
                    serialPort.DiscardInBuffer();
                }
                catch (Exception)
                {
                    // port disconnected, inform COM Port Manager that port is bad.
                    CloseConnection();
                }
            }
        }
        /// <summary>
        /// Parses the two hex digits before CR LF as the expected value and sums every preceding
        /// character modulo 256. Example: 'abC3\r\n' sums 97 + 98 = 195 = 0xC3 and passes. A record
        /// too short for the substring, or with non-hex digits, throws and is reported as false.
        /// </summary>
        private bool VerifyChecksum(String recordData)
        {
            try
            {
                int calcChecksum = 0;
                int serialChecksum = Int32.Parse(recordData.Substring(recordData.Length - (NUM_CHECKSUM_BYTES + NUM_TERMINATOR_BYTES),
                    (NUM_CHECKSUM_BYTES)), System.Globalization.NumberStyles.HexNumber);
                char[] recordDataChars = rxData.ToCharArray();
                for (int iCtr = 0; iCtr < recordDataChars.Length - (NUM_CHECKSUM_BYTES + NUM_TERMINATOR_BYTES); iCtr++)
                {
                    calcChecksum = (calcChecksum + recordDataChars[iCtr]) % CHECKSUM_MOD_MAX; // wrap at 256
                }

                return (calcChecksum == serialChecksum);
            }
            catch (Exception)
            {
                return false;
            }
        }


        #endregion
        #region IDisposable Support

        /// <summary>
        /// Sets terminate and waits briefly. Under the lock it then detaches the data handler,
        /// answers any pending offer false and wakes all waiters, so FindBeldevia and
        /// OnComPortManagerOffer return. The worker is joined for at most 200 ms, and finally the
        /// registration with the manager is removed and the manager reference dropped.
        /// </summary>
        public void Dispose() // not using the standard protected Dispose(bool disposing) method/pattern
        {
            logger.Debug("Terminating IXTADOR 61 Locator.");
            terminate = true;

            Thread.Sleep(200);

            lock (serialPortMonitor)
            {
                if (serialPort != null)
                {
                    serialPort.DataReceived -= OnDataReceived;
                }
                if (offeredSerialPort != null)
                {
                    offeredSerialPortAnswer = false;
                    offeredSerialPort = null;
                }
                serialPort = null;
                Monitor.PulseAll(serialPortMonitor);
            }

            ixtador61Thread.Join(200);

            comPortManager?.Unregister(ComPortManagerMoniker);
            comPortManager = null;
        }

        #endregion

    }
}
