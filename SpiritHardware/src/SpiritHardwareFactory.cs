/*
 * Creates and drives a USB-attached device through a remote-control client that exposes the
 * device's object graph as interfaces. SpiritHardwareFactory maps a product ID or HardwareId to a
 * SpiritHardware instance, whose constructor derives a company value from the ID's high bits and
 * picks defaults from it. Connect opens the link, performs the remote handshake, fetches the root
 * master object and the device's IGeneralHardware, and raises ConnectionEstablished. Disconnect
 * and the connection-lost handler clear that state. connectionLock serializes Connect, Disconnect
 * and the Connected check, while GetInterface routes requests to local objects, cached instances
 * or the remote device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALNERO.Common.AutoRemoteStub;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.Calibration;
using ZALNERO.Common.GeneralHardware.DeviceSync;
using ZALNERO.Common.GeneralHardware.Impedance;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
using ZALNERO.Common.InterfaceRemoteControl;
using ZALNERO.Common.License;
using ZALNERO.Common.StandardCommunication;
using ZALNERO.Common.UsbCommunication;
using ZALNERO.Spirit.SpiritHardware.Disconnected;
using ZALNERO.Spirit.SpiritHardware.WidebandCalibration;

namespace ZALNERO.Spirit.SpiritHardware
{
    public class SpiritHardwareFactory
    {
        /// <summary>
        /// Only four HardwareId values are mapped; CreateHardware(HardwareId) throws
        /// KeyNotFoundException for any other.
        /// </summary>
        private static readonly Dictionary<HardwareId, int> pidMap = new Dictionary<HardwareId, int>
                                                                         {
                                                                             {HardwareId.AC640, 0x07},
                                                                             {HardwareId.AC741, 0x09},
                                                                             {HardwareId.AT235, 0x0C},
                                                                             {HardwareId.AT535, 0x0D},
                                                                         };

        /// <summary>
        /// Yields a fixed list of product IDs; the first four equal the pidMap values, and the rest
        /// can only be built through CreateHardware(int).
        /// </summary>
        public static IEnumerable<int> AllHardware
        {
            get
            {
                yield return 0x07;
                yield return 0x09;
                yield return 0x0C;
                yield return 0x0D;
                yield return 0x19;
                yield return 0x1A;
                yield return 0x1B;
                yield return 0x1C;
                yield return 0x100F;
                yield return 0x1013;
                yield return 0x1017;
                yield return 0x101A;
                yield return 0x4001;
                yield return 0x4002;
                yield return 0x4003;
                yield return 0x4008;
                yield return 0x4009;
            }
        }

        /// <summary>
        /// Passing a communication object replaces the USB link that would otherwise be built from
        /// pid.
        /// </summary>
        public static IGeneralHardware CreateHardware(int pid, IEnumerable<Type> additionalTypes = null, IStandardCommunication communication = null)
        {
            return new SpiritHardware(pid, additionalTypes, communication);
        }

        public static IGeneralHardware CreateHardware(HardwareId hardwareId, IEnumerable<Type> additionalTypes = null)
        {
            return new SpiritHardware(pidMap[hardwareId], additionalTypes);
        }
    }

    internal sealed class SpiritHardware : IGeneralHardware, ICommunicationControl, IPcControlMode
    {
        /// <summary>
        /// Exported types from these namespaces are handed to the remote-control client; the match
        /// is exact, so sub-namespaces must be listed separately.
        /// </summary>
        private readonly string[] namespaces =
        {
            #region Namespaces
            "ZALNERO.Common.GeneralHardware",
            "ZALNERO.Common.GeneralHardware.Audiometer",
            "ZALNERO.Common.GeneralHardware.Audiometer.Calibration",
            "ZALNERO.Common.GeneralHardware.Auxiliary",
            "ZALNERO.Common.GeneralHardware.Auxiliary.Calibration",
            "ZALNERO.Common.GeneralHardware.Calibration",
            "ZALNERO.Common.GeneralHardware.Common.Calibration",
            "ZALNERO.Common.GeneralHardware.DeviceSync",
            "ZALNERO.Common.GeneralHardware.HardwareCalibration",
            "ZALNERO.Common.GeneralHardware.Impedance",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration",
            "ZALNERO.Common.License"
            #endregion
        };

        /// <summary>
        /// Full type names that are dropped from that set even when their namespace is listed.
        /// </summary>
        private readonly string[] exclutedInterfaces =
        {
            #region Exclude Interfaces
            "ZALNERO.Common.GeneralHardware.Auxiliary.IHardwareSetup",
            "ZALNERO.Common.GeneralHardware.Auxiliary.ICodecSetup",
            "ZALNERO.Common.GeneralHardware.Auxiliary.IAudioFile",
            "ZALNERO.Common.GeneralHardware.Auxiliary.IAudioFiles",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.IWideBandCalibration",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.Complex",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.CalibrationConfig",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.CalibrationOutput",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.TubeData",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.EarTip",
            "ZALNERO.Common.GeneralHardware.Impedance.Calibration.AirVec",
            "ZALNERO.Common.GeneralHardware.Calibration.ICalibrationNode2",
            #endregion
        };

        /// <summary>
        /// Guards Connect, Disconnect and the Connected check so that a connect cannot interleave
        /// with a disconnect.
        /// </summary>
        private readonly object connectionLock = new object();
        private IStandardCommunication communication;
        private readonly RemoteControlClientSide remoteControlClient;
        /// <summary>
        /// The root remote object; null while disconnected, and fetched again during Disconnect so
        /// that control mode can be released.
        /// </summary>
        private IMasterInterface master;
        private ISupportRequest supportRequest;
        /// <summary>
        /// Non-null only between a successful Connect and either Disconnect or a connection loss;
        /// many members treat null as not connected.
        /// </summary>
        private IGeneralHardware hardware;
        private readonly Company company;
        private PcControlMode pcControlMode;
        private readonly ImageFilesTransfer imageFilesTransfer;
        /// <summary>
        /// Created only for Company.Disconnected and returned by GetInterface while no device is
        /// attached; null otherwise.
        /// </summary>
        private readonly ILicense disconnectedLicense;
        private readonly IDeviceSync disconnectedDeviceSync;
        /// <summary>
        /// Caches the instance loaded from the device's file; it is cleared on disconnect and on
        /// connection loss so that it is rebuilt next time.
        /// </summary>
        private IDeviceSync deviceSync;
        private readonly bool setClockOnConnect;
        private readonly DratelioCommunication dratelioCommunication;

        public SpiritHardware(int pid, IEnumerable<Type> additionalTypes = null, IStandardCommunication overrideCommunication = null)
        {
            ProductId = pid;
            // The company value is bits 12 to 15 of the ID: pid 0x4001 gives 0x4000, and 0x07
            // gives 0.
            company = (Company)(pid & 0xf000);
            if (company == Company.Disconnected)
            {
                imageFilesTransfer = new ImageFilesTransfer();
                disconnectedLicense = new DisconnectedLicense();
                disconnectedDeviceSync = new DisconnectedDeviceSync();
            }
            // Throws ArgumentOutOfRangeException for any company outside the three cases
            // FindDefaultPcControlMode handles, so such IDs cannot be constructed.
            pcControlMode = FindDefaultPcControlMode(company);
            setClockOnConnect = company == Company.Dratelio || company == Company.Evrovex;
            communication = overrideCommunication ?? GetUsbCommunication(pid);
            communication.SurpriseRemoved += HardwareConnectionLost;
            // Scans both assemblies' exported types and keeps those in a listed namespace that are
            // not excluded. It orders them by full name so the list does not depend on the order
            // GetExportedTypes returns.
            List<Type> types = (from assemblyType in new[] {typeof (IGeneralHardware).Assembly, typeof (ILicense).Assembly}.SelectMany(assembly => assembly.GetExportedTypes(), (assembly, type) => new {assembly, type})
                                where namespaces.Any(test => test == assemblyType.type.Namespace)
                                where (!exclutedInterfaces.Contains(assemblyType.type.FullName))
                                orderby assemblyType.type.FullName
                                select assemblyType.type).ToList();
            if (additionalTypes == null)
            {
                additionalTypes = new Type[0];
            }
            types.AddRange(additionalTypes);
            // Added explicitly because a constructed generic enumerable is not an exported type of
            // either assembly.
            types.Add(typeof(IEnumerable<ZALNERO.Common.License.Enumerators.Types>));
            remoteControlClient = new RemoteControlClientSide(communication, types);
            // Only this company gets the fallback Connect uses when the handshake fails; elsewhere
            // TryDratelioConnect returns false.
            if (company == Company.Dratelio)
            {
                dratelioCommunication = new DratelioCommunication(communication);
            }
            
            // Builds a trace logger over the link and enables it; neither the helper nor the
            // logger is kept in a field.
            var helper = new ZALNERO.Common.CommunicationTools.CommunicationHelper(0x2000, communication);
            var logger = ZALNERO.Common.StandardCommunication.Tools.LoggerManager.CreateTraceLogger("", helper);
            logger.EnableLogging = true;
        }

        public IList<long> DetectedHardware
        {
            get
            {
                return communication.FindDevices();
            }
        }

        public long Serial
        {
            // Keeps the low 26 bits of the link's serial, so 0x4000005 gives 5; Connect compares
            // requested serials against this masked value.
            get { return communication.Serial & 0x3ffffff; }
        }

        public bool Connected
        {
            get
            {
                // Checked before taking the lock, so a device whose connect never completed
                // reports false even if the raw link is open.
                if (hardware == null)
                {
                    return false;
                }
                lock (connectionLock)
                {
                    return communication.Connected;
                }
            }
        }

        public bool Connect(long serialnumber)
        {
            lock (connectionLock)
            {
                if (hardware != null)
                {
                    // Serial 0 accepts any device, so a live connection is reused; a different
                    // serial forces a disconnect first.
                    if (hardware.Connected && (serialnumber == 0 || serialnumber == Serial))
                    {
                        return true;
                    }
                    // A lock is reentrant for the thread that owns it, so Disconnect takes
                    // connectionLock again here without blocking.
                    Disconnect();
                }

                if (communication.Connect(serialnumber))
                {
                    try
                    {
                        // The remote handshake. A CommandFailedException gets one retry after the
                        // device is switched into service mode; any other exception aborts the
                        // connect.
                        remoteControlClient.Connected();
                    }
                    catch (CommandFailedException)
                    {
                        
                        if (!TryDratelioConnect())
                        {
                            return DoDisconnect();
                        }
                        remoteControlClient.Connected();
                    }
                    catch (Exception)
                    {
                        return DoDisconnect();
                    }
                    master = remoteControlClient.GetRootObject();
                    
                    // The device must accept the current control mode before interfaces are
                    // fetched; a refusal tears the connection down.
                    if (!master.SetPcControlledMode(pcControlMode))
                    {
                        return DoDisconnect();
                    }
                    supportRequest = remoteControlClient.SupportRequest;
                    hardware = master.GetInterface<IGeneralHardware>();
                    if (hardware == null)
                    {
                        return DoDisconnect();
                    }
                    
                    hardware.ConnectionLost += HardwareConnectionLost;
                    ProductName = hardware.ProductName;
                    // Runs only for the companies chosen in the constructor, and only if the
                    // device exposes IRealTimeClock; the clock receives local time.
                    if (setClockOnConnect)
                    {
                        var rtc = hardware.GetInterface<IRealTimeClock>();
                        if (rtc!=null)
                        {
                            rtc.DateTime = DateTime.Now;
                        }
                    }

                    // Raised while connectionLock is held, so handlers that call Connect or
                    // Disconnect run reentrantly on this thread.
                    ConnectionEstablished();
                    // Records whether Disconnect must stop a running measurement; only
                    // PcLevelControlled sets it.
                    inPcControlMode = pcControlMode == PcControlMode.PcLevelControlled;
                    return true;
                }
                hardware = null;
                return false;
            }
        }

        private bool inPcControlMode = false;

        public void Disconnect()
        {
            lock (connectionLock)
            {
                // A running measurement is stopped only when the connection was made in
                // PcLevelControlled mode.
                if (RunningMeasurement!=null && inPcControlMode)
                {
                    RunningMeasurement.Stop();
                }
                if (remoteControlClient.Communication.Connected)
                {
                    if (remoteControlClient !=null)
                    {
                        // After CleanUp the root object is fetched again so that control mode can
                        // be switched to Disabled before the link closes.
                        remoteControlClient.CleanUp();
                        master = remoteControlClient.GetRootObject();
                    }
                    if (master != null)
                    {
                        master.SetPcControlledMode(PcControlMode.Disabled);
                    }
                    communication.Disconnect();
                }
                
                // State is cleared even if the link was already down, so GetInterface and
                // CreateMeasurement then see a disconnected device.
                master = null;
                hardware = null;
                deviceSync = null;
                if (imageFilesTransfer!=null)
                {
                    // Dropping the handler makes GetInterface fetch a fresh IFileHandler after the
                    // next connect.
                    imageFilesTransfer.FileHandler = null;
                }
            }
            inPcControlMode = false;
        }

        public ConnectionType ConnectionType
        {
            get { return ConnectionType.Usb; }
        }

        public string ProductName { get; private set; }
        public int ProductId { get; }

        public T CreateMeasurement<T>()
        {
            if (hardware == null) return default(T);
            
            try
            {
                var measurement = hardware.CreateMeasurement<T>();
                // When the device returns no IWideBandCalibration2, a locally computed
                // implementation built over the same hardware is returned.
                if ((typeof (T) == typeof (IWideBandCalibration2)) && measurement==null)
                {
                    return (T)(object)WidebandCalibration2.Create(hardware);
                }
                var audiometer = measurement as IAudiometer;
                if (audiometer != null)
                {
                    // Force creation of virtual channels.
                    var virtualChannel1 = audiometer.VirtualChannel1.HardwareChannel1;
                    var virtualChannel2 = audiometer.VirtualChannel1.HardwareChannel2;
                    var virtualChannel3 = audiometer.VirtualChannel2.HardwareChannel1;
                    var virtualChannel4 = audiometer.VirtualChannel2.HardwareChannel2;

                    var monitor1 = audiometer.Monitor1;
                    var monitor2 = audiometer.Monitor2;
                }
                return measurement;
            }
            catch (GeneralErrorException)
            {
                // Device-side errors yield default(T), which is null for interfaces, instead of
                // propagating.
                return default(T);
            }
        }

        public IMeasurement RunningMeasurement
        {
            get
            {
                if (hardware==null)
                {
                    return null;
                }
                // Lookup failures from a vanished device or a stale remote object are treated as
                // no running measurement.
                try
                {
                    return hardware.RunningMeasurement;
                }
                catch (DeviceNotFoundException)
                {
                }
                catch (ObjectInvalidException)
                {
                }
                return null;
            }
        }

        public T GetInterface<T>()
        {
            Type type = typeof (T);
            if (type == typeof (HardwareId))
            {
                // Only these two product names map to a HardwareId; any other name falls through
                // to the checks below and finally to the device.
                switch (ProductName)
                {
                    case "AC640":
                        return (T)(object)HardwareId.AC640;
                    case "AT235":
                        return (T)(object)HardwareId.AT235;
                }
            }
            // These requests are answered locally before the hardware check, so they also work
            // while disconnected.
            if (type == typeof (IPcControlMode))
            {
                return (T)(object) this;
            }
            if (type == typeof(ISupportRequest))
            {
                // Null until the first successful Connect stores the client's support request.
                return (T)(object)supportRequest;
            }
            if (type == typeof(IImageFilesTransfer))
            {
                if (imageFilesTransfer == null)
                {
                    return default(T);
                }
                // The file handler is bound on first request and reset on disconnect, so each
                // connection gets its own.
                if (imageFilesTransfer.FileHandler == null)
                {
                    imageFilesTransfer.FileHandler = SafeGetInterface<IFileHandler>();
                }
                return (T)(object)imageFilesTransfer;
            }

            // While disconnected only the license and device-sync placeholders are available, and
            // they are null unless the company is Company.Disconnected.
            if (hardware == null)
            {
                if (type == typeof(ILicense))
                {
                    return (T)(object)disconnectedLicense;
                }
                if (type == typeof(IDeviceSync))
                {
                    return (T)(object)disconnectedDeviceSync;
                }

                return default(T);
            }
            // For Company.Disconnected the device-sync implementation is loaded from an assembly
            // file stored on the device. It is created once and cached until disconnect or
            // connection loss.
            if ((type == typeof(IDeviceSync)) && (company == Company.Disconnected))
            {
                if (deviceSync != null)
                {
                    return (T)(object) deviceSync;
                }
                var fileHandler = GetInterface<IFileHandler>();
                string location = fileHandler.GetFolderPath(DirectoryLocation.Managed); 
                var file = fileHandler.GetFile(location + "deviceSync.dll");
                // A missing or empty file yields default(T).
                if (file == null || file.Length == 0)
                {
                    return default(T);
                }
                var assembly = System.Reflection.Assembly.Load(file);
                var deviceSyncGeneral = hardware.GetInterface<IDeviceSync>();
                // The loaded type's constructor receives the file handler, plus the device's own
                // IDeviceSync when it has one.
                object[] arguments = deviceSyncGeneral == null ? new object[] { GetInterface<IFileHandler>() } : new object[] { GetInterface<IFileHandler>(), deviceSyncGeneral };

                // Assembly.CreateInstance returns null when the type name is not found; the field
                // then stays null, so the next request tries the load again.
                deviceSync = (IDeviceSync)assembly.CreateInstance("ZALNERO.Sprite.Hardware.DeviceSync.DeviceSync", false, System.Reflection.BindingFlags.CreateInstance, null, arguments, null, null);

                return (T)(object)deviceSync;
            }
            if (type == typeof(ICommunicationControl))
            {
                return (T) (object) this;
            }

            // Everything else goes to the device, with GeneralErrorException mapped to default(T).
            return SafeGetInterface<T>();
        }

        public bool GetFeatureSupported(string name)
        {
            // These three audiometer features report as supported even without a connected device.
            if ((name == "IAudiometer") || (name == "IAudiometer.Tone") || (name == "IAudiometer.Speech"))
            {
                return true;
            }
            return (hardware != null) && hardware.Connected && hardware.GetFeatureSupported(name);
        }
        #region ICommunicationCommand Members
        public IStandardCommunication Communication
        {
            get
            {
                return communication;
                
            }
            set
            {
                // Only the field is replaced and listeners are notified; the remote-control client
                // and the SurpriseRemoved subscription made in the constructor stay as they were.
                communication = value;
                CommunicationChangedDelegate(value);
            }
        }
        #endregion

        #region IPcControlMode Members
        PcControlMode IPcControlMode.PcControlMode
        {
            get { return pcControlMode; }
            set
            {
                // If the device rejects the mode it is disconnected; the rejected mode stays
                // stored and is used on the next Connect.
                if (!TrySetPcControlMode(value))
                {
                    Disconnect();
                }
            }
        }
        #endregion

        public bool TrySetPcControlMode(PcControlMode newPcControlMode)
        {
            if (pcControlMode == newPcControlMode)
            {
                return true;
            }
            // Stored before the device is asked, so a refusal leaves the new mode in place.
            pcControlMode = newPcControlMode;
            if (Connected)
            {
                if (!master.SetPcControlledMode(pcControlMode))
                {
                    return false;
                }
            }
            return true;
        }

        private static PcControlMode FindDefaultPcControlMode(Company companyId)
        {
            switch (companyId)
            {
                case Company.Evrovex:
                case Company.Dratelio:
                    return PcControlMode.PcLevelControlled;
                case Company.ValbeLia:
                    return PcControlMode.Both;
            }
            // Any company value other than those listed throws, which aborts construction.
            throw new ArgumentOutOfRangeException("companyId");
        }

        private T SafeGetInterface<T>()
        {
            try
            {
                // Tries the hardware object first and falls back to the root master object when
                // hardware returns null.
                if (hardware != null)
                {
                    var iFace = hardware.GetInterface<T>();
                    if (iFace != null)
                    {
                        return iFace;
                    }
                }
                if (master!=null)
                {
                    return master.GetInterface<T>();
                }
                return default(T);
            }
            catch (GeneralErrorException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Wired to both the link's SurpriseRemoved and the hardware's ConnectionLost. It clears
        /// device state without taking connectionLock, leaves master and the link as they are, and
        /// then notifies listeners.
        /// </summary>
        private void HardwareConnectionLost()
        {
            hardware = null;
            deviceSync = null;
            if (imageFilesTransfer != null)
            {
                imageFilesTransfer.FileHandler = null;
            }
            ConnectionLost();
        }
        private static bool TimeoutHandler(System.Threading.WaitHandle waitResponse)
        {
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var result = waitResponse.WaitOne(20000);
            stopWatch.Stop();
            // Waits up to 20 seconds, then checks once more without waiting; true means the
            // response arrived.
            return result || waitResponse.WaitOne(0);
        }
        private bool DoDisconnect()
        {
            Disconnect();
            return false;
        }

        private bool TryDratelioConnect()
        {
            // False unless this instance has a DratelioCommunication and both the service-mode
            // switch and the reconnect succeed.
            return dratelioCommunication != null && dratelioCommunication.StartCalibrationMode();
        }
        private static IStandardCommunication GetUsbCommunication(int pid)
        {
            // These transfer settings apply only when no communication object is passed to the
            // constructor.
            return new ZALNERO.Common.UsbCommunication.UsbCommunication(pid)
                       {
                           TimeoutHandler = TimeoutHandler,
                           SlowestTransferRate = 4000,
                           MinimalBulkSize = 64
                       };
        }

        /// <summary>
        /// Events start with an empty handler, so raising them needs no null check.
        /// </summary>
        public event ConnectionLostDelegate ConnectionLost = delegate { };

        public event CommunicationChangedDelegate CommunicationChangedDelegate = delegate { };

        public event ConnectionEstablishedDelegate ConnectionEstablished = delegate { };
    }
}
