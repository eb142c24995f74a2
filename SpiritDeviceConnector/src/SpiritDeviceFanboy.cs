/*
 * Keeps at most one connected Spirit hardware object for one USB vendor/product id pair and
 * publishes it through an observable property. The constructor creates that property and starts a
 * UsbDeviceArrivalWatcher, but it connects nothing. Start and matching USB arrivals both call
 * ConnectToDevice, while a lost connection or Stop calls DisconnectFromInstrument, and Stop also
 * shuts down the watcher. The fields currentDevice, isConnecting, isStarting and
 * usbDeviceArrivalWatcher are shared across threads and guarded by lockObject. Each method claims
 * its work under the lock, does the slow part outside it, and then stores the result and clears
 * its flag in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CommonInterfaceDefs.SpiritII;
using Ixtador.Spirit.ClinicInformation.Interface;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.Logic.Tools;
using ZALNERO.Spirit.SpiritHardware;
using JetBrains.Annotations;
using NLog;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;

public class SpiritDeviceFanboy : NotifyPropertyChanged
{
    /// <summary>
    /// Taken from a lambda so the name given to the property factory always matches
    /// CurrentDeviceHardware, which raises change notifications under that name.
    /// </summary>
    public static readonly string CurrentDevicePropertyName = GetPropertyName(x => x.CurrentDeviceHardware);
    private static readonly Type ClassType = typeof(SpiritDeviceFanboy);

    private static readonly Logger log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Used with usbPid to build the watcher's name filter; usbPid is also the value the hardware
    /// factory receives.
    /// </summary>
    private readonly int usbVid;
    private readonly int usbPid;
    private UsbDeviceArrivalWatcher usbDeviceArrivalWatcher;
    /// <summary>
    /// Guards every read and write of currentDevice, isConnecting, isStarting and
    /// usbDeviceArrivalWatcher; no device or watcher call runs while it is held.
    /// </summary>
    private readonly object lockObject;

    public bool SupportsRemoteAud
    {
        get => supportsRemoteAud;
        set => supportsRemoteAud = value;
    }

    /// <summary>
    /// Reads the published property, not currentDevice, so it changes only when ConnectToDevice or
    /// DisconnectFromInstrument assigns the property after releasing the lock.
    /// </summary>
    [NotNull]
    public IGeneralHardware CurrentDeviceHardware => currentDeviceProperty.Value;

    public int DeviceType => deviceType;

    private bool isStarting;
    private bool supportsRemoteAud;
    /// <summary>
    /// Lock-guarded record of the connected device; null means none, which is the condition
    /// ConnectToDevice needs before it proceeds.
    /// </summary>
    private IGeneralHardware currentDevice;
    private readonly Property<IGeneralHardware> currentDeviceProperty;
    /// <summary>
    /// Set while a connection attempt runs, because currentDevice stays null until the attempt
    /// finishes and could not by itself block a second attempt.
    /// </summary>
    private bool isConnecting;
    private readonly int deviceType;

    public SpiritDeviceFanboy(int usbVid, int usbPid, int deviceType)
    {
        lockObject = new object();
        this.usbVid = usbVid;
        this.usbPid = usbPid;
        this.deviceType = deviceType;
        // The factory routes value changes of the created property to OnPropertyChangedEvent.
        var propertyFactory = new PropertyFactory<SpiritDeviceFanboy>(OnPropertyChangedEvent);
        propertyFactory.CreateProperty(CurrentDevicePropertyName, out currentDeviceProperty);
        StartUsbWatcher();
    }

    private static string GetPropertyName(Expression<Func<SpiritDeviceFanboy, object>> propertyExpression)
    {
        return TypeUtil.GetPropertyName(propertyExpression);
    }

    public void Start()
    {
        ConnectToDevice();
    }

    /// <summary>
    /// isStarting claims the start under the lock; the watcher is stored only in finally, and if
    /// watcher.Start throws, the catch nulls the local so null is stored, isStarting is cleared and
    /// the exception reaches the constructor.
    /// </summary>
    private void StartUsbWatcher()
    {
        UsbDeviceArrivalWatcher watcher = null;
        lock (lockObject)
        {
            if (usbDeviceArrivalWatcher != null || isStarting)
            {
                return;
            }

            isStarting = true;
        }

        try
        {
            watcher = new UsbDeviceArrivalWatcher(usbVid, usbPid);
            try
            {
                watcher.DeviceArrivedEvent += OnUsbDeviceArrived;
                watcher.DeviceDepartedEvent += OnUsbDeviceDeparted;
                watcher.Start();
            }
            catch (Exception)
            {
                // Removes this instance's handlers from the failed watcher before rethrowing, so
                // it keeps no reference back to this object.
                var storedWatcher = watcher;
                watcher = null;
                storedWatcher.DeviceArrivedEvent -= OnUsbDeviceArrived;
                storedWatcher.DeviceDepartedEvent -= OnUsbDeviceDeparted;
                throw;
            }
        }
        finally
        {
            lock (lockObject)
            {
                usbDeviceArrivalWatcher = watcher;
                isStarting = false;
            }
        }
    }

    public void Stop()
    {
        DisconnectFromInstrument();
        StopUsbWatcher();
    }

    /// <summary>
    /// Arrives on a thread-pool thread queued by the watcher, so the wait inside ConnectToDevice
    /// does not stall the message pump; it is ignored once StopUsbWatcher has cleared the field.
    /// </summary>
    private void OnUsbDeviceArrived(Message message)
    {
        log.Debug($"{nameof(OnUsbDeviceArrived)}, message = {message}.");
        lock (lockObject)
        {
            if (usbDeviceArrivalWatcher == null)
            {
                return;
            }
        }

        ConnectToDevice();
    }

    /// <summary>
    /// Lazily yields every type from the assemblies of IInstrument and IIxtadorDataTransfer, sorted
    /// by full name, and is re-evaluated on each access; the hardware factory receives it.
    /// </summary>
    [ItemNotNull]
    private IEnumerable<Type> AdditionalTypes
    {
        get
        {
            return new[]
                {
                    typeof(IInstrument).Assembly,
                    typeof(IIxtadorDataTransfer).Assembly
                }.SelectMany(assembly => assembly.GetTypes(), (assembly, type) => new { assembly, type })
                .OrderBy(a => a.type.FullName)
                .Select(a => a.type);
        }
    }

    /// <summary>
    /// Returns at once if a device is held or an attempt is running; for example, two arrivals in
    /// quick succession make the first set isConnecting and the second return.
    /// </summary>
    public void ConnectToDevice()
    {
        IGeneralHardware newDevice;
        lock (lockObject)
        {
            if (currentDevice != null || isConnecting)
            {
                return;
            }

            isConnecting = true;
        }

        newDevice = null;
        try
        {
            // The hardware is chosen by usbPid alone; the VID only filters the watcher.
            newDevice = SpiritHardwareFactory.CreateHardware(usbPid, AdditionalTypes, null);
            try
            {
                // Delay a bit for the device to settle
                Thread.Sleep(5000);
            }
            catch (Exception exc)
            {
                log.Debug(exc);
            }

            try
            {
                // A false result or an exception leaves newDevice null and returns, but finally
                // still stores null and clears isConnecting, so a later arrival or Start can
                // retry.
                if (!newDevice.Connect(newDevice.Serial))
                {
                    newDevice = null;
                    log.Warn("Failed to create connection to Spirit Hardware.");
                    return;
                }
            }
            catch (Exception exc)
            {
                newDevice = null;
                log.Warn("Failed to create connection to Spirit Hardware, error message = " + exc.Message + ".");
                return;
            }

            // Subscribed only after a successful Connect, so only a live device can trigger
            // DisconnectFromInstrument through OnConnectionLost.
            newDevice.ConnectionLost += OnConnectionLost;
        }
        catch (Exception exc)
        {
            newDevice = null;
            log.Error("Error connecting to Spirit Hardware, error message = " + exc.Message + ".");
        }
        finally
        {
            // Field and flag are updated together under the lock; the property is assigned after
            // the lock, so change handlers never run while lockObject is held.
            lock (lockObject)
            {
                currentDevice = newDevice;
                isConnecting = false;
            }

            currentDeviceProperty.Value = newDevice;
        }
    }

    /// <summary>
    /// Takes and clears currentDevice under the lock, so when Stop and a ConnectionLost event race,
    /// only one caller disconnects and the other sees null and returns.
    /// </summary>
    public void DisconnectFromInstrument()
    {
        IGeneralHardware deviceToDisconnect = null;
        lock (lockObject)
        {
            if (currentDevice == null)
            {
                return;
            }

            deviceToDisconnect = currentDevice;
            currentDevice = null;
        }

        try
        {
            // Unsubscribing first means a ConnectionLost raised by Disconnect itself does not call
            // back into this method.
            deviceToDisconnect.ConnectionLost -= OnConnectionLost;
            deviceToDisconnect.Disconnect();
        }
        catch (Exception exp)
        {
            log.Error(exp, MethodBase.GetCurrentMethod()?.Name ?? "");
        }
        finally
        {
            // The log is flushed and the property cleared even if Disconnect threw; exceptions
            // from the property's change handlers are swallowed so this method does not throw
            // after the device is released.
            LogManager.Flush();
            try
            {
                currentDeviceProperty.Value = null;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Detaches the watcher under the lock and stops it outside; the handlers are removed even if
    /// watcher.Stop throws.
    /// </summary>
    private void StopUsbWatcher()
    {
        UsbDeviceArrivalWatcher watcher = null;
        lock (lockObject)
        {
            if (usbDeviceArrivalWatcher == null)
            {
                return;
            }

            watcher = usbDeviceArrivalWatcher;
            usbDeviceArrivalWatcher = null;
        }

        try
        {
            watcher.Stop();
        }
        finally
        {
            watcher.DeviceArrivedEvent -= OnUsbDeviceArrived;
            watcher.DeviceDepartedEvent -= OnUsbDeviceDeparted;
            AutoDispose.Cleanup();
        }
    }

    /// <summary>
    /// A departure is only logged; dropping the device relies on the hardware's ConnectionLost
    /// event.
    /// </summary>
    private static void OnUsbDeviceDeparted(Message message)
    {
        log.Debug($"{nameof(OnUsbDeviceDeparted)}, message = {message}.");
    }

    /// <summary>
    /// Raised by the connected hardware; runs the same release path as Stop.
    /// </summary>
    private void OnConnectionLost()
    {
        log.Debug("In OnConnectionLost.");
        DisconnectFromInstrument();
    }
}
