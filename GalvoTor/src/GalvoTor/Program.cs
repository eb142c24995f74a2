/*
 * Runs a tray application with no main window that watches six kinds of USB instrument, exposes
 * them through an instrument interface service and bridges two optional serial data ports. Main
 * allows only one instance through a named mutex, loads the XML configuration and sets the
 * culture, builds the tray menu, calls Start and then pumps messages. Connection events refresh
 * the tray text, check firmware and start the data port facades, while console connect and
 * disconnect acquire and release the same hardware under a shared named session mutex. A named
 * event, set by the Close menu item or by another process, leads to CloseActions, which saves the
 * port names, tears everything down and exits.
 */
namespace ValbeLia.GalvoTor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using ValbeLia.IxtadorCore.Logging;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.GalvoTor.Facades;
    using ValbeLia.GalvoTor.Facades.Beldevia;
    using ValbeLia.GalvoTor.Facades.TympStar;
    using ValbeLia.GalvoTor.GUI;
    using ValbeLia.GalvoTor.InstrumentServicePublicInterface;
    using ValbeLia.GalvoTor.PublicInterface;
    using ValbeLia.GalvoTor.Settings;
    using ValbeLia.Instruments.Common;
    using ValbeLia.Properties;
    using ValbeLia.PublicInterface;
    using ValbeLia.Source.ValbeLia.GalvoTor.GUI;
    using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
    using Microsoft.Win32;
    using NLog;
    using Application = System.Windows.Forms.Application;

    /// <summary>
    /// LanmeDex Service.
    /// </summary>
    internal static class Program
    {
        #region Const
        /// <summary>
        /// Vendor id shared by all six device sources; each source pairs it with its own product id
        /// and instrument type.
        /// </summary>
        private const int UsbVid = 0xEEA;
        #endregion

        #region Fields
        /// <summary>
        /// The target and layout are set by ConfigureLogging, which Main calls before the first
        /// write.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// One view model lives for the whole process and is reused each time the dialog opens, so
        /// the Cancel handler copies the configuration back into it to discard unsaved edits.
        /// </summary>
        private static readonly SerialSettingsViewModel ixtador61SerialSettingsViewModel = new SerialSettingsViewModel(Resources.Ixtador61DataPortPhrase);

        /// <summary>
        /// Same lifetime and reset rule as the IXTADOR 61 view model, reset by
        /// OnTympStarSerialSettingsCancel.
        /// </summary>
        private static readonly SerialSettingsViewModel tympStarSerialSettingsViewModel =
            new SerialSettingsViewModel(Resources.TympStarDataPortPhrase);

        /// <summary>
        /// A mutex to only allow one app instance.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{DAF53CEE-9DA7-43D4-92B5-31E05EC510C1}");

        /// <summary>
        /// The "Global\" prefix puts the session mutex in the machine-wide kernel namespace, so
        /// processes in every session open the same object; InitSessionMutex creates it.
        /// </summary>
        private static readonly string MutexName = "Global\\" + new Guid("01E5682C-9D9F-4FAD-B316-F6C0B98F719A").ToString();

        /// <summary>
        /// Owns the stream handed to ixtador61Facade; StopDataPortFacades disposes it, and
        /// CloseActions reads its LastSerialPortName to save the port.
        /// </summary>
        private static ValbeLia.GalvoTor.Facades.FacadeConnector ixtador61FacadeConnector;
        /// <summary>
        /// Assigned only inside StartIxtador61Facade under ixtador61FacadeLock; null means the port
        /// is not running, and StartDataPortFacades uses that as its start condition.
        /// </summary>
        private static ValbeLia.GalvoTor.Facades.Beldevia.Ixtador61Facade ixtador61Facade;

        /// <summary>
        /// Assigned only inside StartTympStarFacade under tympStarFacadeLock; null means the
        /// TympStar port is not running.
        /// </summary>
        private static ValbeLia.GalvoTor.Facades.TympStar.TympStarFacade tympStarFacade;

        /// <summary>
        /// The six sources are created in Start, are also held in spiritDeviceSourceList, and are
        /// set to null in Stop.
        /// </summary>
        private static SpiritDeviceSource shelbyDeviceSource;
        private static SpiritDeviceSource audiostarDeviceSource;
        private static SpiritDeviceSource tympstarDeviceSource;
        private static SpiritDeviceSource pelloDeviceSource;
        private static SpiritDeviceSource roadRunnerDeviceSource;
        private static SpiritDeviceSource cudaDeviceSource;

        /// <summary>
        /// Created in Start over the source list; it raises DeviceConnectionChanged and is given
        /// the current facades so it can reach the data ports.
        /// </summary>
        private static InstrumentInterfaceService publicInterfaceService;

        /// <summary>
        /// Built over the same source list; it is closed on console disconnect and closed and
        /// disposed in Stop.
        /// </summary>
        private static ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry.AutomatedAudiometry automatedAudiometry;

        /// <summary>
        /// Holds the six sources in the order Shelby, AudioStar, TympStar, Pello, RoadRunner, Cuda,
        /// and is used for bulk connect and disconnect, balloon updates, the log files window and
        /// PDF folder changes.
        /// </summary>
        private static List<SpiritDeviceSource> spiritDeviceSourceList;
        /// <summary>
        /// Holds the last port name found by the facade, or NotConfiguredPhrase when the port is
        /// disabled, for display in the settings window.
        /// </summary>
        private static string comPortBeldevia;
        private static string comPortTympStar;

        /// <summary>
        /// Besides being the tray icon, this object is the lock that keeps updates to the balloon
        /// and tooltip text from interleaving across threads.
        /// </summary>
        private static NotifyIcon notifyIcon;

        /// <summary>
        /// Each window field is non-null only while its ShowDialog call runs, which is how a second
        /// menu click brings the open window forward instead of opening another.
        /// </summary>
        private static AboutWindow aboutWindow;
        private static DevicePdfSettingsWindow devicePdfSettingsWindow;
        private static LogFilesWindow logFilesWindow;
        private static SettingsWindow settingsWindow;
        private static ErrorView errorView;
        /// <summary>
        /// Held across ShowDialog in ShowError and ShowVersionError, so error windows from
        /// different threads open one after another.
        /// </summary>
        private static readonly object errorViewLock = new object();
        /// <summary>
        /// Shared by both serial dialogs, so only one of them can be open at a time.
        /// </summary>
        private static SerialPortSettingsWindow serialPortSettingsWindow;
        private static DevicePdfSettingsViewModel devicePdfSettingsViewModel;

        private static InstrumentServiceService instrumentServiceService;

        /// <summary>
        /// Combined with the common application data folder in Main; with that folder at
        /// C:\ProgramData the result is C:\ProgramData\ValbeLia\GalvoTor\Configuration.xml.
        /// </summary>
        private const string ConfigurationPath = "\\ValbeLia\\GalvoTor\\";
        private const string ConfigurationFile = "Configuration.xml";
        private static string configurationPath;

        /// <summary>
        /// Loaded in Main and saved on each settings change; CloseActions reloads it from disk
        /// before writing the port names.
        /// </summary>
        private static Configuration configuration;

        #region Beldevia Facade fields.
        /// <summary>
        /// Runs StartIxtador61Facade; the field is replaced on each start and aborted in
        /// StopDataPortFacades.
        /// </summary>
        private static Thread ixtador61DataPortThread;

        private static Thread tympStarDataPortThread;

        /// <summary>
        /// Each lock makes the null check and the creation of its facade one step, so two start
        /// threads cannot both build a facade.
        /// </summary>
        private static readonly object ixtador61FacadeLock = new object();
        private static readonly object tympStarFacadeLock = new object();
        #endregion

        /// <summary>
        /// Set to Collapsed in Main, which keeps the serial port menu items out of the tray menu;
        /// the value is also passed to the settings view model.
        /// </summary>
        private static Visibility dataportsVisibility;
        #endregion

        // A mutex usd to synchronize actions between disconnect and reconnect.
        private static Mutex sessionMutex;

        // An event to enable us to terminate this app by simulating the close button.
        private const string EventWaitHandleName = "Global\\TerminateInstrumentService";
        /// <summary>
        /// A named auto-reset event in the "Global\" namespace, so another process can open and set
        /// it to close this application; WaitForTerminationEvent blocks on it.
        /// </summary>
        private static EventWaitHandle ewh = new EventWaitHandle(false, EventResetMode.AutoReset, EventWaitHandleName);
        /// <summary>
        /// Keeps the pool task that waits for the termination event.
        /// </summary>
        private static Task terminateProcessTask;

        #region Methods
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // A startup failure is logged and Main returns, so the process ends without entering
            // the message loop.
            try
            {
                // Name the thread
                Thread.CurrentThread.Name = "Main Thread";

                // Setup Logging
                ConfigureLogging();
                // The separator line marks the start of each run in the shared log file.
                log.Info("____________________________________");
                log.Info("Starting...");
                OsVersionUtil.LogOsNameAndVersion();
                // The version logged is the file version of the running executable.
                var myFileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                var instrumentServiceVersion = myFileVersionInfo.FileVersion;
                log.Info($"Instrument Service Version {instrumentServiceVersion}");

                // Check for another instance
                if (mutex.WaitOne(TimeSpan.Zero, true) == false)
                {
                    // Reached when another process owns the named mutex: the constructor grants
                    // initial ownership only to the process that creates it, and the zero timeout
                    // makes the wait fail at once.
                    log.Warn("Application is already running");
                    // Logging is flushed and shut down here because this early return skips the
                    // shutdown in CloseActions.
                    LogManager.Flush();
                    LogManager.Shutdown();
                    Application.Exit();

                    return;
                }

                // The termination wait runs on a pool thread, so Main carries on while that thread
                // waits for another process to set the named event. The shutdown that follows it
                // comes back to this thread through the WinForms context, served by Application.Run.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // Must come after SetSynchronizationContext; called earlier, the await inside
                // would capture no context and CloseActions would resume on a pool thread.
                InitTerminateWaitHandle();

                // Start a session mutex to block disconnect till connect is done.
                InitSessionMutex();

                // Register for system events.
                RegisterForSystemEvents();

                // The folder and file constants are appended directly, which is why
                // ConfigurationPath begins and ends with a backslash.
                configurationPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ConfigurationPath + ConfigurationFile;
                configuration = Configuration.Load(configurationPath);

                // Collapsed means the block below never adds the serial port menu items, and the
                // settings window receives the same visibility.
                dataportsVisibility = Visibility.Collapsed;

                //// Load and setup the language for the application.
                CultureInfo selectedCulture = string.Equals(configuration.Language, "en", StringComparison.OrdinalIgnoreCase) ? new CultureInfo(string.Empty) : new CultureInfo(configuration.Language);
                // The culture is set before any Resources phrase is read, so the menu and messages
                // come out in the configured language; "en" maps to the invariant culture, which
                // selects the neutral resources.
                Thread.CurrentThread.CurrentCulture = selectedCulture;
                Thread.CurrentThread.CurrentUICulture = selectedCulture;

                instrumentServiceService = new InstrumentServiceService();

                // The icon becomes visible right away, before the menu is attached at the end of
                // startup.
                notifyIcon = new NotifyIcon { Icon = Resources.IXTADOR_Icon_Satellite, Visible = true };

                var contextMenu = new ContextMenu();
                contextMenu.MenuItems.Add(Resources.AboutPhrase, About_Click);
                contextMenu.MenuItems.Add(Resources.SettingsPhrase, Settings_Click);
                contextMenu.MenuItems.Add(Resources.LogFilesPhrase, LogFiles_Click);
                // A "-" caption makes a separator in a WinForms ContextMenu.
                contextMenu.MenuItems.Add("-");
                contextMenu.MenuItems.Add(Resources.DevicePdfSettings, DevicePdfSettings_Click);

                if (dataportsVisibility == Visibility.Visible)
                {
                    contextMenu.MenuItems.Add(Resources.Ixtador61SerialPortSettingsPhrase, OnIxtador61SerialSettings);
                    contextMenu.MenuItems.Add(Resources.TympStarSerialPortSettingsPhrase, OnTympStarSerialSettings);
                    contextMenu.MenuItems.Add("-");
                }

                contextMenu.MenuItems.Add(Resources.ClosePhrase, Close_Click);

                // Only the exact Disabled value reads as "Disabled"; any other value, including an
                // error code, is logged as "Enabled" and triggers the balloon below.
                var usbState = PowerProfileUtil.UsbSelectiveSuspendState == (int)PowerSettingsUtil.UsbSelectiveSuspendState.Disabled ? "Disabled" : "Enabled";
                log.Info($"USB selective suspend state is {usbState}");
                if (usbState.Equals("Enabled"))
                {
                    // The handler ignores its arguments, so nulls are passed.
                    OnNotifyUserOfUsbState(null, null);
                }
                // Start returns quickly because the slow device startup runs on its own thread.
                Start();

                notifyIcon.ContextMenu = contextMenu;
                // Runs with no form, so the loop lasts until CloseActions calls Application.Exit.
                Application.Run();
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
                // Only startup failures and anything that escapes Application.Run land here; Main
                // then returns.
                log.Error(ex);
            }
        }

        /// <summary>
        /// Shows a modal WPF window centered on the screen and blocks the caller until it closes.
        /// </summary>
        private static void ShowNagScreen()
        {
            NagView nagView = new NagView();
            // Lets a WPF window receive keyboard input while hosted inside a WinForms message
            // loop; every window in this class is prepared the same way.
            ElementHost.EnableModelessKeyboardInterop(nagView);
            nagView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            nagView.ShowDialog();
        }

        /// <summary>
        /// Configures logging.
        /// </summary>
        private static void ConfigureLogging()
        {
            // Writes to InstrumentServiceLog.txt under the common application data folder in
            // ValbeLia\GalvoTor\Logs, one line per entry: the date, the logger name padded to 30
            // characters, the thread name or id, the upper-case level, then the message with the
            // exception and up to 10 inner exceptions.
            LogService.ConfigureLogging(
                System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "GalvoTor", "Logs"),
                "InstrumentServiceLog.txt",
                "${longdate} ${pad:padding=-30:fixedlength=true:alignmentOnTruncation=right:${log}} [${pad:padding=3:${threadname:whenEmpty=${threadid}}] ${pad:padding=-5:${level:uppercase=true}} - " +
                    "${message} ${exception:format=toString,Data:maxInnerExceptionLevel=10}",
                LogLevel.Info);
        }

        /// <summary>
        /// Initializes the session mutex.
        /// </summary>
        private static void InitSessionMutex()
        {
            // Not initially owned, so Start, AcquireHardwareResources and ReleaseHardwareResources
            // take it explicitly with WaitOne and give it back with ReleaseMutex.
            sessionMutex = new Mutex(false, MutexName);
            // Grants full control to the Everyone SID, so processes under any account can open and
            // wait on this mutex.
            MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            MutexSecurity mSec = new MutexSecurity();
            mSec.AddAccessRule(rule);
            sessionMutex.SetAccessControl(mSec);
        }

        /// <summary>
        /// This is async void, so an exception from the wait task surfaces on the captured context
        /// and is not caught by the try in Main. The shutdown runs on the captured context (the UI
        /// thread) once the wait ends.
        /// </summary>
        private static async void InitTerminateWaitHandle()
        {
            // The blocking wait runs on a pool thread so the UI thread stays free to pump
            // messages.
            terminateProcessTask = Task.Run(() => WaitForTerminationEvent());
            await terminateProcessTask;
            // Runs only after the event has been set, and on the thread captured when the method
            // was called.
            CloseActions();
        }

        private static void WaitForTerminationEvent()
        {
            // Blocks until Close_Click or another process sets the event; auto-reset means one
            // waiter is released per Set.
            ewh.WaitOne();
            // The handle is closed and cleared once the wait ends, so the shutdown path runs once
            // per process.
            ewh.Close();
            ewh = null;
        }

        #region Events
        /// <summary>
        /// Registers for the system events.
        /// </summary>
        private static void RegisterForSystemEvents()
        {
            log.Info("Instrument Service RegisterForSystemEvents().");
            // EventsThreadShutdown is handled so the subscriptions can be removed when the system
            // events thread ends.
            SystemEvents.EventsThreadShutdown += OnEventsThreadShutdown;
            SystemEvents.SessionSwitch += OnSessionSwitch;
        }

        /// <summary>
        /// Unregisters from the system events.
        /// </summary>
        private static void UnRegisterFromSystemEvents()
        {
            log.Info("Instrument Service UnRegisterFromSystemEvents().");
            SystemEvents.EventsThreadShutdown -= OnEventsThreadShutdown;
            SystemEvents.SessionSwitch -= OnSessionSwitch;
        }

        /// <summary>
        /// Event when the session is switched.
        /// </summary>
        /// <param name="sender">The <see cref="object"/> sender object.</param>
        /// <param name="e">The <see cref="SessionSwitchEventArgs"/> event object.</param>
        private static void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Only console connect and disconnect touch the hardware; remote, logon, logoff, lock
            // and unlock switches deliberately leave the devices connected.
            switch (e.Reason)
            {
                case SessionSwitchReason.ConsoleConnect:
                    log.Debug($"Instrument Service OnSessionSwitch().  Reason is {e.Reason}.");
                    AcquireHardwareResources();
                    break;

                case SessionSwitchReason.ConsoleDisconnect:
                    log.Debug($"Instrument Service OnSessionSwitch().  Reason is {e.Reason}.");
                    ReleaseHardwareResources();
                    break;

                case SessionSwitchReason.RemoteConnect:
                case SessionSwitchReason.RemoteDisconnect:
                case SessionSwitchReason.SessionLogon:
                case SessionSwitchReason.SessionLogoff:
                case SessionSwitchReason.SessionLock:
                case SessionSwitchReason.SessionUnlock:
                case SessionSwitchReason.SessionRemoteControl:
                    break;

                default:
                    log.Info("Instrument Service OnSessionSwitch().  Throwing ArgumentOutOfRangeException.");
                    // A reason missing from this list is logged and then thrown as
                    // ArgumentOutOfRangeException from the event handler.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Event when shutting down the instrument manager service.
        /// </summary>
        /// <param name="sender">The <see cref="object"/> sender object.</param>
        /// <param name="e">The <see cref="EventArgs"/> event object.</param>
        private static void OnEventsThreadShutdown(object sender, EventArgs e)
        {
            log.Info("Instrument Service OnEventsThreadShutdown() called.  Unregister from system events.");
            UnRegisterFromSystemEvents();
        }

        /// <summary>
        /// Called on console disconnect and from Stop; it holds the session mutex so a connect
        /// running at the same time finishes first.
        /// </summary>
        private static void ReleaseHardwareResources()
        {
            // Waiting until connect is done if it is neccessary 
            sessionMutex.WaitOne();

            try
            {
                // The audiometry component is closed before the devices it was built over are
                // disconnected.
                automatedAudiometry.Close();
                publicInterfaceService.DisconnectSpiritDevices(spiritDeviceSourceList);

                // The Spirit Device Connector stops monitoring the connection upon Disconnect.  Update the balloon text from the left over static data.
                foreach (SpiritDeviceSource source in spiritDeviceSourceList)
                {
                    // A source that is no longer enabled gets empty balloon text and no balloon,
                    // so only sources still enabled show a message.
                    UpdateBalloonTipText(source);
                }

                // Rebuilds the tooltip, which after a full disconnect normally reads
                // NoDevicesConnectedPhrase.
                UpdateNotificationText();

                // The data ports stop last, still under the session mutex.
                StopDataPortFacades();
            }
            finally
            {
                // Release the Mutex.
                sessionMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Called on console connect; the session mutex makes it wait for an unfinished disconnect
        /// or Start.
        /// </summary>
        private static void AcquireHardwareResources()
        {
            // Wait until disconnect is complited if it is neccessary
            sessionMutex.WaitOne();

            try
            {
                // Connection results come back later through DeviceConnectionChanged; this call
                // only asks the service to connect.
                publicInterfaceService.ConnectSpiritDevices(spiritDeviceSourceList);

                foreach (SpiritDeviceSource source in spiritDeviceSourceList)
                {
                    // Logs the attempt only; success or failure is not known at this point.
                    log.Debug($"Trying to connect to {source.Instrument}");
                }

                // Only ports whose facade is null and that are enabled in the configuration start,
                // so ports that are already running are left alone.
                StartDataPortFacades();
            }
            finally
            {
                // Release the Mutex.
                sessionMutex.ReleaseMutex();
            }
        }
        #endregion

        /// <summary>
        /// Holds the session mutex while the sources and the service are created, so a console
        /// event that arrives meanwhile waits until the list and service exist.
        /// </summary>
        private static void Start()
        {
            try
            {
                // Wait until disconnect is complited if it is neccessary
                sessionMutex.WaitOne();

                // Create the device sources
                shelbyDeviceSource = new SpiritDeviceSource(UsbVid, 0x4008, (int)IxtadorInstrumentType.Shelby)
                {
                    UpdateDateTime = configuration.AutoUpdateDateTime,
                    DevicePdfSettingsFolder = configuration.DevicePdfSettingsFolder
                };

                // Each source pairs the shared vendor id with its own product id and instrument
                // type, and every source takes the date-time and PDF folder settings from the
                // configuration.
                audiostarDeviceSource = new SpiritDeviceSource(UsbVid, 0x4001, (int)IxtadorInstrumentType.AudioStar)
                {
                    UpdateDateTime = configuration.AutoUpdateDateTime,
                    DevicePdfSettingsFolder = configuration.DevicePdfSettingsFolder
                };

                tympstarDeviceSource = new SpiritDeviceSource(UsbVid, 0x4002, (int)IxtadorInstrumentType.TympStar)
                {
                    UpdateDateTime = configuration.AutoUpdateDateTime,
                    DevicePdfSettingsFolder = configuration.DevicePdfSettingsFolder
                };

                pelloDeviceSource = new SpiritDeviceSource(UsbVid, 0x4003, (int)IxtadorInstrumentType.Pello)
                {
                    UpdateDateTime = configuration.AutoUpdateDateTime,
                    DevicePdfSettingsFolder = configuration.DevicePdfSettingsFolder
                };

                roadRunnerDeviceSource = new SpiritDeviceSource(UsbVid, 0x4009, (int)IxtadorInstrumentType.RoadRunner)
                {
                    UpdateDateTime = configuration.AutoUpdateDateTime,
                    DevicePdfSettingsFolder = configuration.DevicePdfSettingsFolder
                };

                cudaDeviceSource = new SpiritDeviceSource(UsbVid, 0x4007, (int)IxtadorInstrumentType.Cuda)
                {
                    UpdateDateTime = configuration.AutoUpdateDateTime,
                    DevicePdfSettingsFolder = configuration.DevicePdfSettingsFolder
                };

                // This order fixes the order of the bulk connect and disconnect calls and of the
                // balloon updates.
                spiritDeviceSourceList = new List<SpiritDeviceSource> { shelbyDeviceSource, audiostarDeviceSource, tympstarDeviceSource, pelloDeviceSource, roadRunnerDeviceSource, cudaDeviceSource };

                // Create the device manager
                publicInterfaceService = new InstrumentInterfaceService(spiritDeviceSourceList);
                // Built over the same list, so it shares the source objects with the interface
                // service.
                automatedAudiometry = new ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry.AutomatedAudiometry(spiritDeviceSourceList);

                // Subscribing before the start thread runs means connection changes raised while
                // the devices start are already handled.
                publicInterfaceService.DeviceConnectionChanged += OnDeviceConnectionChanged;
                // True for every power profile value except Disabled: Disabled gives false,
                // Enabled gives true.
                publicInterfaceService.UsbSelectiveSuspendState = (PowerProfileUtil.UsbSelectiveSuspendState == (int)PowerSettingsUtil.UsbSelectiveSuspendState.Disabled) == false;

                // All the devices block too long prevent long blocking start each in separete thread
                new Thread(StartDevices) { Name = "Start Devices" }.Start();
            }
            finally
            {
                // Release the Mutex.
                sessionMutex.ReleaseMutex();
            }
        }

        private static void OnNotifyUserOfUsbState(object sender, EventArgs e)
        {
            // Shares the notifyIcon lock with the other tray text updates so one writer cannot
            // overwrite another halfway through.
            lock (notifyIcon)
            {
                string message = Resources.UsbMsg;
                notifyIcon.BalloonTipText = message;
            }

            // Asks for a 10000 ms balloon; the call is made outside the lock.
            notifyIcon.ShowBalloonTip(10000);
        }

        /// <summary>
        /// Starts the six sources in parallel on pool tasks and waits for all of them; each failure
        /// is logged separately, and one failing source does not stop the others.
        /// </summary>
        private static void StartDevices()
        {
            List<Task> tasks =
                new List<Task>
                    {
                        // Start new task
                        Task.Run(() => { shelbyDeviceSource.Start(); }),
                        Task.Run(() => { audiostarDeviceSource.Start(); }),
                        Task.Run(() => { tympstarDeviceSource.Start(); }),
                        Task.Run(() => { pelloDeviceSource.Start(); }),
                        Task.Run(() => { roadRunnerDeviceSource.Start(); }),
                        Task.Run(() => { cudaDeviceSource.Start(); })
                    };

            try
            {
                // WaitAll waits for every task and gathers all failures into one
                // AggregateException.
                Task.WaitAll(tasks.ToArray());
            }
            catch (AggregateException ae)
            {
                log.Error("At least one of the Task instances was canceled.");

                foreach (Exception curr in ae.InnerExceptions)
                {
                    log.Error(curr.ToString());
                }
            }
        }

        /// <summary>
        /// Tears down in an order that matters: events are unsubscribed first so no connection
        /// change fires during teardown, and publicInterfaceService is cleared only after both
        /// hardware release and StopDataPortFacades, which still use it.
        /// </summary>
        private static void Stop()
        {
            // Closing the service before unsubscribing keeps any final connection events on the
            // normal path.
            publicInterfaceService.Close();
            publicInterfaceService.DeviceConnectionChanged -= OnDeviceConnectionChanged;
            automatedAudiometry.Close();
            automatedAudiometry.Dispose();

            // Disconnects the devices and stops the facades under the session mutex; it still
            // needs the source list and the service, which is why it runs before they are cleared.
            ReleaseHardwareResources();

            automatedAudiometry = null;
            shelbyDeviceSource = null;
            audiostarDeviceSource = null;
            tympstarDeviceSource = null;
            pelloDeviceSource = null;
            roadRunnerDeviceSource = null;
            cudaDeviceSource = null;
            // Clears the service object created in Main.
            instrumentServiceService = null;

            // Only these two windows are closed here; any others still open end when the message
            // loop exits.
            aboutWindow?.Close();

            serialPortSettingsWindow?.Close();

            // Runs again after ReleaseHardwareResources; it needs publicInterfaceService to be
            // non-null, so the field is cleared only afterwards.
            StopDataPortFacades();

            publicInterfaceService = null;

            // Closed last, after every user of the session mutex has finished.
            sessionMutex.Close();
        }

        /// <summary>
        /// All steps share one try, so an exception in any step skips the remaining ones without
        /// logging.
        /// </summary>
        private static void StopDataPortFacades()
        {
            try
            {
                log.Info("Instrument Service stop the data port facades.");

                // Disposing the connector releases the port it opened for the IXTADOR 61 facade.
                ixtador61FacadeConnector?.Dispose();

                ixtador61FacadeConnector = null;

                if (ixtador61Facade != null)
                {
                    // The stream is closed and detached before the facade is dropped.
                    ixtador61Facade.Stream.Close();
                    ixtador61Facade.Stream = null;
                }

                ixtador61Facade = null;
                // Cleared on the service too, so it no longer reaches a facade that has been torn
                // down.
                publicInterfaceService.Ixtador61Facade = null;

                // The TympStar facade owns its own port, so disposing it closes that port.
                tympStarFacade?.Dispose();

                tympStarFacade = null;
                publicInterfaceService.TympStarFacade = null;

                // Ends the data port threads, which may still be in the middle of opening a port.
                ixtador61DataPortThread?.Abort();

                tympStarDataPortThread?.Abort();
            }
            catch
            {
                // Ignored
            }
        }

        /// <summary>
        /// Each port starts only when its facade field is null and the port is enabled in the
        /// configuration. A repeated connection event therefore does not open a port twice while
        /// its facade exists. The facade is assigned on the new thread, so two calls in quick
        /// succession can both see it as null; the thread started second then finds the facade set
        /// under its lock and leaves the port to the first.
        /// </summary>
        private static void StartDataPortFacades()
        {
            log.Info("Instrument Service start the data port facades.");

            // A port opens only when its facade is null and the configuration enables it.
            if (ixtador61Facade == null && configuration.EnableIxtador61DataPort)
            {
                // The port opens on its own named thread, so the caller, a connection event or a
                // settings save, does not wait for it.
                ixtador61DataPortThread = new Thread(StartIxtador61Facade) { Name = "IXTADOR 61 Dataport" };
                ixtador61DataPortThread.Start();
            }

            if (tympStarFacade == null && configuration.EnableTympStarDataPort)
            {
                tympStarDataPortThread = new Thread(StartTympStarFacade) { Name = "TympStar Dataport" };
                tympStarDataPortThread.Start();
            }
        }

        private static void StartIxtador61Facade()
        {
            // The null check and the creation happen under one lock; a second thread that gets
            // here after the first returns immediately.
            lock (ixtador61FacadeLock)
            {
                if (ixtador61Facade != null)
                {
                    return;
                }

                // The connector is built from the manual port setting and the last saved port
                // name.
                ixtador61FacadeConnector = new FacadeConnector(1, configuration.Ixtador61ManualPortSetting, configuration.Ixtador61LastComPort);

                // Picks the first enabled source among AudioStar, Pello and Shelby, and otherwise
                // Cuda whether or not it is enabled; with AudioStar off and Pello and Shelby on,
                // Pello is chosen.
                IDeviceSource audiogramSource = audiostarDeviceSource.IsEnabled ? audiostarDeviceSource :
                           pelloDeviceSource.IsEnabled ? pelloDeviceSource : shelbyDeviceSource.IsEnabled ?
                               shelbyDeviceSource : cudaDeviceSource;

                // The facade reads and writes through the connector's stream.
                ixtador61Facade = new Ixtador61Facade { Stream = ixtador61FacadeConnector.FacadeStream, AudiogramSource = audiogramSource };
                // Published to the service inside the lock, at the same moment the field is set.
                publicInterfaceService.Ixtador61Facade = ixtador61Facade;
            }

            // Read after the lock is released; a null name means the connector found no port.
            comPortBeldevia = ixtador61FacadeConnector.LastSerialPortName;

            if (comPortBeldevia != null)
            {
                // Saved so the next start tries this port.
                configuration.Ixtador61LastComPort = comPortBeldevia;
                configuration.Save();
            }
            else
            {
                // WPF windows need an STA thread; ShowError then blocks in ShowDialog on that
                // thread until the user closes the window.
                Thread errorThread = new Thread(() => { ShowError(Resources.UnableToOpen61DataPortPhrase + " " + comPortBeldevia); });
                errorThread.SetApartmentState(ApartmentState.STA);
                errorThread.Start();
            }
        }

        private static void StartTympStarFacade()
        {
            // Same check-and-create pattern as the IXTADOR 61 path, under its own lock.
            lock (tympStarFacadeLock)
            {
                if (tympStarFacade != null)
                {
                    return;
                }

                // Uses the TympStar source when it is enabled and otherwise the RoadRunner source,
                // whatever its state.
                var tympanogramSource = tympstarDeviceSource.IsEnabled ? (IDeviceSource)tympstarDeviceSource : roadRunnerDeviceSource;

                // Unlike the IXTADOR 61 path, no separate connector is used; the facade itself
                // takes the manual setting, the last port and the source.
                tympStarFacade = new TympStarFacade(configuration.TympStarManualPortSetting, configuration.TympStarLastComPort, tympanogramSource);

                publicInterfaceService.TympStarFacade = tympStarFacade;
            }

            comPortTympStar = tympStarFacade.LastSerialPortName;

            // Unlike the IXTADOR 61 path, this path also requires IsPortOpen. A port name without an
            // open port is reported as an error and is not saved.
            if (tympStarFacade.IsPortOpen && comPortTympStar != null)
            {
                configuration.TympStarLastComPort = comPortTympStar;
                configuration.Save();
            }
            else
            {
                // The error window gets its own STA thread, as on the IXTADOR 61 path.
                Thread errorThread = new Thread(() => { ShowError(Resources.UnableToOpenTympStarDataPortPhrase + " " + comPortTympStar); });
                errorThread.SetApartmentState(ApartmentState.STA);
                errorThread.Start();
            }
        }

        /// <summary>
        /// Runs for each device connection change; the tooltip is always refreshed first.
        /// </summary>
        private static void OnDeviceConnectionChanged(SpiritDeviceSource device)
        {
            UpdateNotificationText();

            // Any device that goes disabled stops both data ports, even when other devices remain
            // connected; the next connection event for an enabled device restarts them.
            if (device.IsEnabled == false)
            {
                StopDataPortFacades();
                return;
            }

            // The firmware check looks at all six sources on every event, not only at the device
            // that changed.
            List<string> errorList = CheckDeviceVersion();

            if (errorList.Count > 0)
            {
                // The window opens on an STA thread because WPF needs one; the list goes in as the
                // thread start argument.
                var thread = new Thread(ShowVersionError);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start(errorList);
            }

            // Balloon and data port start come after the version check, so they happen even when
            // an unsupported version was reported.
            UpdateBalloonTipText(device);
            StartDataPortFacades();
        }

        /// <summary>
        /// Rules: AudioStar, TympStar and Pello need a major version of exactly 1 and a minor of at
        /// least 1; Shelby, RoadRunner and Cuda need a major of at least 2; a null version is
        /// skipped. So 1.0 fails, 1.3 passes, and 2.0 fails for AudioStar but passes for Shelby.
        /// </summary>
        private static List<string> CheckDeviceVersion()
        {
            List<string> errorList = new List<string>();

            if (audiostarDeviceSource.FirmwareVersion != null)
            {
                if (audiostarDeviceSource.FirmwareVersion.Major != 1 || audiostarDeviceSource.FirmwareVersion.Minor < 1)
                {
                    errorList.Add($"{Resources.FirmwareVersionNotSupportedPhrase} {audiostarDeviceSource.Instrument.ToInstrumentString()} {audiostarDeviceSource.FirmwareVersion}");
                }
            }

            if (shelbyDeviceSource.FirmwareVersion != null)
            {
                if (shelbyDeviceSource.FirmwareVersion.Major < 2)
                {
                    errorList.Add($"{Resources.FirmwareVersionNotSupportedPhrase} {shelbyDeviceSource.Instrument.ToInstrumentString()} {shelbyDeviceSource.FirmwareVersion}");
                }
            }

            if (tympstarDeviceSource.FirmwareVersion != null)
            {
                if (tympstarDeviceSource.FirmwareVersion.Major != 1 || tympstarDeviceSource.FirmwareVersion.Minor < 1)
                {
                    errorList.Add($"{Resources.FirmwareVersionNotSupportedPhrase} {tympstarDeviceSource.Instrument.ToInstrumentString()} {tympstarDeviceSource.FirmwareVersion}");
                }
            }

            if (roadRunnerDeviceSource.FirmwareVersion != null)
            {
                if (roadRunnerDeviceSource.FirmwareVersion.Major < 2)
                {
                    errorList.Add($"{Resources.FirmwareVersionNotSupportedPhrase} {roadRunnerDeviceSource.Instrument.ToInstrumentString()} {roadRunnerDeviceSource.FirmwareVersion}");
                }
            }

            if (pelloDeviceSource.FirmwareVersion != null)
            {
                if (pelloDeviceSource.FirmwareVersion.Major != 1 || pelloDeviceSource.FirmwareVersion.Minor < 1)
                {
                    errorList.Add($"{Resources.FirmwareVersionNotSupportedPhrase} {pelloDeviceSource.Instrument.ToInstrumentString()} {pelloDeviceSource.FirmwareVersion}");
                }
            }

            if (cudaDeviceSource.FirmwareVersion != null)
            {
                if (cudaDeviceSource.FirmwareVersion.Major < 2)
                {
                    errorList.Add($"{Resources.FirmwareVersionNotSupportedPhrase} {cudaDeviceSource.Instrument.ToInstrumentString()} {cudaDeviceSource.FirmwareVersion}");
                }
            }

            // Empty when every known version passes or no version is known yet.
            return errorList;
        }

        #region GUI
        /// <summary>
        /// Closing the view makes ShowDialog return in ShowError or ShowVersionError, which then
        /// clears the field.
        /// </summary>
        private static void errorViewModel_Close()
        {
            errorView.Close();
        }

        private static void ShowError(string message)
        {
            // Only one error window is shown at a time. A second error while it is open only
            // brings it to the front, and that message is dropped. Errors on two threads that both
            // find no window take turns through the lock, so the second opens when the first closes.
            if (errorView == null)
            {
                lock (errorViewLock)
                {
                    var errorViewModel = new ErrorViewModel(new List<string> { message });
                    errorViewModel.Close += errorViewModel_Close;

                    errorView = new ErrorView { DataContext = errorViewModel };
                    ElementHost.EnableModelessKeyboardInterop(errorView);
                    errorView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // ShowDialog blocks this thread until the user closes the window, with the
                    // lock still held.
                    errorView.ShowDialog();

                    // Cleared so the next error opens a new window.
                    errorView = null;
                }
            }
            else
            {
                errorView?.RequestBringToFront();
            }
        }

        /// <summary>
        /// Takes an object so it can serve as a ParameterizedThreadStart; anything other than a
        /// List of string returns without showing a window.
        /// </summary>
        private static void ShowVersionError(object versionErrors)
        {
            if (errorView == null)
            {
                lock (errorViewLock)
                {
                    List<string> list = versionErrors as List<string>;

                    if (list == null)
                    {
                        return;
                    }

                    // All version errors found in one check go into a single window.
                    var errorViewModel = new ErrorViewModel(list);
                    errorViewModel.Close += errorViewModel_Close;

                    errorView = new ErrorView { DataContext = errorViewModel };

                    ElementHost.EnableModelessKeyboardInterop(errorView);
                    errorView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    errorView.ShowDialog();

                    errorView = null;
                }
            }
            else
            {
                errorView?.RequestBringToFront();
            }
        }

        /// <summary>
        /// Sets the balloon text for one device and shows it: empty for a disabled device, the
        /// connected phrase and instrument name for a valid serial number, and two more lines for
        /// an invalid one.
        /// </summary>
        private static void UpdateBalloonTipText(SpiritDeviceSource device)
        {
            if (device == null)
            {
                return;
            }

            lock (notifyIcon)
            {
                // Stays empty for a disabled device, which suppresses the balloon below.
                string message = string.Empty;

                if (device.IsEnabled)
                {
                    message = device.HasValidSerialNumber ? Resources.DeviceConnectedPhrase + ' ' + device.Instrument.ToInstrumentString() :
                        Resources.DeviceConnectedPhrase + ' ' + device.Instrument.ToInstrumentString() + Environment.NewLine + Resources.InvalidSerialNumber + Environment.NewLine +
                          "Contact Your IXTADOR Representative.";
                }

                notifyIcon.BalloonTipText = message;
            }

            // Checked outside the lock, so the balloon appears only for non-empty text.
            if (notifyIcon.BalloonTipText != string.Empty)
            {
                notifyIcon.ShowBalloonTip(10000);
            }
        }

        /// <summary>
        /// Builds the tooltip in the fixed order AudioStar, Pello, Shelby, TympStar, RoadRunner,
        /// Cuda. With AudioStar valid and TympStar invalid the text is the connected devices phrase
        /// and a colon, then the AudioStar name, then the TympStar name followed by the invalid
        /// serial phrase, each on its own line.
        /// </summary>
        private static void UpdateNotificationText()
        {
            lock (notifyIcon)
            {
                var devicesConnected = new List<string>();

                string message;

                if (audiostarDeviceSource.IsEnabled)
                {
                    message = audiostarDeviceSource.Instrument.ToInstrumentString();

                    if (!audiostarDeviceSource.HasValidSerialNumber)
                    {
                        message += Environment.NewLine + Resources.InvalidSerialNumber;
                    }

                    devicesConnected.Add(message);
                }

                if (pelloDeviceSource.IsEnabled)
                {
                    message = pelloDeviceSource.Instrument.ToInstrumentString();

                    if (!pelloDeviceSource.HasValidSerialNumber)
                    {
                        message += Environment.NewLine + Resources.InvalidSerialNumber;
                    }

                    devicesConnected.Add(message);
                }

                if (shelbyDeviceSource.IsEnabled)
                {
                    message = shelbyDeviceSource.Instrument.ToInstrumentString();

                    if (!shelbyDeviceSource.HasValidSerialNumber)
                    {
                        message += Environment.NewLine + Resources.InvalidSerialNumber;
                    }

                    devicesConnected.Add(message);
                }

                if (tympstarDeviceSource.IsEnabled)
                {
                    message = tympstarDeviceSource.Instrument.ToInstrumentString();

                    if (!tympstarDeviceSource.HasValidSerialNumber)
                    {
                        message += Environment.NewLine + Resources.InvalidSerialNumber;
                    }

                    devicesConnected.Add(message);
                }

                if (roadRunnerDeviceSource.IsEnabled)
                {
                    message = roadRunnerDeviceSource.Instrument.ToInstrumentString();

                    if (!roadRunnerDeviceSource.HasValidSerialNumber)
                    {
                        message += Environment.NewLine + Resources.InvalidSerialNumber;
                    }

                    devicesConnected.Add(message);
                }

                if (cudaDeviceSource.IsEnabled)
                {
                    message = cudaDeviceSource.Instrument.ToInstrumentString();

                    if (!cudaDeviceSource.HasValidSerialNumber)
                    {
                        message += Environment.NewLine + Resources.InvalidSerialNumber;
                    }

                    devicesConnected.Add(message);
                }

                // With no enabled devices the tooltip falls back to NoDevicesConnectedPhrase.
                if (devicesConnected.Any())
                {
                    message = Resources.ConnectedDevicesPhrase + ":" + Environment.NewLine;

                    foreach (string deviceString in devicesConnected)
                    {
                        message += deviceString + Environment.NewLine;
                    }
                }
                else
                {
                    message = Resources.NoDevicesConnectedPhrase;
                }

                notifyIcon.Text = message;
            }
        }

        /// <summary>
        /// Builds a fresh view model each time the window opens; the port names, device versions
        /// and firmware errors are gathered at that moment.
        /// </summary>
        private static void Settings_Click(object sender, EventArgs e)
        {
            if (settingsWindow == null)
            {
                // Firmware errors are computed again here, so they match the current device state.
                List<string> error = CheckDeviceVersion();

                // A disabled port is shown as NotConfiguredPhrase; an enabled port shows the last
                // name a facade found, which may still be null if no facade has started.
                if (!configuration.EnableIxtador61DataPort)
                {
                    comPortBeldevia = Resources.NotConfiguredPhrase;
                }

                if (!configuration.EnableTympStarDataPort)
                {
                    comPortTympStar = Resources.NotConfiguredPhrase;
                }

                var devicesString = new List<Tuple<int, string>>();

                // Skipped while the service does not exist, before Start or after Stop, which
                // leaves the device list empty.
                if (publicInterfaceService != null)
                {
                    foreach (int device in publicInterfaceService.GetConnectedInstrumentsEx(0))
                    {
                        string versionString = publicInterfaceService.GetinstrumentVersionEx(device).ToString();
                        // Finds the source whose instrument id matches, to add the invalid serial
                        // note; an instrument with no matching source gets only its version.
                        SpiritDeviceSource deviceSource = spiritDeviceSourceList.FirstOrDefault(f => f.DeviceInformation.Instrument == device);

                        if (deviceSource != null && !deviceSource.HasValidSerialNumber)
                        {
                            versionString += Environment.NewLine + Resources.InvalidSerialNumber;
                        }

                        devicesString.Add(new Tuple<int, string>(device, versionString));
                    }
                }

                var settingsViewModel = new SettingsViewModel
                                            {
                                                AutoUpdateDateTime = configuration.AutoUpdateDateTime
                                            };

                settingsViewModel.Init(devicesString, error, comPortBeldevia, comPortTympStar, dataportsVisibility);
                settingsViewModel.Close += SettingsViewModelClose;

                settingsWindow = new SettingsWindow { DataContext = settingsViewModel };
                ElementHost.EnableModelessKeyboardInterop(settingsWindow);
                settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // Subscribed only while the dialog is open, then removed again so handlers do not
                // pile up across openings.
                settingsViewModel.PropertyChanged += OnSettingsWindowPropertyChanged;
                settingsWindow.ShowDialog();
                settingsViewModel.PropertyChanged -= OnSettingsWindowPropertyChanged;
                // Cleared after ShowDialog returns, so the next click opens a new window.
                settingsWindow = null;
            }
            else
            {
                settingsWindow.RequestBringToFront();
            }
        }

        /// <summary>
        /// Every property change saves the configuration and pushes the current state out,
        /// whichever property changed.
        /// </summary>
        private static void OnSettingsWindowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is SettingsViewModel settingsViewModel))
            {
                return;
            }

            configuration.AutoUpdateDateTime = settingsViewModel.AutoUpdateDateTime;
            configuration.Save();

            // Convert.ToBoolean on an int is true for any nonzero value, so a policy error value
            // counts as enabled just like Enabled does.
            publicInterfaceService.UsbSelectiveSuspendState = Convert.ToBoolean(settingsViewModel.UsbSelectiveSuspendState);

            // Any value other than Enabled is logged as "Disabled" on this line; the switch below
            // then logs the exact case.
            var usbState = settingsViewModel.UsbSelectiveSuspendState == (int)PowerSettingsUtil.UsbSelectiveSuspendState.Enabled ? "Enabled" : "Disabled";
            log.Info($"USB selective suspend state is {usbState}");
            switch (settingsViewModel.UsbSelectiveSuspendState)
            {
                case (int)PowerSettingsUtil.UsbSelectiveSuspendState.Disabled:
                    log.Info("USB selective suspend state is Disabled");
                    break;
                case (int)PowerSettingsUtil.UsbSelectiveSuspendState.Enabled:
                    log.Info("USB selective suspend state is Enabled");
                    OnNotifyUserOfUsbState(null, null);
                    break;
                default:
                    log.Info("USB selective suspend state is Error Access Disabled By Policy");
                    break;
            }

            // Only enabled sources get the new setting; the others keep their current value.
            foreach (SpiritDeviceSource source in spiritDeviceSourceList)
            {
                if (source.IsEnabled)
                {
                    source.UpdateDateTime = configuration.AutoUpdateDateTime;
                }
            }
        }

        /// <summary>
        /// Closing the window makes ShowDialog in Settings_Click return.
        /// </summary>
        private static void SettingsViewModelClose()
        {
            settingsWindow.Close();
        }

        private static void About_Click(object sender, EventArgs e)
        {
            if (aboutWindow == null)
            {
                AboutViewModel aboutViewModel = new AboutViewModel();
                // The view model's Close event calls aboutViewModel_Close, which ends the modal
                // dialog.
                aboutViewModel.Close += aboutViewModel_Close;

                aboutWindow = new AboutWindow { DataContext = aboutViewModel };
                ElementHost.EnableModelessKeyboardInterop(aboutWindow);
                aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                aboutWindow.ShowDialog();

                aboutWindow = null;
            }
            else
            {
                aboutWindow.RequestBringToFront();
            }
        }

        private static void aboutViewModel_Close()
        {
            aboutWindow.Close();
        }

        private static void DevicePdfSettings_Click(object sender, EventArgs e)
        {
            if (devicePdfSettingsWindow == null)
            {
                devicePdfSettingsViewModel = new DevicePdfSettingsViewModel();
                // Subscribed on each opening; the Save and Cancel handlers remove both handlers,
                // so they do not stack up across openings.
                devicePdfSettingsViewModel.Cancel += DevicePdfSettings_Cancel;
                devicePdfSettingsViewModel.Save += DevicePdfSettings_Save;
                // The dialog starts from the folder saved in the configuration.
                devicePdfSettingsViewModel.DevicePdfSettingsFolder = configuration.DevicePdfSettingsFolder;
                
                devicePdfSettingsWindow = new DevicePdfSettingsWindow { DataContext = devicePdfSettingsViewModel };
                ElementHost.EnableModelessKeyboardInterop(devicePdfSettingsWindow);
                devicePdfSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                devicePdfSettingsWindow.ShowDialog();

                devicePdfSettingsWindow = null;
            }
            else
            {
                devicePdfSettingsWindow.RequestBringToFront();
            }
        }

        private static void DevicePdfSettings_Save()
        {
            devicePdfSettingsViewModel.Cancel -= DevicePdfSettings_Cancel;
            devicePdfSettingsViewModel.Save -= DevicePdfSettings_Save;
            // The folder is saved to the configuration and also pushed to all six sources right
            // away, so no restart is needed.
            configuration.DevicePdfSettingsFolder = devicePdfSettingsViewModel.DevicePdfSettingsFolder;
            configuration.Save();
            spiritDeviceSourceList.ForEach(source => source.DevicePdfSettingsFolder = devicePdfSettingsViewModel.DevicePdfSettingsFolder);
            // Closing the window ends ShowDialog in DevicePdfSettings_Click, which then clears the
            // window field.
            devicePdfSettingsWindow.Close();
        }

        private static void DevicePdfSettings_Cancel()
        {
            devicePdfSettingsViewModel.Cancel -= DevicePdfSettings_Cancel;
            devicePdfSettingsViewModel.Save -= DevicePdfSettings_Save;
            devicePdfSettingsWindow.Close();
        }

        private static void OnIxtador61SerialSettings(object sender, EventArgs e)
        {
            // The field is cleared by the Save and Cancel handlers rather than after ShowDialog
            // returns.
            if (serialPortSettingsWindow == null)
            {
                // The persistent view model is loaded from the configuration before each opening.
                ixtador61SerialSettingsViewModel.CurrentSerialPort = configuration.Ixtador61LastComPort;
                ixtador61SerialSettingsViewModel.SetManually = configuration.Ixtador61ManualPortSetting;
                ixtador61SerialSettingsViewModel.EnableDataPort = configuration.EnableIxtador61DataPort;

                serialPortSettingsWindow = new SerialPortSettingsWindow { DataContext = ixtador61SerialSettingsViewModel };
                ixtador61SerialSettingsViewModel.Cancel += OnIxtador61SerialSettingsCancel;
                ixtador61SerialSettingsViewModel.Save += OnIxtador61SerialSettingsSave;
                ElementHost.EnableModelessKeyboardInterop(serialPortSettingsWindow);
                serialPortSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                serialPortSettingsWindow.ShowDialog();
            }
            else
            {
                serialPortSettingsWindow.RequestBringToFront();
            }
        }

        private static void OnTympStarSerialSettings(object sender, EventArgs e)
        {
            if (serialPortSettingsWindow == null)
            {
                tympStarSerialSettingsViewModel.CurrentSerialPort = configuration.TympStarLastComPort;
                tympStarSerialSettingsViewModel.SetManually = configuration.TympStarManualPortSetting;
                tympStarSerialSettingsViewModel.EnableDataPort = configuration.EnableTympStarDataPort;

                // Shares the window field with the IXTADOR 61 dialog, so opening one while the
                // other is open brings the open one to the front.
                serialPortSettingsWindow = new SerialPortSettingsWindow { DataContext = tympStarSerialSettingsViewModel };
                ElementHost.EnableModelessKeyboardInterop(serialPortSettingsWindow);
                serialPortSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                tympStarSerialSettingsViewModel.Cancel += OnTympStarSerialSettingsCancel;
                tympStarSerialSettingsViewModel.Save += OnTympStarSerialSettingsSave;
                serialPortSettingsWindow.ShowDialog();
            }
            else
            {
                serialPortSettingsWindow.RequestBringToFront();
            }
        }

        /// <summary>
        /// Restores the persistent view model from the configuration so the discarded edits do not
        /// show the next time.
        /// </summary>
        private static void OnIxtador61SerialSettingsCancel()
        {
            ixtador61SerialSettingsViewModel.Cancel -= OnIxtador61SerialSettingsCancel;
            ixtador61SerialSettingsViewModel.Save -= OnIxtador61SerialSettingsSave;
            ixtador61SerialSettingsViewModel.EnableDataPort = configuration.EnableIxtador61DataPort;
            ixtador61SerialSettingsViewModel.SetManually = configuration.Ixtador61ManualPortSetting;
            ixtador61SerialSettingsViewModel.CurrentSerialPort = configuration.Ixtador61LastComPort;
            serialPortSettingsWindow.Close();
            serialPortSettingsWindow = null;
        }

        private static void OnIxtador61SerialSettingsSave()
        {
            ixtador61SerialSettingsViewModel.Cancel -= OnIxtador61SerialSettingsCancel;
            ixtador61SerialSettingsViewModel.Save -= OnIxtador61SerialSettingsSave;

            configuration.EnableIxtador61DataPort = ixtador61SerialSettingsViewModel.EnableDataPort;
            configuration.Ixtador61ManualPortSetting = ixtador61SerialSettingsViewModel.SetManually;
            // The port name is kept only while the port is enabled; disabling it stores null.
            configuration.Ixtador61LastComPort = configuration.EnableIxtador61DataPort ? ixtador61SerialSettingsViewModel.CurrentSerialPort : null;
            configuration.Save();
            serialPortSettingsWindow.Close();
            serialPortSettingsWindow = null;
            // Restarts the data ports so the new settings take effect at once.
            ResetDataportServices();
        }

        private static void OnTympStarSerialSettingsCancel()
        {
            tympStarSerialSettingsViewModel.Cancel -= OnTympStarSerialSettingsCancel;
            tympStarSerialSettingsViewModel.Save -= OnTympStarSerialSettingsSave;

            tympStarSerialSettingsViewModel.EnableDataPort = configuration.EnableTympStarDataPort;
            tympStarSerialSettingsViewModel.SetManually = configuration.TympStarManualPortSetting;
            tympStarSerialSettingsViewModel.CurrentSerialPort = configuration.TympStarLastComPort;
            serialPortSettingsWindow.Close();
            serialPortSettingsWindow = null;
        }

        private static void OnTympStarSerialSettingsSave()
        {
            tympStarSerialSettingsViewModel.Cancel -= OnTympStarSerialSettingsCancel;
            tympStarSerialSettingsViewModel.Save -= OnTympStarSerialSettingsSave;

            configuration.EnableTympStarDataPort = tympStarSerialSettingsViewModel.EnableDataPort;
            configuration.TympStarManualPortSetting = tympStarSerialSettingsViewModel.SetManually;
            // As on the IXTADOR 61 path, a disabled port saves a null name.
            configuration.TympStarLastComPort = configuration.EnableTympStarDataPort ? tympStarSerialSettingsViewModel.CurrentSerialPort : null;
            configuration.Save();

            serialPortSettingsWindow.Close();
            serialPortSettingsWindow = null;
            ResetDataportServices();
        }

        /// <summary>
        /// Stop clears both facades, so the start that follows reopens every port the configuration
        /// enables, including one that was already running.
        /// </summary>
        private static void ResetDataportServices()
        {
            StopDataPortFacades();
            StartDataPortFacades();
        }

        private static void LogFiles_Click(object sender, EventArgs e)
        {
            if (logFilesWindow == null)
            {
                LogFilesViewModel logFilesViewModel = new LogFilesViewModel(spiritDeviceSourceList);
                logFilesViewModel.Close += LogFilesViewModelClose;

                logFilesWindow = new LogFilesWindow { DataContext = logFilesViewModel };
                ElementHost.EnableModelessKeyboardInterop(logFilesWindow);
                logFilesWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                logFilesWindow.ShowDialog();

                logFilesWindow = null;
            }
            else
            {
                logFilesWindow.RequestBringToFront();
            }
        }

        private static void LogFilesViewModelClose()
        {
            logFilesWindow.Close();
        }
        #endregion

        /// <summary>
        /// Signals the wait handle; once the waiter ends, the shutdown runs on the UI thread.
        /// </summary>
        private static void Close_Click(object sender, EventArgs e)
        {
            // Releases WaitForTerminationEvent, after which CloseActions runs on the UI thread;
            // another process can trigger the same shutdown by setting the named event.
            ewh.Set();
        }

        /// <summary>
        /// Shuts down in order: save the port names, unsubscribe the dialog handlers, remove the
        /// tray icon, stop the devices and facades, drop system events, close the instance mutex,
        /// and exit.
        /// </summary>
        private static void CloseActions()
        {
            try
            {
                // Reloads from disk, so only the port names below are written over the stored
                // configuration.
                configuration = Configuration.Load(configurationPath);

                if (ixtador61FacadeConnector != null)
                {
                    // The names read here are whatever the running connector and facade last
                    // found.
                    configuration.Ixtador61LastComPort = ixtador61FacadeConnector.LastSerialPortName;
                }

                if (tympStarFacade != null)
                {
                    configuration.TympStarLastComPort = tympStarFacade.LastSerialPortName;
                }

                configuration.Save();

                ixtador61SerialSettingsViewModel.Cancel -= OnIxtador61SerialSettingsCancel;
                ixtador61SerialSettingsViewModel.Save -= OnIxtador61SerialSettingsSave;
                // Disposing the icon removes it from the tray right away rather than leaving it
                // until the mouse passes over.
                notifyIcon.Dispose();
                // Stop needs publicInterfaceService and the sources, which are still set at this
                // point.
                Stop();
                UnRegisterFromSystemEvents();
                // Closing the single-instance mutex handle lets a new instance start.
                mutex.Close();
                mutex = null;
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
                // The error is logged together with this method's name.
                log.Error(ex, MethodBase.GetCurrentMethod()?.Name ?? string.Empty);
            }
            finally
            {
                // Runs even when shutdown failed, so the log is flushed and the message loop ends
                // in every case.
                log.Info("Ending...");
                LogManager.Flush();
                LogManager.Shutdown();
                Application.Exit();
            }
        }
        #endregion
    }
}
