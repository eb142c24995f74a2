/*
 * Watches Windows device-change broadcasts and raises arrival and departure events for device
 * interfaces whose name contains a given VID/PID pattern. Start launches a background thread that
 * creates a native window, registers it for device-interface notifications and then runs a message
 * loop. Start waits until that setup is done. The window's WndProc filters WM_DEVICECHANGE
 * messages and raises the events on thread-pool threads. Stop, and Dispose through it, unregisters
 * the notification and destroys the window; lockObject guards messageWindow and the notification
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NLog;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;

public class UsbDeviceArrivalWatcher : IDisposable
{
    /// <summary>
    /// The no-op default handlers mean the events can be raised without a null check even when
    /// nothing is subscribed.
    /// </summary>
    public event Action<Message> DeviceArrivedEvent = static a => { };
    public event Action<Message> DeviceDepartedEvent = static a => { };
    private readonly object lockObject = new();
    private MessageWindow messageWindow;
    private IntPtr deviceNotificationHandle;
    /// <summary>
    /// The ids are formatted as four lowercase hex digits, so vid 4660 and pid 171 give
    /// "VID_1234&amp;PID_00ab"; matching ignores case, so uppercase names still match.
    /// </summary>
    private readonly string formattedVidPidPattern;

    public UsbDeviceArrivalWatcher(int vid, int pid)
    {
        formattedVidPidPattern = $"VID_{vid:x4}&PID_{pid:x4}";
    }

    public void Start()
    {
        lock (lockObject)
        {
            if (messageWindow != null)
            {
                //  Already started
                return;
            }

            // Start blocks until the pump thread has created the window and registered, so once it
            // returns, Stop finds a handle to unregister.
            using var resetEvent = new ManualResetEvent(false);
            new Thread(() =>
            {
                // The window is created on the pump thread because Windows delivers a window's
                // messages to the thread that created it, and Application.Run pumps that thread.
                messageWindow = new MessageWindow(this);
                RegisterForDeviceNotification();
                resetEvent.Set();
                Application.Run();
            })
            {
                // As a background thread, the pump does not keep the process alive.
                Name = "USB Watcher Message Pump",
                IsBackground = true
            }.Start();
            resetEvent.WaitOne();
        }
    }

    /// <summary>
    /// Clears both fields under the lock so a second Stop, including one from Dispose, returns
    /// early.
    /// </summary>
    public void Stop()
    {
        MessageWindow storedMessageWindow = null;
        lock (lockObject)
        {
            if (messageWindow == null)
            {
                //  Already stopped
                return;
            }

            Win32.UnregisterDeviceNotification(deviceNotificationHandle);
            deviceNotificationHandle = IntPtr.Zero;
            storedMessageWindow = messageWindow;
            messageWindow = null;
        }

        //  Do the dispose and clean up outside the lock
        storedMessageWindow.Dispose();
    }

    /// <summary>
    /// Fills the filter header with its marshaled size and the device-interface type, copies it to
    /// unmanaged memory, registers the window for all interface classes and frees the buffer after
    /// the call; a zero handle is only written to the console.
    /// </summary>
    private void RegisterForDeviceNotification()
    {
        Win32.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = default;
        // Marshal.SizeOf measures the marshaled layout, including the fixed arrays, so dbcc_size
        // matches the bytes written to the buffer.
        var usbSize = Marshal.SizeOf(devBroadcastDeviceInterface);
        devBroadcastDeviceInterface.dbcc_size = usbSize;
        devBroadcastDeviceInterface.dbcc_devicetype = Win32.DBT_DEVTYP_DEVICEINTERFACE;

        var devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(usbSize);
        Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);

        deviceNotificationHandle = Win32.RegisterDeviceNotification(messageWindow.Handle, devBroadcastDeviceInterfaceBuffer, Win32.DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
        Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);
        if (deviceNotificationHandle == IntPtr.Zero)
        {
            Console.WriteLine("Failed to RegisterDeviceNotification");
        }
    }

    public void Dispose()
    {
        Stop();
    }

    /// <summary>
    /// Hidden native window whose WndProc turns device-change messages into events on the owning
    /// watcher.
    /// </summary>
    private class MessageWindow : NativeWindow, IDisposable
    {
        private static readonly Type ClassType = typeof(MessageWindow);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly UsbDeviceArrivalWatcher usbDeviceArrivalWatcher;

        internal MessageWindow(UsbDeviceArrivalWatcher usbDeviceArrivalWatcher)
        {
            this.usbDeviceArrivalWatcher = usbDeviceArrivalWatcher;
            // Default CreateParams create the window whose Handle RegisterDeviceNotification uses.
            CreateHandle(new CreateParams());
        }

        public void Dispose()
        {
            DestroyHandle();
            GC.SuppressFinalize(this);
        }

        protected override void WndProc(ref Message m)
        {
            // Check if m is a device change notification
            if (m.Msg == Win32.WM_DEVICECHANGE)
            {
                // For WM_DEVICECHANGE, wParam carries the kind of event, such as arrival or
                // completed removal.
                var wParam = m.WParam.ToInt32();
                switch (wParam)
                {
                    case Win32.DBT_DEVICEARRIVAL:
                    {
                        // Offset 4 skips the 4-byte dbcc_size and reads dbcc_devicetype, following
                        // the struct's sequential layout.
                        var dbcType = Marshal.ReadInt32(m.LParam, 4);
                        Logger.Debug($"Device arrived with a device type of {dbcType}.");
                        if (dbcType == Win32.DBT_DEVTYP_DEVICEINTERFACE)
                        {
                            var devBroadcastDeviceInterface =
                                (Win32.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(m.LParam, typeof(Win32.DEV_BROADCAST_DEVICEINTERFACE));
                            // dbcc_name is a fixed 128-char buffer, so the text is cut at the
                            // first NUL before matching.
                            var deviceName = new string(devBroadcastDeviceInterface.dbcc_name);
                            var index = deviceName.IndexOf('\0');
                            deviceName = index > 0 ? deviceName.Substring(0, index) : deviceName;
                            Logger.Debug("DBT_DEVICEARRIVAL, name = " + deviceName);
                            // The search is a case-insensitive substring match, so the pattern can
                            // sit anywhere in the interface path.
                            if (deviceName.IndexOf(usbDeviceArrivalWatcher.formattedVidPidPattern, StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                // The handler runs on the thread pool so a slow subscriber cannot
                                // block the message loop; the message is passed as the work item's
                                // state.
                                ThreadPool.QueueUserWorkItem(a =>
                                {
                                    var message = (Message)a;
                                    usbDeviceArrivalWatcher.DeviceArrivedEvent(message);
                                }, m);
                            }
                        }
                    }
                        break;
                    // Mirrors the arrival branch but raises DeviceDepartedEvent.
                    case Win32.DBT_DEVICEREMOVECOMPLETE:
                    {
                        var dbcType = Marshal.ReadInt32(m.LParam, 4);
                        Logger.Debug($"Device departed with a device type of {dbcType}.");
                        if (dbcType == Win32.DBT_DEVTYP_DEVICEINTERFACE)
                        {
                            var devBroadcastDeviceInterface =
                                (Win32.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(m.LParam, typeof(Win32.DEV_BROADCAST_DEVICEINTERFACE));
                            var deviceName = new string(devBroadcastDeviceInterface.dbcc_name);
                            var index = deviceName.IndexOf('\0');
                            deviceName = index > 0 ? deviceName.Substring(0, index) : deviceName;
                            Logger.Debug("DBT_DEVICEREMOVECOMPLETE, name = " + deviceName);

                            if (deviceName.IndexOf(usbDeviceArrivalWatcher.formattedVidPidPattern, StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                ThreadPool.QueueUserWorkItem(a =>
                                {
                                    var message = (Message)a;
                                    usbDeviceArrivalWatcher.DeviceDepartedEvent(message);
                                }, m);
                            }
                        }
                    }
                        break;
                }
            }

            // Every message, handled or not, is passed on for default processing.
            base.WndProc(ref m);
        }
    }
}
