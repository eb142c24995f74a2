/*
 * Watches for a Corti device on an FTDI USB-serial adapter and runs transfers to and from it. A
 * low-priority background thread polls the driver about every 2.5 seconds, maps the device's
 * serial number to a COM port, and on any change swaps in a new SerialPort and reports the
 * connection status. Each device operation takes a shared lock and stops polling before handing
 * the current port to CortiCommunicator. When the communicator signals that a request ended,
 * polling restarts and the caller's handler runs on a thread-pool thread. Confirmation requests
 * that carry transferred tests have their raw messages turned into TeTest and DpTest objects
 * before the caller sees them.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.Instruments.Common;

namespace ValbeLia.Instruments.OAE.Corti
{
    public class CortiLocator : IDisposable
    {
        /// <summary>
        /// Last non-empty name given to ReservedPortName, kept so the same port is not excluded
        /// twice in a row.
        /// </summary>
        private string reservedPortName;
        private readonly IComPortManager comPortManager;
        private readonly CortiCommunicator corti;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Callbacks

        /// <summary>
        /// These handlers are all required by the constructor. The request-ended and confirmation
        /// handlers are invoked on thread-pool threads, while ConnectionChanged runs on the monitor
        /// thread.
        /// </summary>
        private readonly RequestEndedEventHandler OnRequestEnded;

        private readonly UserConfirmationRequestEventHandler confirmationRequestHandler;

        private readonly InstrumentConnectionHandler ConnectionChanged;

        #endregion

        protected const string DescriptionValue = "Corti";
        private const string IxtadorCortiMonitorThread = "IXTADOR_CortiMonitorThread";

        public const string ComPortManagerMoniker = @"Corti";

        /// <summary>
        /// Starts at the enum's default value; SetConnection compares against it so that
        /// ConnectionChanged fires only on a real transition.
        /// </summary>
        protected ConnectionStatus connectionStatus;

        private OaeSerialPortMonitor portMonitor;

        /// <summary>
        /// Serializes the public device operations, so only one of them at a time stops polling and
        /// uses serialPort.
        /// </summary>
        protected readonly object serialPortMonitor = new object();
        /// <summary>
        /// Replaced whenever the monitor reports a different port and set to null when no device is
        /// found; it is created here but not opened.
        /// </summary>
        protected SerialPort serialPort;

        /// <summary>
        /// Raises SerialPortChanged when the chosen device changes, including when the last
        /// matching device disappears.
        /// </summary>
        class OaeSerialPortMonitor : IDisposable
        {
            private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

            /// <summary>
            /// Checked only at the top of each loop pass, so a stop takes effect after the current
            /// wait and scan.
            /// </summary>
            private bool _threadStopped = true;
            private Thread _thread;

            private readonly object _monitorLock = new object();
            /// <summary>
            /// WaitOne on this event serves as the polling delay, and the loop resets it after
            /// every pass.
            /// </summary>
            private readonly ManualResetEvent _threadSignalEvent = new ManualResetEvent(false);

            /// <summary>
            /// Poll period in milliseconds, giving one device scan roughly every 2.5 seconds.
            /// </summary>
            private readonly int monitorInterval = 2500;
            /// <summary>
            /// Static, so it is shared by all monitor instances; each port lookup opens it by
            /// serial number and then closes it again.
            /// </summary>
            private static readonly FTD2XX_NET.FTDI _ftdi = new FTD2XX_NET.FTDI();

            public event Action SerialPortChanged;

            private string _portName = string.Empty;
            public string DeviceComPort => _portName;

            /// <summary>
            /// Serial number that _portName belongs to; empty means no device is known.
            /// </summary>
            private string _currentSerialNumber = string.Empty;

            public OaeSerialPortMonitor()
            {
            }

            /// <summary>
            /// If a thread already exists, StopMonitor first sets the stop flag and waits up to one
            /// interval. A new thread is then created under the lock with the flag cleared.
            /// </summary>
            public void StartMonitor()
            {
                if (_thread != null)
                {
                    StopMonitor();
                }

                lock (_monitorLock)
                {
                    _threadStopped = false;
                    _thread = new Thread(MonitorComPort)
                        { Priority = ThreadPriority.Lowest, Name = IxtadorCortiMonitorThread, IsBackground = true };
                    _thread.Start();
                }
            }

            /// <summary>
            /// Each pass waits, then scans under _monitorLock, so a scan never overlaps StopMonitor
            /// or thread creation. Scan errors are logged and the loop keeps going.
            /// </summary>
            private void MonitorComPort()
            {
                while (!_threadStopped)
                {
                    _threadSignalEvent.WaitOne(monitorInterval);

                    try
                    {
                        lock (_monitorLock)
                        {
                            UpdateCurrentCortiSerialNumber();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e.Message);
                    }
                    finally
                    {
                        _threadSignalEvent.Reset();
                    }
                }
            }

            /// <summary>
            /// Because it waits while holding _monitorLock, this blocks until any scan in progress
            /// ends, then for up to one more interval. A thread that is already waiting may still
            /// run one more scan before it sees the flag.
            /// </summary>
            public void StopMonitor()
            {
                lock (_monitorLock)
                {
                    _threadStopped = true;
                    _threadSignalEvent.WaitOne(monitorInterval);
                }
            }

            void UpdateCurrentCortiSerialNumber()
            {
                // Room for 10 driver entries; slots left null are skipped by the filter below.
                var ftdiDeviceList = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[10];
                _ftdi.GetDeviceList(ftdiDeviceList);
                // Keeps devices whose upper-cased serial number starts with "ERX".
                var cortiSerialDevice = ftdiDeviceList.ToList().FindAll(d => d != null && d.SerialNumber.ToUpper().StartsWith("ERX"));
                // If the current device is still attached, nothing changes, even when other
                // matching devices are also present.
                if (cortiSerialDevice.Any(d => d.SerialNumber == _currentSerialNumber))
                    return; // Signify Corti is still connected
                // Otherwise switches to the first match, or to empty when none is left. For
                // example, unplugging device A while device B stays attached moves to B.
                UpdateCurrentCortiSerialNumber(cortiSerialDevice.Any() ? cortiSerialDevice.First().SerialNumber : string.Empty);
            }

            /// <summary>
            /// Repeated values return early, so listeners hear only real changes. A new serial
            /// number has its COM port read by opening the FTDI device, querying it and closing it.
            /// </summary>
            void UpdateCurrentCortiSerialNumber(string serialNumber)
            {
                if (_currentSerialNumber == serialNumber)
                    return;

                Logger.Info("The connected corti device: " + serialNumber);

                _currentSerialNumber = serialNumber;

                if (string.IsNullOrEmpty(_currentSerialNumber))
                {
                    _portName = string.Empty; // No connected corti device found
                }
                else
                {
                    _ftdi.OpenBySerialNumber(_currentSerialNumber);
                    _ftdi.GetCOMPort(out _portName);
                    _ftdi.Close();
                }

                // Raised on the monitor thread while _monitorLock is held.
                SerialPortChanged?.Invoke();
            }

            /// <summary>
            /// Stops the loop if it is running, closes the FTDI handle if open, and gives the
            /// thread at most 100 ms to exit.
            /// </summary>
            public void Dispose()
            {
                if (!_threadStopped)
                    StopMonitor();

                if (_ftdi.IsOpen)
                    _ftdi.Close();

                _thread?.Join(100);
            }
        }

        /// <summary>
        /// Handlers and the port manager are mandatory. A non-empty portName is excluded through
        /// ReservedPortName. Communicator and monitor events are wired before polling starts, and
        /// polling starts here only when isCortiConfigured is true; otherwise serialPort stays null
        /// until a request ends and OnCortiRequestEnded starts it.
        /// </summary>
        public CortiLocator(IComPortManager comPortManager,
            RequestEndedEventHandler requestEndedHandler,
            UserConfirmationRequestEventHandler userConfirmationHandler,
            InstrumentConnectionHandler connectionHandler, string portName, bool requireCominfirmation,
            bool isCortiConfigured)
        {
            OnRequestEnded = ArgumentUtil.VerifyMandatoryArgument(requestEndedHandler, "requestEndedHandler");
            confirmationRequestHandler = ArgumentUtil.VerifyMandatoryArgument(userConfirmationHandler, "userConfirmationHandler");

            ConnectionChanged = ArgumentUtil.VerifyMandatoryArgument(connectionHandler, "connectionHandler");

            this.comPortManager = ArgumentUtil.VerifyMandatoryArgument(comPortManager, "comPortManager");
            ReservedPortName = portName;

            corti = new CortiCommunicator
            {
                RequireConfirmationBeforeEraseTests = requireCominfirmation
            };
            corti.RequestEnded += OnCortiRequestEnded;
            corti.RequestUserConfirmation += OnUserConfirmationRequest;
            corti.IoActivityEvent += OnCortiIoEvent;
            portMonitor = new OaeSerialPortMonitor();
            portMonitor.SerialPortChanged += OnSerialPortChanged;
            
            if (isCortiConfigured)
                portMonitor.StartMonitor();
        }

        /// <summary>
        /// Write-only pass-through, so the setting can be changed after construction.
        /// </summary>
        public bool RequireConfirmationToEraseTests
        {
            set => corti.RequireConfirmationBeforeEraseTests = value;
        }

        /// <summary>
        /// Empty while no device port is known.
        /// </summary>
        public string ConnectedPortName => serialPort != null ? serialPort.PortName : string.Empty;

        public ShortText SerialNumber
        {
            set => corti.SerialNumber = value;
        }

        public event Action IoActivityEvent;

        /// <summary>
        /// Ignores null, empty and unchanged values.
        /// </summary>
        public string ReservedPortName
        {
            set
            {
                if ((reservedPortName != value) && !string.IsNullOrEmpty(value))
                {
                    reservedPortName = value;
                    comPortManager.RequestToExcludeSpecificPort(value);
                }
            }
        }

        /// <summary>
        /// Runs on the monitor thread. An empty DeviceComPort (isValid true) closes any existing
        /// port, sets serialPort to null and reports Uninitialized. Otherwise, for example with
        /// "COM5", serialPort becomes new SerialPort("COM5") and the status becomes Connected.
        /// Either way, the reported name is then passed to the port manager for exclusion.
        /// </summary>
        private void OnSerialPortChanged()
        {
            var comPort = portMonitor.DeviceComPort;
            var isValid = string.IsNullOrEmpty(comPort);

            if (isValid && serialPort != null)
                DelocateSerialPort();

            serialPort = isValid ? null : new SerialPort(comPort);

            SetConnection(isValid ? ConnectionStatus.Uninitialized : ConnectionStatus.Connected);

            comPortManager.RequestToExcludeSpecificPort(comPort);
        }

        private void SetConnection(ConnectionStatus status)
        {
            if (connectionStatus != status)
            {
                connectionStatus = status;
                ConnectionChanged?.Invoke(status);
            }
        }
        /// <summary>
        /// Closes the port only if it is open, then waits one second; close errors are logged at
        /// debug level and swallowed. serialPort itself stays assigned.
        /// </summary>
        void DelocateSerialPort()
        {
            if (serialPort == null)
                return;
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }

        /// <summary>
        /// Each device operation holds serialPortMonitor and stops polling so the monitor cannot
        /// replace serialPort mid-operation. It passes the current port, which is null if no device
        /// was found. Polling resumes in OnCortiRequestEnded, not here.
        /// </summary>
        public void DetermineFirmwareVersions()
        {
            lock (serialPortMonitor)
            {
                portMonitor.StopMonitor();
                corti.DetermineFirmwareVersions(serialPort);
            }
        }

        /// <summary>
        /// The three transfer operations pause 500 ms after stopping polling before talking to the
        /// device.
        /// </summary>
        public void ClearDevice()
        {
            lock (serialPortMonitor)
            {
                portMonitor.StopMonitor();
                Thread.Sleep(500);
                corti.ClearDevice(serialPort);
            }
        }

        public void TransferPatients(List<IDisplayName> displayNames)
        {
            lock (serialPortMonitor)
            {
                portMonitor.StopMonitor();
                Thread.Sleep(500);
                corti.TransferPatients(displayNames, serialPort);
            }
        }

        public void TransferTests()
        {
            lock (serialPortMonitor)
            {
                portMonitor.StopMonitor();
                Thread.Sleep(500);
                corti.TransferResults(serialPort);
            }
        }

        #region Request Handlers

        /// <summary>
        /// For transfer confirmations, the raw messages are cast to CortiTestMessage, which throws
        /// if any item is another type. A non-empty list is then replaced by domain tests before
        /// the handler, which runs on a thread-pool thread, sees it.
        /// </summary>
        private void OnUserConfirmationRequest(object sender, UserConfirmationRequestEventArgs args)
        {
            if (args is TransferTestsConfirmationEventArgs resolvedArgs)
            {
                var messages = resolvedArgs.TransferredTests.Cast<CortiTestMessage>().ToList();
                if (messages.Any())
                {
                    resolvedArgs.TransferredTests = ParseTestDataList(messages);
                }
            }

            ThreadPool.QueueUserWorkItem(_ => { confirmationRequestHandler(this, args); });
        }

        /// <summary>
        /// Restarts polling after every communicator request, waits 500 ms, then forwards the
        /// notification on a thread-pool thread.
        /// </summary>
        private void OnCortiRequestEnded(object sender, RequestEndedEventArgs args)
        {
            portMonitor.StartMonitor();
            Thread.Sleep(500);
            ThreadPool.QueueUserWorkItem(_ => { OnRequestEnded(sender, args); });
        }

        /// <summary>
        /// Forwarded asynchronously so subscribers do not hold up the communicator.
        /// </summary>
        private void OnCortiIoEvent()
        {
            ThreadPool.QueueUserWorkItem(_ => { IoActivityEvent?.Invoke(); });
        }

        #endregion //Request Handlers

        /// <summary>
        /// Null input yields an empty list. A TeTestMessage becomes a TeTest, and every other
        /// message must be a DpTestMessage to become a DpTest. Each new test's data list is
        /// replaced with an empty one and refilled, in order, with a TestData wrapper for each item
        /// in the message.
        /// </summary>
        public static List<IOAEScreenerTest> ParseTestDataList(List<CortiTestMessage> tests)
        {
            var result = new List<IOAEScreenerTest>();

            if (tests == null)
            {
                tests = new List<CortiTestMessage>();
            }

            IOAEScreenerTest test = null;
            foreach (CortiTestMessage message in tests)
            {
                if (message is TeTestMessage)
                {
                    test = new TeTest((TeTestMessage)message);
                }
                else
                {
                    test = new DpTest((DpTestMessage)message);
                }

                test.TestDataList = new List<ITestData>();
                foreach (var data in message.TestDataList)
                {
                    test.AddTestData(new TestData(data));
                }

                result.Add(test);
            }

            return result;
        }

        #region IDisposable Methods

        /// <summary>
        /// Closes the port, unhooks and disposes the communicator, then detaches from, stops and
        /// disposes the monitor.
        /// </summary>
        public void Dispose()
        {
            DelocateSerialPort();

            corti.RequestEnded -= OnCortiRequestEnded;
            corti.RequestUserConfirmation -= OnUserConfirmationRequest;
            corti.Dispose();

            portMonitor.SerialPortChanged -= OnSerialPortChanged;
            portMonitor.Dispose();
        }

        #endregion IDisposable Methods
    }
}
