/*
 * Hosts one WCF service object on named pipes. Client applications use it to register for
 * instruments, query them and receive session data from a list of SpiritDeviceSource objects
 * passed in at construction. Device events (connection changes, new sessions, transfer errors and
 * requests for a registered-client count) come in through handlers attached in Startup and
 * OnDeviceConnectionChanged. They reach registered clients through short-lived callback channels
 * built in PostNewData, PostConnectionChanged and PostClosing. Requests for a first-generation
 * constant fall back to the matching second-generation device, whose session XML is rewritten into
 * the older layout. Each connection negotiates a per-instrument AES key over RSA, and install
 * packages loaded from disk at startup and then daily are offered to second-generation devices
 * that ask.
 */
using ValbeLia.AudiometryPrivateInterface;
using ValbeLia.AudiometryPublicInterface;
using ValbeLia.GalvoTor.Facades.Beldevia;
using ValbeLia.GalvoTor.Facades.TympStar;
using ValbeLia.PublicInterface;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using NLog;
using PackageInstall;
using EvnoVik;
using EvnoVik.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Xml;
using ValbeLia.Instruments.Common;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using CommonInterfaceDefs.SpiritII;
using Timer = System.Timers.Timer;

namespace ValbeLia.GalvoTor.PublicInterface
{
    /// <summary>
    /// InstanceContextMode.Single is required because Startup hands this very object to ServiceHost
    /// as the singleton instance. Reentrant lets an operation make outgoing calls, such as client
    /// callbacks, and accept further incoming calls while it waits, so Register or RequestData can
    /// run while a notification is in progress.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    class InstrumentInterfaceService : IInstrumentPublicInterfaceService,
        ICommunicationObject, IPrivateInterfaceService, IPublicInterfaceService, IDeviceService
    {
        /// <summary>
        /// Legacy clients are called back at this prefix followed by their client Guid; for a
        /// client registered with Guid g the address ends in Client_g. Modern clients use the
        /// InstrumentInterfaceService/Client_ prefix written inline further down.
        /// </summary>
        private const string ClientAudioStarProUrl = "net.pipe://localhost/GalvoTor/Client_";
        private const string HostAudioStarProUrl = "net.pipe://localhost/GalvoTor/Server";
        private const string PrivateServerUrl = "net.pipe://localhost/GalvoTor/PrivateServer";
        /// <summary>
        /// Created and opened in Startup; Close closes it, or aborts it when any shutdown step
        /// throws.
        /// </summary>
        private ServiceHost host;
        /// <summary>
        /// The caller's list, looked up by Instrument value in almost every operation; Find returns
        /// the first match, so two sources sharing an Instrument value hide the second one.
        /// </summary>
        private readonly List<SpiritDeviceSource> spiritDeviceSources;
        /// <summary>
        /// Created lazily by the timed Disconnect, drives OnReconnectTimer on each elapse, and is
        /// disposed by KillReconnectTimer once reconnectActions is empty.
        /// </summary>
        private Timer reconnectTimer;
        /// <summary>
        /// Keyed by instrument constant, so each instrument has at most one pending reconnect; an
        /// entry stays until that device reports itself enabled in OnDeviceConnectionChanged.
        /// </summary>
        private readonly Dictionary<int, Action> reconnectActions = new Dictionary<int, Action>();
        /// <summary>
        /// Raised from OnDeviceConnectionChanged for each non-null source, before registered
        /// clients are notified.
        /// </summary>
        public event Action<SpiritDeviceSource> DeviceConnectionChanged;
        /// <summary>
        /// Reloads the install package settings once a day; Startup sets its first due time and
        /// period.
        /// </summary>
        private System.Threading.Timer packageTimer;
        private const string AudioStarPro2DeviceName = "AudioStarPro2";
        private const string TympStarPro2DeviceName = "TympStarPro2";
        private const string Pello2DeviceName = "Pello2";
        /// <summary>
        /// Relative to Program Files (x86); each device type reads packages from its own subfolder,
        /// named by the device-name constants, as built in the three install-folder fields below.
        /// </summary>
        private const string PackageInstallDir = "ValbeLia\\IXTADOR Install Packages";
        private const string Asp2ZipfilePassword = "<ASP2_PACKAGE_PASSWORD>";
        private const string Tsp2ZipfilePassword = "<TSP2_PACKAGE_PASSWORD>";
        private readonly string asp2InstallFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            PackageInstallDir, AudioStarPro2DeviceName);

        private readonly string tsp2InstallFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            PackageInstallDir, TympStarPro2DeviceName);
        private readonly string pello2InstallFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            PackageInstallDir, Pello2DeviceName);
        /// <summary>
        /// Set only while a second-generation device of the matching type is connected and its
        /// package settings were loaded; the download handlers read these fields from thread-pool
        /// tasks.
        /// </summary>
        private IIxtadorPackageTransfer asp2PackageTransferInterface;
        private IIxtadorPackageTransfer tsp2PackageTransferInterface;
        private IIxtadorPackageTransfer pello2PackageTransferInterface;
        /// <summary>
        /// Static and shared by all devices, so it holds only the most recently connected device's
        /// secure-communication interface; any device disconnecting clears it.
        /// </summary>
        private static IIxtadorSecureCommunication _ixtadorSecureCommunication;
        /// <summary>
        /// Holds the device disconnected by HardwareDisconnectRequested until ClientConnectionClose
        /// reconnects it; because it is a single static slot, a second hardware disconnect before
        /// then replaces the first device.
        /// </summary>
        private static SpiritDeviceSource _disconnectedDevice;
        /// <summary>
        /// Ends the heartbeat watch loop; cleared when monitoring starts and set by
        /// ClientConnectionClose.
        /// </summary>
        private bool cancellationRequested;
        /// <summary>
        /// Client records with their instrument subscriptions, the Legacy flag and
        /// IsRequestingData; RegisterEx merges registrations by client Guid, and callbacks are
        /// addressed by that Guid.
        /// </summary>
        private readonly List<ClientInformation> registeredClients = new List<ClientInformation>();
        
        /// <summary>
        /// Milliseconds since the last Nak while a hardware disconnect is watched; grows by
        /// PollingInterval per poll and is changed under locker.
        /// </summary>
        private int totalMilliseconds;

        /// <summary>
        /// The watch loop gives up at 6000 ms, i.e. 30 polls of 200 ms without a Nak, while the
        /// heartbeat timer pings the client every 5 seconds within that window.
        /// </summary>
        private const int PollingInterval = 200;
        private const int HeartbeatInterval = 5;
        /// <summary>
        /// Created stopped, with infinite due time and period, and started by
        /// HardwareDisconnectRequested. It can use TimerDelegate, declared below, because static
        /// fields are initialised before any instance field initialiser runs.
        /// </summary>
        private readonly System.Threading.Timer heartbeatTimer = new System.Threading.Timer(TimerDelegate, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        /// <summary>
        /// A static callback, so HeartbeatTimerElapsed has no access to instance state and only
        /// pings the client endpoint.
        /// </summary>
        private static readonly TimerCallback TimerDelegate = HeartbeatTimerElapsed;
        /// <summary>
        /// Guards the client notification loop, client callbacks in RunAction, Unregister and the
        /// heartbeat counter; C# lock is reentrant on the same thread, so nested uses inside one
        /// call don't block.
        /// </summary>
        private readonly object locker = new object();

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        public bool UsbSelectiveSuspendState { get; set; }

        public event EventHandler Closed;
        public event EventHandler Closing;
        public event EventHandler Faulted;
        public event EventHandler Opened;
        public event EventHandler Opening;

        /// <summary>
        /// This is just for Logging dlls used.
        /// </summary>
        private static void LogAppDlls()
        {
            // Looks only in the current working directory ("."), so the listing depends on where
            // the process was started; any failure is written to the console rather than the log,
            // and startup carries on.
            try
            {
                var azureDlls = Directory.EnumerateFiles(".", "azure*.dll");
                var microsoftDlls = Directory.EnumerateFiles(".", "microsoft*.dll");
                var systemDlls = Directory.EnumerateFiles(".", "system*.dll");

                // Except removes the framework-prefixed files so only the remaining assemblies are
                // listed; it compares path strings, which match because every enumeration returns
                // the same ".\name" form.
                var allOtherDlls = Directory.EnumerateFiles(".", "*.dll")
                    .Except(azureDlls).Except(microsoftDlls).Except(systemDlls).ToList();

                Log.Info("*** App dll's ***");

                foreach (var fullPath in allOtherDlls)
                {
                    var fileInfo = FileVersionInfo.GetVersionInfo(fullPath);
                    // Substring(2) drops the ".\" prefix that EnumerateFiles puts on each path
                    // found under ".".
                    Log.Info($"\t{fullPath.Substring(2)}  {fileInfo.FileVersion}");
                }

                Log.Info("*** App dll's ***");
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Timer elapsed and on start
        /// </summary>
        /// <param name="state"></param>
        private void PackageTimerElapsed(object state)
        {
            // Only the log label depends on state; the reload is the same for both callers, and
            // both callers shown pass a non-null state.
            var method = state != null ? "CheckForInstallPackages" : "PackageTimerElapsed";

            // Runs on the thread pool so the constructor and the timer thread return at once. A
            // device that connects before a load finishes sees the older or null settings, and
            // OnDeviceConnectionChanged wires package transfer for a type only when its settings
            // are non-null at connection time.
            Task.Run(() =>
            {
                Log.Info(method + " at " + DateTime.Now.ToString(CultureInfo.InvariantCulture));

                Asp2PkgSettings = PackageInstall.DraveLor.LoadUpdateSettingsFromDirectory(asp2InstallFolder,
                    Asp2ZipfilePassword);

                if (Asp2PkgSettings != null)
                {
                    DebugLogInstallSettings(AudioStarPro2DeviceName, Asp2PkgSettings);
                }

                Tsp2PkgSettings = PackageInstall.DraveLor.LoadUpdateSettingsFromDirectory(
                    tsp2InstallFolder,
                    Tsp2ZipfilePassword);

                if (Tsp2PkgSettings != null)
                {
                    DebugLogInstallSettings(TympStarPro2DeviceName, Tsp2PkgSettings);
                }

                Pello2PkgSettings = PackageInstall.DraveLor.LoadUpdateSettingsFromDirectory(pello2InstallFolder, Asp2ZipfilePassword);

                if (Pello2PkgSettings != null)
                {
                    DebugLogInstallSettings(Pello2DeviceName, Pello2PkgSettings);
                }

                Log.Info(method + " Task Exit");
            });
        }

        /// <summary>
        /// Just log the IXTADOR Package information
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        internal static void DebugLogInstallSettings(string device, IxtadorUpdateSettings settings)
        {
            // Expects settings and its IxtadorUpdates to be non-null; PackageTimerElapsed calls it
            // only after a null check on the settings.
            Log.Info("---------");

            Log.Info($"The number of Install Packages found for {device} is {settings.IxtadorUpdates.Count}");
            Log.Info("The Computer Name  is " + settings.ComputerName);

            foreach (var item in settings.IxtadorUpdates)
            {
                Log.Info("\tThe ID is " + item.Id);
                Log.Info($"\tThe Timestamp is {item.TimeStamp}");
                Log.Info("\tThe Filename is " + item.FileName);
                Log.Info("---------");
            }
        }

        /// <summary>
        /// Runs one reload immediately; passing a non-null state makes the log label read
        /// "CheckForInstallPackages".
        /// </summary>
        private void CheckForInstallPackages()
        {
            PackageTimerElapsed(nameof(CheckForInstallPackages));
        }

        /// <summary>
        /// Null until the first reload finishes and whenever no settings are found; read when a
        /// device connects and by the package request handlers.
        /// </summary>
        private IxtadorUpdateSettings Asp2PkgSettings { get; set; }
        private IxtadorUpdateSettings Tsp2PkgSettings { get; set; }
        private IxtadorUpdateSettings Pello2PkgSettings { get; set; }

        /// <summary>
        /// Set from outside; OnDeviceWantRegisteredClients counts either facade as one extra
        /// registered client.
        /// </summary>
        public Ixtador61Facade Ixtador61Facade { get; set; }
        public TympStarFacade TympStarFacade { get; set; }

        /// <summary>
        /// Keeps a reference to the caller's list, so sources added later are found by lookups but
        /// get none of the event handlers, which Startup attaches once to the entries present now.
        /// </summary>
        public InstrumentInterfaceService(List<SpiritDeviceSource> spiritDeviceSources)
        {
            this.spiritDeviceSources = spiritDeviceSources;
            Startup(spiritDeviceSources);
        }

        /// <summary>
        /// Order: log assemblies, start the package reload, arm the daily timer, attach device
        /// handlers, then open the host last so no client call can arrive before the handlers and
        /// timers are in place.
        /// </summary>
        private void Startup(List<SpiritDeviceSource> devices)
        {
            LogAppDlls();

            CheckForInstallPackages();

            // Due time is what remains until 23:59:59 today, so the scheduled reload runs just
            // before midnight and then every 24 hours; for example a start at 18:30:00 gives a
            // first wait of 5:29:59.
            var timeSpan = DateTime.Today.AddDays(1).AddSeconds(-1) - DateTime.Now;
            var callback = new TimerCallback(PackageTimerElapsed);

            packageTimer = new System.Threading.Timer(callback, "Startup", timeSpan, TimeSpan.FromDays(1));

            // Only these three events are attached here; PropertyChanged and DeviceTransferError
            // are attached and removed in OnDeviceConnectionChanged, so they follow each device's
            // connected state.
            foreach (var source in devices)
            {
                source.DeviceConnectionChanged += OnDeviceConnectionChanged;
                source.WantRegisteredClients += OnDeviceWantRegisteredClients;
                source.CloudPrintAction += OnCloudPrint;
            }

            host = new ServiceHost(this);
            // Reads the binding configuration named "BindingSettings" from the application
            // configuration file and uses it for all four endpoints.
            var binding = new NetNamedPipeBinding("BindingSettings");

            // One service object answers on four pipe addresses, one per contract, so legacy,
            // public, private and device-service clients each reach it through their own
            // interface.
            host.AddServiceEndpoint(typeof(IPublicInterfaceService), binding, HostAudioStarProUrl);
            host.AddServiceEndpoint(typeof(IInstrumentPublicInterfaceService), binding, "net.pipe://localhost/InstrumentInterfaceService/Server");
            host.AddServiceEndpoint(typeof(IPrivateInterfaceService), binding, PrivateServerUrl);
            host.AddServiceEndpoint(typeof(IDeviceService), binding, "net.pipe://localhost/GalvoTor/DeviceService");
            
            host.Open();
        }

        /// <summary>
        /// Pushes a session to clients when a device's MostRecentSession changes; other property
        /// changes are ignored. Pending requests win: each client with IsRequestingData set
        /// receives the data whatever it subscribes to, and its flag is cleared. Only when none is
        /// pending is the session broadcast to subscribers of the device's family.
        /// </summary>
        private void OnDeviceSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var device = sender as SpiritDeviceSource;
            if (device == null)
            {
                return;
            }

            if (e.PropertyName != DeviceSource.MostRecentSessionPropertyName)
            {
                return;
            }

            var result = registeredClients.FindAll(x => x.IsRequestingData);
            if (result.Any())
            {
                foreach (var client in result)
                {
                    PostNewData(client, device);
                    client.IsRequestingData = false;
                }
            }
            else
            {
                // Families are matched loosely: any of the four AudioStar Pro constants, fixed or
                // mobile, first or second generation, reaches a client subscribed to any of the
                // four; e.g. a MobileAudioStarPro_2 session also goes to a client subscribed only
                // to AudioStarPro. The two TympStar Pro constants work the same way.
                if (device.DeviceInformation.Instrument == (int)LanmeDex.AudioStarPro || device.DeviceInformation.Instrument == (int)LanmeDex.AudioStarPro_2 || device.DeviceInformation.Instrument == (int)LanmeDex.MobileAudioStarPro || device.DeviceInformation.Instrument == (int)LanmeDex.MobileAudioStarPro_2)
                {
                    registeredClients.Where(w => w.InstrumentSubscriptions.Contains((int)LanmeDex.AudioStarPro) ||
                        w.InstrumentSubscriptions.Contains((int)LanmeDex.AudioStarPro_2) || w.InstrumentSubscriptions.Contains((int)LanmeDex.MobileAudioStarPro) || w.InstrumentSubscriptions.Contains((int)LanmeDex.MobileAudioStarPro_2)).ForEach(f => PostNewData(f, device));
                }
                else if (device.DeviceInformation.Instrument == (int)LanmeDex.TympStarPro || device.DeviceInformation.Instrument == (int)LanmeDex.TympStarPro_2)
                {
                    registeredClients.Where(w => w.InstrumentSubscriptions.Contains((int)LanmeDex.TympStarPro) ||
                        w.InstrumentSubscriptions.Contains((int)LanmeDex.TympStarPro_2))
                        .ForEach(f => PostNewData(f, device));
                }
            }
        }
        #region INTERFACE METHODS

        #region IInstrumentPublicInterfaceService
        #region Client callback methods
        /// <summary>
        /// Legacy registration always subscribes to AudioStarPro and marks the client Legacy, so
        /// its callbacks use the older IPublicInterfaceCallbacks address. Contains relies on
        /// ClientInformation's equality, so that type decides whether a repeated call is ignored.
        /// </summary>
        public void Register(Guid clientId)
        {
            var consumer = new ClientInformation(clientId, (int)LanmeDex.AudioStarPro)
            {
                Legacy = true,
            };

            if (registeredClients.Contains(consumer))
            {
                return;
            }

            registeredClients.Add(consumer);
        }

        public void RequestData(Guid clientId)
        {
            RequestData(clientId, LanmeDex.AudioStarPro);
        }
        #endregion

        #region Interface callback methods

        /// <summary>
        /// The parameterless legacy members forward to their instrument overloads with
        /// AudioStarPro, which reach an AudioStarPro_2 device through the fallback lookup when no
        /// enabled AudioStarPro source exists.
        /// </summary>
        public void ClearSession()
        {
            ClearSession(LanmeDex.AudioStarPro);
        }

        public Version GetDeviceVersion()
        {
            return GetinstrumentVersion(LanmeDex.AudioStarPro);
        }

        public string GetSerialNumber()
        {
            return GetSerialNumber(LanmeDex.AudioStarPro);
        }

        public string GetInstrumentType()
        {
            return "IXTADOR AudioStar Pro";
        }

        public string GetData()
        {
            return GetData(LanmeDex.AudioStarPro);
        }

        public bool IsConnected()
        {
            return IsConnected(LanmeDex.AudioStarPro);
        }

        /// <summary>
        /// Answers a device's question of how many clients want its data; the count is returned
        /// through args, the only output of this handler.
        /// </summary>
        private void OnDeviceWantRegisteredClients(RegisteredClientsEventArg args)
        {
            var registeredClientsForDevice = registeredClients.Where(w => w.InstrumentSubscriptions.Contains(args.SpiritDeviceSource.Instrument)).ToList();

            // In case a registered client sent a request before the device sent a response. We don't want to ignore this
            if (!registeredClientsForDevice.Any())
            {
                // Clients of the first-generation constants count for a second-generation device
                // only when nobody subscribed to its own constant; e.g. one client on TympStarPro
                // and none on TympStarPro_2 gives 1. The fallback list is not split by family, so
                // an AudioStarPro client also counts for a TympStarPro_2 device.
                if (args.SpiritDeviceSource.Instrument == (int)LanmeDex.AudioStarPro_2 ||
                    args.SpiritDeviceSource.Instrument == (int)LanmeDex.MobileAudioStarPro_2 || args.SpiritDeviceSource.Instrument == (int)LanmeDex.TympStarPro_2)
                {
                    registeredClientsForDevice = registeredClients.Where(w => w.InstrumentSubscriptions.Exists(e =>
                            e == (int)LanmeDex.AudioStarPro || e == (int)LanmeDex.MobileAudioStarPro || e == (int)LanmeDex.TympStarPro)).ToList();
                }
            }

            args.Count = registeredClientsForDevice.Count;
            // && binds tighter than ||. The extra count is added when Ixtador61Facade is set, or when
            // TympStarFacade exists with its port open.
            if (Ixtador61Facade != null || TympStarFacade != null && TympStarFacade.IsPortOpen)
            {
                args.Count += 1;
            }
        }
        #endregion

        private async void OnCloudPrint(List<string> filePaths)
        {
            await Task.Run(() =>
                {
                    Log.Info("Cloud print task started.");

                    if (filePaths.Count == 0)
                    {
                        return;
                    }
                }
            );
        }

        /// <summary>
        /// Returns true whenever the call gets through, so clients can use it as a reachability
        /// check.
        /// </summary>
        public bool ServerReady()
        {
            return true;
        }

        #endregion IInstrumentPublicInterfaceService

        #region IPublicInterfaceService
        #region Client callback methods
        /// <summary>
        /// Enum overloads convert to the integer constant and forward to the Ex variants, which
        /// hold the logic; the later enum/Ex pairs follow the same pattern.
        /// </summary>
        public int Register(Guid clientId, LanmeDex instrument)
        {
            return RegisterEx(clientId, IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Merges by client Guid: an existing client gains the instrument through AddInstrument,
        /// otherwise a new non-legacy entry is added. The return value is 0 on both paths.
        /// </summary>
        public int RegisterEx(Guid clientId, int instrument)
        {
            var clientFound = registeredClients.Find(x => x.ClientData.ClientId == clientId);

            Log.Info($@"Client Register:  {clientId}, {IxtadorInstrumentConstants.ToInstrumentString(instrument)}");

            if (clientFound != null)
            {
                clientFound.AddInstrument(instrument);
                return 0;
            }

            registeredClients.Add(new ClientInformation(clientId, instrument));
            return 0;
        }

        public void UnregisterInstrument(Guid clientId, LanmeDex instrument)
        {
            UnregisterInstrumentEx(clientId, IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// FindAll returns a copy, so removing from registeredClients inside the loop is allowed. A
        /// client left with no subscriptions is dropped entirely, and a client not subscribed to
        /// the instrument is left unchanged.
        /// </summary>
        public void UnregisterInstrumentEx(Guid clientId, int instrument)
        {
            var result = registeredClients.FindAll(x => x.ClientData.ClientId == clientId);

            foreach (var client in result)
            {
                if (!client.InstrumentSubscriptions.Contains(instrument))
                {
                    continue;
                }

                client.InstrumentSubscriptions.Remove(instrument);

                if (!client.InstrumentSubscriptions.Any())
                {
                    registeredClients.Remove(client);
                }

                Log.Info($@"Client Unregister:  {clientId}, {instrument}");
            }
        }

        /// <summary>
        /// Removes every entry with this Guid, legacy or not, under locker so it cannot interleave
        /// with the notification loop in OnDeviceConnectionChanged on another thread.
        /// </summary>
        public void Unregister(Guid clientId)
        {
            lock (locker)
            {
                var clients = registeredClients.FindAll(x => x.ClientData.ClientId == clientId);

                foreach (var client in clients)
                {
                    Log.Info($@"Client UnRegister:  {clientId}. Removing from registered clients");

                    registeredClients.Remove(client);
                }
            }
        }

        public int RequestData(Guid clientId, LanmeDex instrument)
        {
            return RequestDataEx(clientId, IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Returns 0 when nothing is requested, otherwise whatever PcRequestTransfer returns. The
        /// data does not come back here: it arrives later through OnDeviceSourcePropertyChanged or
        /// OnDeviceTransferError, which deliver to every client whose IsRequestingData flag this
        /// method sets.
        /// </summary>
        public int RequestDataEx(Guid clientId, int instrument)
        {
            var ret = 0;
            var spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
            // A first-generation constant falls back to its second-generation counterpart when the
            // exact device is missing or disabled; e.g. AudioStarPro with no enabled AudioStarPro
            // source uses an AudioStarPro_2 source if one exists. The Ex methods below repeat this
            // lookup.
            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                if (instrument.Equals((int)LanmeDex.AudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.AudioStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.TympStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.TympStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.MobileAudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.MobileAudioStarPro_2);
                }
            }

            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                Log.Warn("Request Data; No Device Connected");
                return ret;
            }

            var client = registeredClients.Find(x => x.ClientData.ClientId == clientId);

            // The client must have registered first; an unknown Guid is logged and gets 0.
            if (client == null)
            {
                Log.Warn("Request Data; Client not found");
                return ret;
            }

            client.IsRequestingData = true;

            // First-generation fixed and mobile AudioStar Pro sources only refresh their stored
            // session; every other source, including an AudioStarPro_2 reached through the
            // fallback, is asked to transfer.
            if (spiritDeviceSource.Instrument == (int)LanmeDex.AudioStarPro ||
                spiritDeviceSource.Instrument == (int)LanmeDex.MobileAudioStarPro)
            {
                spiritDeviceSource.RefreshMostRecentSession();
            }
            else
            {
                ret = spiritDeviceSource.PcRequestTransfer();
            }

            return ret;
        }
        #endregion
        #region Interface callback methods

        public int ClearSession(LanmeDex instrument)
        {
            return ClearSessionEx(IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Returns 1 when no enabled device remains after the fallback, 0 after asking the device
        /// to clear; GetDataEx also uses it to clear a second-generation audiometer after a
        /// successful read.
        /// </summary>
        public int ClearSessionEx(int instrument)
        {
            var spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                if (instrument.Equals((int)LanmeDex.AudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.AudioStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.TympStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.TympStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.MobileAudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.MobileAudioStarPro_2);
                }
            }

            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                Log.Warn("Clear Session; No Device Connected");
                return 1;
            }

            spiritDeviceSource.ClearSession();

            return 0;
        }

        /// <summary>
        /// Each integer constant, second-generation ones included, is mapped by
        /// ToIxtadorInstrumentEnum, which decides what enum value the older callers see.
        /// </summary>
        public List<LanmeDex> GetConnectedInstruments()
        {
            var ret = GetConnectedInstrumentsEx(0);
            var connectedInstruments = new List<LanmeDex>();

            foreach (var val in ret)
            {
                connectedInstruments.Add(IxtadorInstrumentConstants.ToIxtadorInstrumentEnum(val));
            }

            return connectedInstruments;
        }

        public List<int> GetConnectedInstrumentsEx(int unused)
        {
            var ret = new List<int>();

            // A source counts as connected only when it is enabled and its firmware version has
            // been read.
            foreach (var source in spiritDeviceSources)
            {
                if (source.DeviceInformation.FirmwareVersion != null && source.IsEnabled)
                {
                    ret.Add(source.Instrument);
                }
            }

            return ret;
        }

        public Version GetinstrumentVersion(LanmeDex instrument)
        {
            return GetinstrumentVersionEx(IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// A found but disabled device yields an empty Version (0.0), not its stored firmware
        /// version.
        /// </summary>
        public Version GetinstrumentVersionEx(int instrument)
        {
            var spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                if (instrument.Equals((int)LanmeDex.AudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.AudioStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.TympStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.TympStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.MobileAudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.MobileAudioStarPro_2);
                }
            }

            if (spiritDeviceSource == null)
            {
                Log.Warn("GetinstrumentVersion; No Device Connected");
                return new Version();
            }

            if (spiritDeviceSource.IsEnabled)
            {
                return spiritDeviceSource.FirmwareVersion;
            }

            Log.Warn("GetinstrumentVersion; Device not enabled: " + IxtadorInstrumentConstants.ToInstrumentString(instrument));
            return new Version();
        }

        public string GetSerialNumber(LanmeDex instrument)
        {
            return GetSerialNumberEx(IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Unlike GetinstrumentVersionEx, a found but disabled device still returns its
        /// SerialNumber after a warning; only a missing device gives an empty string.
        /// </summary>
        public string GetSerialNumberEx(int instrument)
        {
            var spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                if (instrument.Equals((int)LanmeDex.AudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.AudioStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.TympStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.TympStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.MobileAudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.MobileAudioStarPro_2);
                }
            }

            if (spiritDeviceSource == null)
            {
                Log.Warn("GetSerialNumber; No Device Connected");
                return string.Empty;
            }

            if (!spiritDeviceSource.IsEnabled)
            {
                Log.Warn("GetSerialNumber; Device not enabled: " + IxtadorInstrumentConstants.ToInstrumentString(instrument));
            }

            return spiritDeviceSource.SerialNumber;
        }

        public string GetData(LanmeDex instrument)
        {
            return GetDataEx(IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Only the three legacy-to-second-generation pairs read through PcRequestTransfer2 and
        /// SessionXml and are then rewritten for the older format; every other case, including a
        /// direct request for a second-generation constant, returns GetCurrentXmlSession as is.
        /// </summary>
        public string GetDataEx(int instrument)
        {
            var spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                if (instrument.Equals((int)LanmeDex.AudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.AudioStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.TympStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.TympStarPro_2);
                }
                else if (instrument.Equals((int)LanmeDex.MobileAudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.MobileAudioStarPro_2);
                }
            }

            if (spiritDeviceSource == null)
            {
                Log.Warn("GetData; No Device Connected");
                return string.Empty;
            }

            string val;
            
            if (spiritDeviceSource.Instrument == (int)LanmeDex.AudioStarPro_2 && instrument == (int)LanmeDex.AudioStarPro)
            {
                // A PcRequestTransfer2 result of 0 counts as success, any other code leaves val
                // empty. A non-empty session is cleared on the device right after the read, so a
                // repeated GetData finds no new session until the next test.
                val = spiritDeviceSource.PcRequestTransfer2() != 0 ? string.Empty : spiritDeviceSource.SessionXml;

                if (!string.IsNullOrEmpty(val))
                {
                    ClearSessionEx(spiritDeviceSource.Instrument);
                }
            }
            else if (spiritDeviceSource.Instrument == (int)LanmeDex.MobileAudioStarPro_2 && instrument == (int)LanmeDex.MobileAudioStarPro)
            {
                val = spiritDeviceSource.PcRequestTransfer2() != 0 ? string.Empty : spiritDeviceSource.SessionXml;

                if (!string.IsNullOrEmpty(val))
                {
                    ClearSessionEx(spiritDeviceSource.Instrument);
                }
            }
            else if (spiritDeviceSource.Instrument == (int)LanmeDex.TympStarPro_2 && instrument == (int)LanmeDex.TympStarPro)
            {
                // TympStar Pro 2 sessions are read but not cleared on the device.
                val = spiritDeviceSource.PcRequestTransfer2() != 0 ? string.Empty : spiritDeviceSource.SessionXml;
            }
            else
            {
                val = spiritDeviceSource.GetCurrentXmlSession();
            }

            // Rewrites the session into the older layout through Spirit_I_DataWriter, keeping the
            // created date read from the XML; the output is indented with four spaces and has no
            // XML declaration.
            if (spiritDeviceSource.Instrument == (int)LanmeDex.AudioStarPro_2 && instrument == (int)LanmeDex.AudioStarPro ||
                spiritDeviceSource.Instrument == (int)LanmeDex.MobileAudioStarPro_2 && instrument == (int)LanmeDex.MobileAudioStarPro)
            {
                if (string.IsNullOrEmpty(val))
                {
                    Log.Error("GetDataEx() xml from current session is invalid. ");
                    return string.Empty;
                }

                var createdDate = val.GetSessionCreatedDateFromXmlString();
                var spirit1Session = new Spirit_I_DataWriter(
                    Client.Deserialize(val), createdDate);

                var sb = new StringBuilder();
                var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, IndentChars = "    " };
                spirit1Session.XmlDoc.Save(XmlWriter.Create(sb, settings));
                val = sb.ToString();
            }
            else if (
                spiritDeviceSource.Instrument == (int)LanmeDex.TympStarPro_2 &&
                instrument == (int)LanmeDex.TympStarPro)
            {
                // The TympStar Pro 2 session is edited in place instead of going through
                // Spirit_I_DataWriter; node paths are resolved through XmlHelper relative to the
                // document's root element.
                var xmlDocument = XmlHelper.CreateDocument("Session");
                xmlDocument.LoadXml(val);
                var xmlElement = xmlDocument.DocumentElement;

                // An empty date of birth is not allowed for Spirit I
                var dob = XmlHelper.SelectSingleNode(xmlElement, "DateOfBirth");

                if (dob.InnerText.Trim().Equals(string.Empty))
                {
                    dob.InnerText = "0001-01-01";
                }

                // Spirit 1 sw cannot handle WbDataSet 
                var node = XmlHelper.SelectSingleNode(xmlElement, "Session/TestDataSet/WbTympDataSet");

                if (node != null)
                {
                    node.ParentNode?.RemoveChild(node);
                }

                val = xmlElement.OuterXml;
            }

            // The enabled state is checked only here, so for a found but disabled source the
            // transfer, clearing and conversion above have already run when the empty string is
            // returned.
            if (spiritDeviceSource.IsEnabled)
            {
                return val;
            }

            Log.Warn($@"GetData; Device not enabled: {instrument}");

            return string.Empty;
        }

        #endregion

        #region Device Management Functions

        /// <summary>
        /// timeout is in seconds; the timed Disconnect turns it into the reconnect interval.
        /// </summary>
        public void DisconnectInstrument(int timeout)
        {
            DisconnectDevice(timeout, LanmeDex.AudioStarPro);
        }

        public void ConnectInstrument()
        {
            ConnectDevice(LanmeDex.AudioStarPro);
        }

        public void DisconnectDevice(int timeout, LanmeDex instrument)
        {
            DisconnectDeviceEx(timeout, IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Does the work on a new named thread and returns at once, so callers get no result; the
        /// catch covers only creating and starting the thread.
        /// </summary>
        public void DisconnectDeviceEx(int timeout, int instrument)
        {
            try
            {
                Log.Info("Disconnect Instrument");
                new Thread(() => Disconnect(timeout, instrument)) { Name = "Disconnect Instrument" }.Start();
            }
            catch (Exception ex)
            {
                Log.Error(ex, MethodBase.GetCurrentMethod()?.Name ?? "");
            }
            finally
            {
                LogManager.Flush();
            }
        }

        public void ConnectDevice(LanmeDex instrument)
        {
            ConnectDeviceEx(IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Also serves as the reconnect action queued by the timed Disconnect, so each retry starts
        /// a fresh thread.
        /// </summary>
        public void ConnectDeviceEx(int instrument)
        {
            new Thread(() => Connect(instrument)) { Name = "Connect Instrument" }.Start();
        }

        public bool IsConnected(LanmeDex instrument)
        {
            return IsConnectedEx(IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument));
        }

        /// <summary>
        /// Reports the fallback device's IsEnabled for first-generation constants; a missing device
        /// gives false with a warning.
        /// </summary>
        public bool IsConnectedEx(int instrument)
        {
            var spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
            if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
            {
                if (instrument.Equals((int)LanmeDex.AudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.AudioStarPro_2);
                }

                if (instrument.Equals((int)LanmeDex.TympStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.TympStarPro_2);
                }

                if (instrument.Equals((int)LanmeDex.MobileAudioStarPro))
                {
                    spiritDeviceSource = spiritDeviceSources.Find(x => x.Instrument == (int)LanmeDex.MobileAudioStarPro_2);
                }
            }

            if (spiritDeviceSource != null)
            {
                return spiritDeviceSource.IsEnabled;
            }

            Log.Warn("IsConnected; No Device Connected");
            return false;
        }

        /// <summary>
        /// System.Timers.Timer repeats by default, so this runs on each interval: it takes the
        /// first pending reconnect, puts it back into the dictionary and invokes it, and the entry
        /// stays until the device reports enabled. Dictionary enumeration order is unspecified, so
        /// which instrument is retried when several are pending is not fixed here.
        /// </summary>
        private void OnReconnectTimer(object sender, ElapsedEventArgs e)
        {
            if (!reconnectActions.Any())
            {
                return;
            }

            var data = reconnectActions.First();

            reconnectActions.Remove(data.Key);
            reconnectActions.Add(data.Key, data.Value);

            data.Value();
        }

        /// <summary>
        /// An unknown instrument is ignored.
        /// </summary>
        private void Connect(int instrument)
        {
            var deviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
            deviceSource?.Connect();
        }

        /// <summary>
        /// Queues a reconnect before disconnecting, then starts or restarts the shared timer at
        /// timeout seconds; e.g. timeout 10 gives a 10000 ms interval. The timer is shared, so the
        /// latest call's timeout applies to every pending reconnect. In Faberman mode it returns
        /// after queuing, without disconnecting or starting the timer.
        /// </summary>
        private void Disconnect(int timeout, int instrument)
        {
            try
            {
                if (!reconnectActions.ContainsKey(instrument))
                {
                    reconnectActions.Add(instrument, () => ConnectDeviceEx(instrument));
                }

                var deviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);
                if (deviceSource.Device != null)
                {
                    var pcControlMode = deviceSource.Device.GetInterface<IPcControlMode>();

                    // If this is faberman mode, it means the client application has ended
                    // So just ignore the disconnect since the device connector is now watching for device connect.
                    if (pcControlMode.PcControlMode == PcControlMode.Faberman)
                    {
                        return;
                    }
                }

                deviceSource.Disconnect();

                if (reconnectTimer == null)
                {
                    reconnectTimer = new Timer();
                    reconnectTimer.Elapsed += OnReconnectTimer;
                    reconnectTimer.Interval = timeout * 1000;
                    reconnectTimer.Start();
                }
                else
                {
                    reconnectTimer.Stop();
                    reconnectTimer.Interval = timeout * 1000;
                    reconnectTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, MethodBase.GetCurrentMethod()?.Name ?? "");
            }
            finally
            {
                LogManager.Flush();
            }
        }

        /// <summary>
        /// Stops an enabled source without queuing a reconnect; used by DisconnectSpiritDevices and
        /// does nothing for a disabled source.
        /// </summary>
        private void Disconnect(int instrument)
        {
            var deviceSource = spiritDeviceSources.Find(x => x.Instrument == instrument);

            if (!deviceSource.IsEnabled)
            {
                return;
            }

            try
            {
                deviceSource.Stop();
            }
            catch (Exception ex)
            {
                Log.Error(ex, MethodBase.GetCurrentMethod()?.Name ?? "");
            }
            finally
            {
                LogManager.Flush();
            }
        }

        /// <summary>
        /// Starts one thread-pool connect per entry and returns without waiting; each entry is
        /// matched by Instrument in spiritDeviceSources, not used directly.
        /// </summary>
        public void ConnectSpiritDevices(List<SpiritDeviceSource> spiritDeviceSourceList)
        {
            if (spiritDeviceSourceList == null)
            {
                return;
            }

            foreach (var spiritDeviceSource in spiritDeviceSourceList)
            {
                Task.Run(() => Connect(spiritDeviceSource.Instrument));
            }
        }

        /// <summary>
        /// Waits at most 5 seconds for all stops together; tasks still running after that keep
        /// going in the background while this method returns.
        /// </summary>
        public void DisconnectSpiritDevices(List<SpiritDeviceSource> spiritDeviceSourceList)
        {
            try
            {
                if (spiritDeviceSourceList == null)
                {
                    return;
                }

                var tasks = spiritDeviceSourceList.Select(spiritDeviceSource =>
                    Task.Run(() => Disconnect(spiritDeviceSource.Instrument))).ToArray();

                Task.WaitAll(tasks, TimeSpan.FromSeconds(5));
            }
            catch (Exception ex)
            {
                Log.Error(ex, MethodBase.GetCurrentMethod()?.Name ?? "");
            }
            finally
            {
                LogManager.Flush();
            }
        }

        #endregion
        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Tears the timer down only when no reconnect is pending, so one device coming back does
        /// not cancel retries for another.
        /// </summary>
        private void KillReconnectTimer()
        {
            if (reconnectActions.Any())
            {
                return;
            }

            if (reconnectTimer == null)
            {
                return;
            }

            reconnectTimer.Stop();
            reconnectTimer.Elapsed -= OnReconnectTimer;
            reconnectTimer.Dispose();
            reconnectTimer = null;
        }
        #region From TympStarPro

        /// <summary>
        /// Called to indicate that the device was disconnected because the user pressed a button
        /// on the device panel, or the device powered off
        /// request originates from client application
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public bool HardwareDisconnectRequested(int deviceId)
        {
            // Returns false for an unknown or already disabled device. Otherwise it disconnects,
            // notifies clients at once and starts watching the client's heartbeat in the
            // background before returning true.
            var deviceSource = spiritDeviceSources.Find(x => x.Instrument == deviceId);
            if (deviceSource == null || !deviceSource.IsEnabled)
            {
                return false;
            }

            deviceSource.Disconnect();
            OnDeviceConnectionChanged(deviceSource);
            _disconnectedDevice = deviceSource;

            // Start heartbeat timer
            try
            {
                cancellationRequested = false;
                // Heartbeat pings start at once and repeat every HeartbeatInterval seconds while
                // totalMilliseconds grows by 200 per poll. If Nak never resets it, the loop ends
                // after 30 polls (about 6 s plus scheduling delay) and ClientConnectionClose
                // reconnects the device. If ClientConnectionClose already ran,
                // cancellationRequested ends the loop and nothing more happens.
                Task.Run(async () =>
                {
                    totalMilliseconds = 0;
                    heartbeatTimer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(HeartbeatInterval));

                    do
                    {
                        // The increment runs under locker so it cannot interleave with the reset
                        // in Nak.
                        await Task.Delay(PollingInterval).ContinueWith( _ => { 
                            lock (locker)
                            {
                                totalMilliseconds += PollingInterval;
                            }  
                        });
                    } while (!cancellationRequested && totalMilliseconds < 6000);

                    if (!cancellationRequested)
                    {
                        ClientConnectionClose(deviceId);
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }
            return true;
        }

        /// <summary>
        /// Timer elapsed
        /// </summary>
        /// <param name="state"></param>
        private static void HeartbeatTimerElapsed(object state)
        {
            // A fresh channel is built for each tick and closed right after Ack; a failed Ack,
            // such as no listener on the pipe, is only logged, and the watch loop's counter
            // decides what happens next.
            using (var factory = new ChannelFactory<IDeviceClient>(
                new NetNamedPipeBinding(),
                new EndpointAddress("net.pipe://localhost/GalvoTor/DeviceClient")))
            {
                IDeviceClient instrumentProxy = null;
                try
                {
                    instrumentProxy = factory.CreateChannel();
                    instrumentProxy.Ack();
                }
                catch (Exception exception)
                {
                    Log.InfoException("Caught an exception when closing.", exception);
                    LogManager.Flush();
                }
                finally
                {
                    CloseChannel((ICommunicationObject)instrumentProxy);
                }
            }
        }

        /// <summary>
        /// Called to indicate that the heartbeat response was not received
        /// within the specified interval
        /// </summary>
        /// <param name="deviceId"></param>
        public void ClientConnectionClose(int deviceId)
        {
            // Stopping the timer and setting cancellationRequested first keeps the watch loop from
            // calling this again. The stored device is then reconnected and clients are told,
            // where a null device makes OnDeviceConnectionChanged return at once. Last, the slot
            // is cleared.
            heartbeatTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            cancellationRequested = true;
            _disconnectedDevice?.Connect();
            OnDeviceConnectionChanged(_disconnectedDevice);
            _disconnectedDevice = null;
        }

        /// <summary>
        ///  Called to indicate that the service received a heartbeat signal from the device
        /// </summary>
        public void Nak()
        {
            lock (locker)
            {
                // Resetting to 0 gives the watch loop another full 6000 ms window.
                totalMilliseconds = 0;
            }
        }
        #endregion
#endregion
        #region IPrivateInterfaceService
        /// <summary>
        /// One 2048-bit key pair for the whole process: its public part goes to every device, and
        /// its private part decrypts each device's AES key and IV. It is disposed in Close, after
        /// which negotiation cannot run again in this process.
        /// </summary>
        private static readonly RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider(2048);
        /// <summary>
        /// AES settings per instrument constant, written by NegotiateEncryptionSettings and used by
        /// AesEncrypt and AesDecrypt; a later negotiation for the same instrument replaces the
        /// entry, and every access is under LockObj.
        /// </summary>
        private static readonly Dictionary<int, RijndaelManaged> DeviceAes = new Dictionary<int, RijndaelManaged>();
        /// <summary>
        /// Records which secure-communication objects already carry the state-change handler; keys
        /// are held weakly, so an entry goes away with its object.
        /// </summary>
        private static readonly ConditionalWeakTable<IIxtadorSecureCommunication, object> SecureCommSubscriptions = new ConditionalWeakTable<IIxtadorSecureCommunication, object>();
        /// <summary>
        /// UTF-8 is used for both the RSA test string and AES plaintext, so the round-trip checks
        /// pass only if the device encodes text the same way.
        /// </summary>
        private static readonly Encoding ByteConverter = Encoding.UTF8;
        private static readonly object LockObj = new object();

        #region Private Functions


        /// <summary>
        /// Raises DeviceConnectionChanged, tells every registered client, then either tears down or
        /// sets up the per-connection wiring depending on IsEnabled. Last, a device that came back
        /// drops its pending reconnect.
        /// </summary>
        private void OnDeviceConnectionChanged(SpiritDeviceSource obj)
        {
            var source = obj;

            if (source == null)
            {
                return;
            }

            DeviceConnectionChanged?.Invoke(source);

            Log.Debug($@"{source.Instrument}.  Connection Changed: {source.IsEnabled}");

            lock (locker)
            {
                // The ToList snapshot keeps the loop valid while other calls change the list; a
                // failed notification is logged and the loop moves on to the next client.
                foreach (var client in registeredClients.ToList())
                {
                    try
                    {
                        PostConnectionChanged(client, source);
                    }
                    catch (Exception)
                    {
                        Log.Debug("Error notifying client of connection change. Removing from registered clients");
                    }
                }
            }
            
            // When disconnected
            if (!source.IsEnabled)
            {
                // Detaching here and attaching in the else branch keep session and error handlers
                // live only while the device is connected. The AES delegates are cleared, but the
                // device's DeviceAes entry stays until a new negotiation replaces it or Close
                // disposes it.
                source.PropertyChanged -= OnDeviceSourcePropertyChanged;
                source.DeviceTransferError -= OnDeviceTransferError;
                source.IxtadorSecureCommunication = null;
                source.AesEncrypt = null;
                source.AesDecrypt = null;
                _ixtadorSecureCommunication = null;

                // Package-transfer handlers are unhooked only when settings for that type are
                // loaded, mirroring the connect branch, which hooks them only in that case.
                switch (source.DeviceInformation.Instrument)
                {
                    case (int)LanmeDex.AudioStarPro_2:
                        if (Asp2PkgSettings != null)
                        {
                            if (asp2PackageTransferInterface != null)
                            {
                                asp2PackageTransferInterface.DevicePackageSettingsRequest -= OnAsp2DevicePackageSettingsRequest;
                                asp2PackageTransferInterface.DevicePackageDownloadRequest -= OnAsp2DevicePackageDownloadRequest;
                            }

                            asp2PackageTransferInterface = null;
                        }
                        break;
                    case (int)LanmeDex.TympStarPro_2:
                        if (Tsp2PkgSettings != null)
                        {
                            if (tsp2PackageTransferInterface != null)
                            {
                                tsp2PackageTransferInterface.DevicePackageSettingsRequest -= OnTsp2DevicePackageSettingsRequest;
                                tsp2PackageTransferInterface.DevicePackageDownloadRequest -= OnTsp2DevicePackageDownloadRequest;
                            }

                            tsp2PackageTransferInterface = null;
                        }
                        break;
                    case (int)LanmeDex.Pello_2:
                        if (Pello2PkgSettings != null)
                        {
                            if (pello2PackageTransferInterface != null)
                            {
                                pello2PackageTransferInterface.DevicePackageSettingsRequest -= OnPello2DevicePackageSettingsRequest;
                                pello2PackageTransferInterface.DevicePackageDownloadRequest -= OnPello2DevicePackageDownloadRequest;
                            }

                            pello2PackageTransferInterface = null;
                        }
                        break;
                }
            }
            else
            {
                source.CheckDateTime();
                source.PropertyChanged += OnDeviceSourcePropertyChanged;
                source.DeviceTransferError += OnDeviceTransferError;
                // _ixtadorSecureCommunication is static and NegotiateEncryptionSettings reads it, so
                // it must be assigned before that call. The next device to connect replaces it.
                _ixtadorSecureCommunication = source.Device.GetInterface<IIxtadorSecureCommunication>();
                source.IxtadorSecureCommunication = _ixtadorSecureCommunication;

                // When the device offers no secure-communication interface, no key is negotiated
                // and the AES delegates are not set.
                if (_ixtadorSecureCommunication != null)
                {
                    Log.Debug("Calling method NegotiateEncryptionSettings");
                    NegotiateEncryptionSettings(source.Instrument);
                    source.AesDecrypt = AesDecrypt;
                    source.AesEncrypt = AesEncrypt;
                }

                // For a second-generation device with loaded settings, its package-transfer
                // interface is saved and hooked so the device can ask for the settings list and
                // for single packages.
                switch (source.DeviceInformation.Instrument)
                {
                    case (int)LanmeDex.AudioStarPro_2:
                        if (Asp2PkgSettings != null)
                        {
                            asp2PackageTransferInterface = source.Device.GetInterface<IIxtadorPackageTransfer>();

                            if (asp2PackageTransferInterface != null)
                            {
                                asp2PackageTransferInterface.DevicePackageSettingsRequest += OnAsp2DevicePackageSettingsRequest;
                                asp2PackageTransferInterface.DevicePackageDownloadRequest += OnAsp2DevicePackageDownloadRequest;
                            }
                        }
                        break;
                    case (int)LanmeDex.TympStarPro_2:
                        if (Tsp2PkgSettings != null)
                        {
                            tsp2PackageTransferInterface = source.Device.GetInterface<IIxtadorPackageTransfer>();

                            if (tsp2PackageTransferInterface != null)
                            {
                                tsp2PackageTransferInterface.DevicePackageSettingsRequest += OnTsp2DevicePackageSettingsRequest;
                                tsp2PackageTransferInterface.DevicePackageDownloadRequest += OnTsp2DevicePackageDownloadRequest;
                            }
                        }
                        break;
                    case (int)LanmeDex.Pello_2:
                        if (Pello2PkgSettings != null)
                        {
                            pello2PackageTransferInterface = source.Device.GetInterface<IIxtadorPackageTransfer>();

                            if (pello2PackageTransferInterface != null)
                            {
                                pello2PackageTransferInterface.DevicePackageSettingsRequest += OnPello2DevicePackageSettingsRequest;
                                pello2PackageTransferInterface.DevicePackageDownloadRequest += OnPello2DevicePackageDownloadRequest;
                            }
                        }
                        break;
                }
            }

            // A device that comes back while the reconnect timer runs loses its pending reconnect;
            // the timer itself stops only if that was the last one.
            if (reconnectTimer != null && reconnectTimer.Enabled && source.IsEnabled)
            {
                reconnectActions.Remove(source.Instrument);
                KillReconnectTimer();
            }
        }

        /// <summary>
        /// Runs the key exchange under LockObj. It sends the RSA public key, checks an RSA round
        /// trip, decrypts the device's AES key and IV, checks an AES round trip, then tells the
        /// device whether both checks passed. Exceptions are logged and not rethrown, so the caller
        /// continues with whatever state was reached.
        /// </summary>
        private void NegotiateEncryptionSettings(int instrument)
        {
            try
            {
                Log.Debug($"Method invoked {nameof(NegotiateEncryptionSettings)}");

                lock (LockObj)
                {
                    // Subscribe to state changes
                    var secureCommunication = _ixtadorSecureCommunication;
                    object subscribed;
                    // The handler is attached once per object; without this check every
                    // renegotiation with the same object would add another handler.
                    if (!SecureCommSubscriptions.TryGetValue(secureCommunication, out subscribed))
                    {
                        SecureCommSubscriptions.Add(secureCommunication, new object());
                        secureCommunication.SecureCommStateChange += b => { secureCommunication.IsSecureCommEnabled = b; };
                    }

                    // initialize secure communications in the device by passing in the public key
                    var rsaParams = Rsa.ExportParameters(false);
                    // Only modulus and exponent go to the device; ExportParameters(false) leaves
                    // the private key out.
                    _ixtadorSecureCommunication.InitSecureCommunications(rsaParams.Modulus, rsaParams.Exponent);

                    byte[] decrypted;
                    string testResult;
                    Log.Debug("Test the RSA encryption");

                    // test rsa encryption and decryption
                    var testValue = $"{Guid.NewGuid()} {Guid.NewGuid()} {Guid.NewGuid()}";
                    var encrypted = _ixtadorSecureCommunication.TestRsaEncryption(testValue);
                    // false selects PKCS#1 v1.5 padding rather than OAEP, so the device must
                    // encrypt with the same padding.
                    decrypted = Rsa.Decrypt(encrypted, false);
                    testResult = ByteConverter.GetString(decrypted);
                    var rsaSuccess = testValue.Equals(testResult);

                    Log.Debug($@"RSA test success is {rsaSuccess}");

                    // Decrypt the AES secret received from the device
                    var keyEncrypted = _ixtadorSecureCommunication.EncryptedMessageKey;
                    var ivEncrypted = _ixtadorSecureCommunication.EncryptedMessageIV;

                    // Key and IV arrive encrypted with the public key sent above, so these reads
                    // must follow InitSecureCommunications.
                    var key = Rsa.Decrypt(keyEncrypted, false);
                    var iv = Rsa.Decrypt(ivEncrypted, false);
                    DeviceAes[instrument] =
                        new RijndaelManaged { Key = key, IV = iv };

                    Log.Debug("Test the AES encryption");

                    // test aes encryption and decryption
                    string testAesEncryption = _ixtadorSecureCommunication.TestAesEncryption(testValue);
                    testResult = AesDecrypt(instrument, testAesEncryption).TrimEnd('\0');
                    var aesSuccess = testValue.Equals(testResult);
                    Log.Debug($@"AES test success is {aesSuccess}");

                    Log.Debug($@"Secure communications enabled id {rsaSuccess && aesSuccess}");

                    // The results are only logged and reported to the device; a failed check
                    // neither throws nor removes the AES entry just stored.
                    _ixtadorSecureCommunication.SecureCommEnabled(rsaSuccess && aesSuccess);
                }

            }
            catch(Exception exception)
            {
                Log.Error(exception, MethodBase.GetCurrentMethod()?.Name ?? "");
            }
            finally
            {
                LogManager.Flush();
            }
        }

        /// <summary>
        /// Answers with code 0 and the serialized AudioStar Pro 2 settings, or null when no
        /// settings are loaded.
        /// </summary>
        private void OnAsp2DevicePackageSettingsRequest()
        {
            Log.Debug("OnAsp2DevicePackageSettingsRequest");

            asp2PackageTransferInterface.PcPackageSettingsResponse(0, Asp2PkgSettings?.Serialize());
        }

        /// <summary>
        /// Acknowledges the request, then on a thread-pool task writes the package whose Id equals
        /// guid from the install folder to the device and reports the result through
        /// PcPackageTransferComplete. A failure during the write is only logged, so the device gets
        /// no completion call in that case.
        /// </summary>
        private void OnAsp2DevicePackageDownloadRequest(string guid, string fileName)
        {
            Log.Debug("OnAsp2DevicePackageDownloadRequest " + guid + " " + fileName);

            Task.Run(() =>
            {
                asp2PackageTransferInterface.PcPackageDownloadResponse(guid);

                if (asp2PackageTransferInterface == null)
                {
                    return;
                }

                if (!Asp2PkgSettings.IxtadorUpdates.Any())
                {
                    return;
                }

                var installPackage = Asp2PkgSettings.IxtadorUpdates.FirstOrDefault(x => x.Id == guid);

                if (asp2InstallFolder == null) return;
                try
                {
                    Log.Debug("Write install package to device");
                    var helper = new PackageTransferHelper(asp2PackageTransferInterface);
                    var result = helper.WriteInstallPackageToDevice(installPackage, asp2InstallFolder);

                    asp2PackageTransferInterface.PcPackageTransferComplete(guid, result);
                }
                catch (Exception exception)
                {
                    Log.Debug(exception, "WriteInstallPackageToDevice: Exception");
                }
            });
        }

        /// <summary>
        /// Same as the AudioStar Pro 2 settings handler, with the TympStar Pro 2 interface and
        /// settings.
        /// </summary>
        private void OnTsp2DevicePackageSettingsRequest()
        {
            Log.Debug("OnTsp2DevicePackageSettingsRequest");

            tsp2PackageTransferInterface.PcPackageSettingsResponse(0, Tsp2PkgSettings?.Serialize());
        }

        /// <summary>
        /// Same flow as the AudioStar Pro 2 download handler, using the TympStar Pro 2 interface,
        /// settings and install folder.
        /// </summary>
        private void OnTsp2DevicePackageDownloadRequest(string guid, string fileName)
        {
            Log.Debug("OnTsp2DevicePackageDownloadRequest " + guid + " " + fileName);

            Task.Run(() =>
            {
                tsp2PackageTransferInterface.PcPackageDownloadResponse(guid);

                if (tsp2PackageTransferInterface == null)
                {
                    return;
                }

                if (!Tsp2PkgSettings.IxtadorUpdates.Any())
                {
                    return;
                }

                var installPackage = Tsp2PkgSettings.IxtadorUpdates.FirstOrDefault(x => x.Id == guid);

                if (tsp2InstallFolder == null) return;
                try
                {
                    Log.Debug("Write install package to device");
                    var helper = new PackageTransferHelper(tsp2PackageTransferInterface);
                    var result = helper.WriteInstallPackageToDevice(installPackage, tsp2InstallFolder);

                    tsp2PackageTransferInterface.PcPackageTransferComplete(guid, result);
                }
                catch (Exception exception)
                {
                    Log.Debug(exception, "WriteInstallPackageToDevice: Exception");
                }
            });
        }

        /// <summary>
        /// Same as the AudioStar Pro 2 settings handler, with the Pello 2 interface and settings.
        /// </summary>
        private void OnPello2DevicePackageSettingsRequest()
        {
            Log.Debug("OnPello2DevicePackageSettingsRequest");

            pello2PackageTransferInterface.PcPackageSettingsResponse(0, Pello2PkgSettings?.Serialize());
        }

        /// <summary>
        /// Same flow as the AudioStar Pro 2 download handler, using the Pello 2 interface, settings
        /// and install folder.
        /// </summary>
        private void OnPello2DevicePackageDownloadRequest(string guid, string fileName)
        {
            Log.Debug("OnPello2DevicePackageDownloadRequest " + guid + " " + fileName);

            Task.Run(() =>
            {
                pello2PackageTransferInterface.PcPackageDownloadResponse(guid);

                if (pello2PackageTransferInterface == null)
                {
                    return;
                }

                if (!Pello2PkgSettings.IxtadorUpdates.Any())
                {
                    return;
                }

                var installPackage = Pello2PkgSettings.IxtadorUpdates.FirstOrDefault(x => x.Id == guid);

                if (pello2InstallFolder == null) return;
                try
                {
                    Log.Debug("Write install package to device");
                    var helper = new PackageTransferHelper(pello2PackageTransferInterface);
                    var result = helper.WriteInstallPackageToDevice(installPackage, pello2InstallFolder);

                    pello2PackageTransferInterface.PcPackageTransferComplete(guid, result);
                }
                catch (Exception exception)
                {
                    Log.Debug(exception, "WriteInstallPackageToDevice: Exception");
                }
            });
        }

        #endregion Private Functions


        #region IPrivateInterfaceService Members

        /// <summary>
        /// Called to close the service.
        /// </summary>
        public void Close()
        {
            try
            {
                // Stopping the package timer first keeps a reload from starting during shutdown;
                // clients are then notified before the host closes.
                packageTimer.Change(Timeout.Infinite, Timeout.Infinite);
                packageTimer.Dispose();

                foreach (var item in registeredClients.ToList())
                {
                    PostClosing(item);
                }

                host.Close();

                // Crypto objects are disposed under LockObj so no AesEncrypt or AesDecrypt call is
                // midway; they are static, so no device can negotiate again in this process.
                lock (LockObj)
                {
                    Rsa.Dispose();
                    DeviceAes.ForEach(f => f.Value.Dispose());
                    DeviceAes.Clear();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // If any step throws, the host is aborted instead of closed and the remaining
                // steps are skipped.
                host.Abort();
            }
        }
        #endregion
        #endregion

        #region private methods

        #region private encryption methods

        /// <summary>
        /// Close attempts an orderly shutdown; Abort in finally runs in every case, forcing down a
        /// channel whose Close failed and leaving an already closed one as it is.
        /// </summary>
        private static void CloseChannel(ICommunicationObject channel)
        {
            try
            {
                channel.Close();
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message);
            }
            finally
            {
                channel.Abort();
            }
        }

        /// <summary>
        /// Called to invoke AES encryption of a string.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="dataToEncrypt">The data to encrypt.</param>
        /// <returns>The AES encrypted, Base64 encoded string.</returns>
        private static string AesEncrypt(int instrument, string dataToEncrypt)
        {
            Log.Debug("AesEncrypt method entry.");

            lock (LockObj)
            {
                // Empty or null input gives null, not an encrypted empty string.
                if (string.IsNullOrEmpty(dataToEncrypt))
                {
                    return null;
                }

                var source = ByteConverter.GetBytes(dataToEncrypt);

                byte[] encrypted;

                // Throws KeyNotFoundException when no key was negotiated for the instrument.
                // Disposing the CryptoStream before ToArray flushes the final padded block;
                // reading the MemoryStream inside that using would miss it.
                using (var cryptoTransform = DeviceAes[instrument].CreateEncryptor())
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(source, 0, source.Length);
                        }

                        encrypted = memoryStream.ToArray();
                    }
                }

                return Convert.ToBase64String(encrypted);
            }
        }

        /// <summary>
        /// Called to invoke AES decyption of a Base64 encoded string.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="base64String">Base64 encoded string.</param>
        /// <returns>The AES decrypted string.</returns>
        private static string AesDecrypt(int instrument, string base64String)
        {
            Log.Debug("AesDecrypt method entry.");

            lock (LockObj)
            {
                if (string.IsNullOrEmpty(base64String))
                {
                    return null;
                }

                // Input must be valid Base64, otherwise FromBase64String throws; the caller sees
                // the exception.
                var encrypted = Convert.FromBase64String(base64String);

                byte[] plainText;

                using (var cryptoTransform = DeviceAes[instrument].CreateDecryptor())
                {
                    using (var memoryStream = new MemoryStream(encrypted))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
                        {
                            // The buffer is as long as the ciphertext, which is never shorter than
                            // the plaintext because padding only adds bytes; e.g. 32 ciphertext
                            // bytes holding a 20-byte string leave 12 zero bytes that become '\0'
                            // characters and are trimmed below.
                            plainText = new byte[encrypted.Length];
                            cryptoStream.Read(plainText, 0, plainText.Length);
                        }
                    }
                }

                return ByteConverter.GetString(plainText, 0, plainText.Length).TrimEnd('\0');
            }
        }
        #endregion

        #region private client service methods

        /// <summary>
        /// Opens the callback channel with a 5-second limit, runs the call and then closes the
        /// channel. Errors are logged and not rethrown, so one unreachable client does not stop a
        /// loop over clients. locker serialises callbacks across threads, and callers that already
        /// hold it, such as OnDeviceConnectionChanged, re-enter it freely.
        /// </summary>
        private void RunAction(ClientInformation client, Action action, ICommunicationObject serverToClientChannel)
        {
            lock (locker)
            {
                try
                {
                    if (serverToClientChannel == null)
                    {
                        return;
                    }

                    serverToClientChannel.Open(TimeSpan.FromSeconds(5));

                    action();
                }
                catch (EndpointNotFoundException endpointNotFoundException)
                {
                    Log.Warn(endpointNotFoundException.Message);
                }
                catch (CommunicationObjectFaultedException communicationObjectFaultedException)
                {
                    Log.Info(communicationObjectFaultedException, "Caught a CommunicationObjectFaultedException");
                }
                catch (Exception exception)
                {
                    Log.Info(exception, "Exception occurred in RunAction(...)");
                }
                finally
                {
                    CloseChannel(serverToClientChannel);
                }
            }
        }

        /// <summary>
        /// Handled like a new session: pending requesters get whatever MostRecentSession holds, so
        /// a failed transfer still answers them, possibly with an empty or earlier session. Without
        /// pending requests only clients subscribed to the exact instrument are told, unlike the
        /// family-wide broadcast in OnDeviceSourcePropertyChanged.
        /// </summary>
        private void OnDeviceTransferError(object sender, SpiritInstrumentErrorTypes errorType)
        {
            var spiritDeviceSource = sender as SpiritDeviceSource;

            if (spiritDeviceSource == null)
            {
                return;
            }

            var result = registeredClients.FindAll(x => x.IsRequestingData);
            if (result.Any())
            {
                foreach (var client in result)
                {
                    PostNewData(client, spiritDeviceSource);
                    client.IsRequestingData = false;
                }
            }
            else
            {
                foreach (var item in registeredClients)
                {
                    if (item.InstrumentSubscriptions.Contains(spiritDeviceSource.DeviceInformation.Instrument))
                    {
                        PostNewData(item, spiritDeviceSource);
                    }
                }
            }
        }

        /// <summary>
        /// Serialises MostRecentSession and rewrites it when a client subscribed to a
        /// first-generation constant receives data from the matching second-generation device. It
        /// then sends the result over the legacy or the modern callback contract.
        /// </summary>
        private void PostNewData(ClientInformation client, SpiritDeviceSource device)
        {
            Log.Info("Posting session data to requesting client");
            var xml = device.MostRecentSession != null ? device.MostRecentSession.ToString() : string.Empty;
            var deviceId = device.DeviceInformation.Instrument;

            if (client.InstrumentSubscriptions.Contains((int)LanmeDex.AudioStarPro) && device.Instrument == (int)LanmeDex.AudioStarPro_2 ||
                client.InstrumentSubscriptions.Contains((int)LanmeDex.MobileAudioStarPro) && device.Instrument == (int)LanmeDex.MobileAudioStarPro_2)
            {
                try
                {
                    if (!string.IsNullOrEmpty(xml))
                    {
                        // The reported id switches to the first-generation constant only for
                        // AudioStar conversions; e.g. MobileAudioStarPro_2 becomes
                        // MobileAudioStarPro, which then selects the enum-based OnNewData below. A
                        // converted TympStar Pro 2 session keeps its own id.
                        deviceId = device.Instrument == (int)LanmeDex.MobileAudioStarPro_2 ? (int)LanmeDex.MobileAudioStarPro : (int)LanmeDex.AudioStarPro;
                        var createdDate = xml.GetSessionCreatedDateFromXmlString();
                        // Gender Unspecified is renamed to Unknown before conversion; if
                        // conversion throws, the error is logged and the unconverted xml is sent
                        // instead.
                        xml = Regex.Replace(xml, "<Gender>Unspecified</Gender>", "<Gender>Unknown</Gender>");
                        var spirit1Session = new Spirit_I_DataWriter(
                            Client.Deserialize(xml), createdDate);

                        var sb = new StringBuilder();
                        var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, IndentChars = "    " };
                        spirit1Session.XmlDoc.Save(XmlWriter.Create(sb, settings));
                        xml = sb.ToString();
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "Error downcasting session data to spirit 1 format");
                }
            }

            // Downcast the session xml so it is compatible with instrument 1
            if (client.InstrumentSubscriptions.Contains((int)LanmeDex.TympStarPro) &&  device.Instrument == (int)LanmeDex.TympStarPro_2)
            {
                try
                {
                    if (!string.IsNullOrEmpty(xml))
                    {
                        xml = Regex.Replace(xml, "<Gender>Unspecified</Gender>", "<Gender>Unknown</Gender>");

                        var xmlDocument = XmlHelper.CreateDocument("RemoveWideBand");
                        xmlDocument.LoadXml(xml);
                        var xmlElement = xmlDocument.DocumentElement;
                        var dob = XmlHelper.SelectSingleNode(xmlElement, "DateOfBirth");

                        if (dob.InnerText.Trim().Equals(string.Empty))
                        {
                            dob.InnerText = "0001-01-01";
                        }

                        var nodeToRemore = XmlHelper.SelectSingleNode(xmlElement, "Session/TestDataSet/WbTympDataSet");
                        if (nodeToRemore != null)
                        {
                            XmlHelper.Remove(nodeToRemore);
                        }

                        xml = xmlDocument.DocumentElement?.OuterXml;
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "Error downcasting session data to spirit 1 format");
                }
            }

            // Legacy clients get only the XML through IPublicInterfaceCallbacks at the legacy
            // address; the id chosen above does not affect them.
            if (client.Legacy)
            {
                using (var factory2 = new ChannelFactory<IPublicInterfaceCallbacks>(
                           new NetNamedPipeBinding(),
                           new EndpointAddress(ClientAudioStarProUrl + client.ClientData.ClientId)))
                {
                    var serverToClientChannel = factory2.CreateChannel();
                    RunAction(client, () => { serverToClientChannel?.OnNewData(xml); }, (ICommunicationObject)serverToClientChannel);
                }

                return;
            }

            using (var factory2 = new ChannelFactory<IInstrumentPublicInterfaceCallbacks>(
                       new NetNamedPipeBinding(),
                       new EndpointAddress("net.pipe://localhost/InstrumentInterfaceService/Client_" + client.ClientData.ClientId)))
            {
                var serverToClientChannel = factory2.CreateChannel();
                try
                {
                    Action action;
                    // Ids below AudioStarPro_2 go through the enum-based OnNewData, all others
                    // through OnNewDataEx with the raw integer.
                    if (deviceId < (int)LanmeDex.AudioStarPro_2)
                    {
                        action = () => serverToClientChannel.OnNewData(xml, IxtadorInstrumentConstants.ToIxtadorInstrumentEnum(deviceId));
                    }
                    else
                    {
                        action = () => serverToClientChannel.OnNewDataEx(xml, deviceId);
                    }

                    RunAction(client, action, (ICommunicationObject)serverToClientChannel);
                }
                catch (Exception exception)
                {
                    Log.Error(exception.Message);
                }
                finally
                {
                    CloseChannel((ICommunicationObject)serverToClientChannel);
                }
            }
        }


        /// <summary>
        /// Chooses a connect or disconnect callback from device.IsEnabled and sends it through
        /// RunAction. Legacy clients get the older contract: a parameterless disconnect, or a
        /// connect with the serial number.
        /// </summary>
        private void PostConnectionChanged(ClientInformation client, IDeviceSource device)
        {
            Log.Info($"{MethodBase.GetCurrentMethod()?.Name}:  {client.ClientData.ClientId}, {IxtadorInstrumentConstants.ToInstrumentString(device.Instrument)}");

            string debugMessage;

            if (client.Legacy)
            {
                using (var factory2 = new ChannelFactory<IPublicInterfaceCallbacks>(
                                    new NetNamedPipeBinding(),
                                    new EndpointAddress(ClientAudioStarProUrl + client.ClientData.ClientId)))
                {
                    var serverToClientChannel = factory2.CreateChannel();

                    Action action;
                    if (device.IsEnabled)
                    {
                        debugMessage = "Connected";
                        // Legacy clients are always given the type "IXTADOR AudioStar Pro", whatever
                        // device changed.
                        action = () => serverToClientChannel.OnDeviceConnected(device.SerialNumber, "IXTADOR AudioStar Pro");
                    }
                    else
                    {
                        debugMessage = "Disconnected";
                        action = () => serverToClientChannel.OnDeviceDisconnected();
                    }

                    Log.Info($@"{MethodBase.GetCurrentMethod()?.Name}: sending client a {debugMessage} message.");

                    RunAction(client, action, (ICommunicationObject)serverToClientChannel);
                    Log.Info($@"{MethodBase.GetCurrentMethod()?.Name}: message sent.");
                    return;
                }
            }

            using (var factory2 = new ChannelFactory<IInstrumentPublicInterfaceCallbacks>(
                               new NetNamedPipeBinding(),
                               new EndpointAddress("net.pipe://localhost/InstrumentInterfaceService/Client_" + client.ClientData.ClientId)))
            {
                var serverToClientChannel = factory2.CreateChannel();

                var instrument = device.Instrument;

                // For a second-generation instrument the client does not subscribe to, the
                // constant goes through ToIxtadorInstrumentEnum and back; if the result is below
                // AudioStarPro_2, the enum callbacks are chosen. Either way the callbacks carry
                // device.Instrument, not the mapped value.
                if (instrument >= (int)LanmeDex.AudioStarPro_2 && !client.InstrumentSubscriptions.Contains(instrument))
                {
                    instrument = IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(IxtadorInstrumentConstants.ToIxtadorInstrumentEnum(instrument));
                }

                Action action;
                if (instrument < (int)LanmeDex.AudioStarPro_2)
                {
                    var ixtadorIns = IxtadorInstrumentConstants.ToIxtadorInstrumentEnum(device.Instrument);

                    if (device.IsEnabled)
                    {
                        debugMessage = "Connected";
                        action = () => serverToClientChannel.OnDeviceConnected(device.SerialNumber, ixtadorIns);
                    }
                    else
                    {
                        debugMessage = "Disconnected";
                        action = () => serverToClientChannel.OnDeviceDisconnected(ixtadorIns);
                    }
                }
                else
                {
                    if (device.IsEnabled)
                    {
                        debugMessage = "Connected";
                        action = () => serverToClientChannel.OnDeviceConnectedEx(device.SerialNumber, device.Instrument);
                    }
                    else
                    {
                        debugMessage = "Disconnected";
                        action = () => serverToClientChannel.OnDeviceDisconnectedEx(device.Instrument);
                    }
                }

                Log.Info($@"{MethodBase.GetCurrentMethod()?.Name}: sending client a {debugMessage} message.");

                RunAction(client, action, (ICommunicationObject)serverToClientChannel);
                Log.Info($@"{MethodBase.GetCurrentMethod()?.Name}: message sent.");
            }
        }

        /// <summary>
        /// Sends OnServerShuttingDown to one client at the modern callback address, whatever its
        /// Legacy flag; RunAction opens and closes the channel created here, and any failure is
        /// only logged.
        /// </summary>
        private void PostClosing(ClientInformation client)
        {
            var binding = new NetNamedPipeBinding();
            using (var factory2 = new ChannelFactory<IInstrumentPublicInterfaceCallbacks>(
                                binding, new EndpointAddress("net.pipe://localhost/InstrumentInterfaceService/Client_" + client.ClientData.ClientId))
            )
            {
                try
                {
                    var serverToClientChannel = factory2.CreateChannel();
                    RunAction(client, serverToClientChannel.OnServerShuttingDown, (ICommunicationObject)serverToClientChannel);
                }

                catch (Exception ex)
                {
                    Log.InfoException("Caught an exception when closing.", ex);
                    LogManager.Flush();
                }
            }
        }

        #endregion

        #endregion

        #region ICommunicationObject Members

        /// <summary>
        /// Every ICommunicationObject member in this region throws NotSupportedException; shutdown
        /// goes through the parameterless Close above, and hosting through the ServiceHost field.
        /// </summary>
        public void Abort()
        {
            throw new NotSupportedException();
        }

        public void Close(TimeSpan timeout)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginClose(AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public void EndClose(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        public void Open()
        {
            throw new NotSupportedException();
        }

        public void Open(TimeSpan timeout)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginOpen(AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public void EndOpen(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reading State throws as well, so any code that inspects this object as an
        /// ICommunicationObject gets an exception.
        /// </summary>
        public CommunicationState State
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
