/*
 * Shares the machine's serial ports, found through WMI device captions, among registered clients.
 * Each client registers a unique moniker, an offer callback and line settings, and may name a
 * reserved port. The first successful registration starts one background thread that repeatedly
 * rescans ports and waits on the registrants monitor until a waiting client can be matched with a
 * free port. It then opens ports, serving reserved clients before generic ones, and hands each
 * opened port to its callback on the thread pool. A rejected or failed offer, or Unregister,
 * closes the port and returns it to the free pool; Dispose closes every port and stops the thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;
using ValbeLia.IxtadorCore.Domain.Communication;
using NLog;

namespace ValbeLia.IxtadorCore.Util;

/// <summary>
///     http://stackoverflow.com/questions/6334316/c-sharp-code-to-automatically-start-a-serial-port-like-com7-prompt-as-som
/// </summary>
public class ComPortManager : IComPortManager, IDisposable
{
    #region Constants and Fields
    
    /// <summary>
    /// Read timeout used by AllocateSerialPort when a registration gives no ReadTimeOut.
    /// </summary>
    private const int ReadTimeoutMs = 500;
    /// <summary>
    /// Write timeout used by AllocateSerialPort when a registration gives no WriteTimeOut.
    /// </summary>
    private const int WriteTimeoutMs = 500;
    
    private static readonly Type ClassType = typeof(ComPortManager);

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Port names from the latest scan after exclusions. It is null until the first
    /// UpdateAvailablePorts call, which also seeds availablePortNames with the whole list.
    /// </summary>
    private List<string> currentOperatingSystemPortNames;

    /// <summary>
    /// Holds the registrations in the order the distributor serves them; each pass reorders them.
    /// The list also serves as the lock and the monitor object for the shared lists below.
    /// </summary>
    private readonly List<Registration> registrants = new();

    /// <summary>
    /// Ports present in the last scan and held by no registration; DistributePorts only offers
    /// names from here.
    /// </summary>
    private readonly List<string> availablePortNames = new();

    /// <summary>
    /// The single distributor thread; it is created by the first successful RegisterImpl and is
    /// never replaced.
    /// </summary>
    private Thread thread;

    /// <summary>
    /// Volatile so the distributor and thread-pool callbacks see a shutdown set by ShuttingDown or
    /// Dispose without taking the lock.
    /// </summary>
    private volatile bool shuttingDown;

    /// <summary>
    /// WMI queries rerun on every scan; any port they return is removed from the scanned list.
    /// </summary>
    private List<string> queriesToExcludeSpecificPorts = new();

    /// <summary>
    /// Port names removed from every scan.
    /// </summary>
    private readonly List<string> excludedSpecificPorts = new();

    #endregion

    #region Construction

    /// <summary>
    /// Private, so the only instance comes through Instance. It only logs the captions of COM
    /// devices; a failing WMI query is logged and ignored.
    /// </summary>
    private ComPortManager()
    {
        try
        {
            ManagementObjectSearcher searchForCommPorts = new("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
            var getWin32Devices = searchForCommPorts.Get().Cast<ManagementObject>()
                                                    .Where(queryObj => queryObj["Caption"] != null &&
                                                                       queryObj["Caption"].ToString().Contains("(COM"))
                                                    .Select(queryObj => queryObj["Caption"].ToString());
            foreach (var data in getWin32Devices)
            {
                Logger.Debug(data);
            }
        }
        catch (ManagementException ex)
        {
            Logger.Debug(ex);
        }
    }
    #endregion

    #region Singleton

    /// <summary>
    /// Its static initializer builds the one ComPortManager, and the runtime runs it at most once.
    /// </summary>
    private class SingletonHelper
    {
        public static readonly IComPortManager instance = new ComPortManager();
    }

    public static IComPortManager Instance => SingletonHelper.instance;

    #endregion

    #region Public Properties

    /// <summary>
    /// Selects which captions the caption parser keeps: normal ports when false, data-marker ports
    /// when true. Unregister resets it to false.
    /// </summary>
    public bool TestDataPort { get; set; }

    #endregion

    #region Registration

    /// <summary>
    /// The callback gets the opened port's stream and name and returns whether it accepts the port.
    /// There is no reserved name, so any free port may be offered.
    /// </summary>
    public bool Register(
        string registrationMoniker,
        Func<Stream, string, bool> offerFunc,
        int baudRate,
        int dataBits,
        Parity parity,
        StopBits stopBits,
        Handshake handshake,
        bool dtrEnable)
    {
        return RegisterImpl(
            new Registration
            {
                RegistrationMoniker = registrationMoniker,
                OfferFunc = offerFunc,
                BaudRate = baudRate,
                DataBits = dataBits,
                Parity = parity,
                StopBits = stopBits,
                Handshake = handshake,
                DtrEnable = dtrEnable
            });
    }

    /// <summary>
    /// Same as the stream form, but the callback receives the SerialPort itself.
    /// </summary>
    public bool Register(string registrationMoniker,
                         Func<SerialPort, bool> serialPortOffer,
                         int baudRate,
                         int dataBits,
                         Parity parity,
                         StopBits stopBits,
                         Handshake handshake,
                         bool dtrEnable)
    {
        return RegisterImpl(
            new Registration
            {
                RegistrationMoniker = registrationMoniker,
                OfferSerialPortFunc = serialPortOffer,
                BaudRate = baudRate,
                DataBits = dataBits,
                Parity = parity,
                StopBits = stopBits,
                Handshake = handshake,
                DtrEnable = dtrEnable
            });
    }

    /// <summary>
    /// Reserved-port form with custom timeouts; parity, data bits, stop bits, handshake and DTR
    /// stay null, so SerialPort defaults apply.
    /// </summary>
    public bool Register(
        string registrationMoniker,
        Func<SerialPort, bool> serialPortOffer,
        string reservedPortName,
        int baudRate,
        int writeTimeOut,
        int readTimeOut)
    {
        return RegisterImpl(
            new Registration
            {
                RegistrationMoniker = registrationMoniker,
                OfferSerialPortFunc = serialPortOffer,
                BaudRate = baudRate,
                ReadTimeOut = readTimeOut,
                WriteTimeOut = writeTimeOut,
                ReservedPortName = reservedPortName
            });
    }

    /// <summary>
    /// An action cannot reject a port and never sets AcceptedTime. After each offer, NeedToWait
    /// keeps the distributor waiting for up to 15 s. RegisterImpl refuses this form without a
    /// reserved port name.
    /// </summary>
    public bool Register(
        string registrationMoniker,
        Action<Stream> offerAction,
        string reservedComPortName,
        int baudRate,
        int dataBits,
        Parity parity,
        StopBits stopBits,
        Handshake handshake,
        bool dtrEnable)
    {
        return RegisterImpl(
            new Registration
            {
                RegistrationMoniker = registrationMoniker,
                OfferAction = offerAction,
                BaudRate = baudRate,
                DataBits = dataBits,
                Parity = parity,
                StopBits = stopBits,
                Handshake = handshake,
                DtrEnable = dtrEnable,
                ReservedPortName = reservedComPortName
            });
    }

    /// <summary>
    /// Fails when shutting down, when the moniker is empty, when no callback is given, or when an
    /// action has no reserved port.
    /// </summary>
    private bool RegisterImpl(Registration reg)
    {
        if (shuttingDown ||
            string.IsNullOrEmpty(reg.RegistrationMoniker) ||
            (reg.OfferFunc == null && reg.OfferAction == null && reg.OfferSerialPortFunc == null) ||
            (reg.OfferAction != null &&
             string.IsNullOrEmpty(reg.ReservedPortName)))
        {
            return false;
        }

        // Set only by the call that creates the thread, so the thread is started once and outside
        // the lock.
        Thread newThread = null;

        lock (registrants)
        {
            // Rejects a duplicate moniker, and a reserved port currently held by another
            // registration.
            if (registrants.Any(x => x.RegistrationMoniker == reg.RegistrationMoniker) ||
                registrants.Any(x => x.SerialPort != null && x.SerialPort.PortName == reg.ReservedPortName))
            {
                return false;
            }

            registrants.Add(reg);

            if (thread == null)
            {
                thread = newThread = new Thread(DistributePorts) { Name = "ComPortManager", IsBackground = true };
            }

            // Wakes the distributor so the new registrant is considered before the wait timeout
            // ends.
            Monitor.PulseAll(registrants);
        }

        newThread?.Start();

        return true;
    }

    /// <summary>
    /// Returns false when shutting down or when the moniker is unknown. Otherwise it removes the
    /// registration, closes its port, and makes the port free again if the last scan still listed
    /// it.
    /// </summary>
    public bool Unregister(string moniker)
    {
        if (shuttingDown)
        {
            return false;
        }

        lock (registrants)
        {
            var registrant = registrants.Find(x => x.RegistrationMoniker == moniker);
            if (registrant == null)
            {
                return false;
            }

            try
            {
                registrants.Remove(registrant);
                var serialPort = registrant.SerialPort;
                if (serialPort == null)
                {
                    return true;
                }

                DeallocateSerialPort(registrant);
                
                // Read from the local reference, because DeallocateSerialPort has already cleared
                // registrant.SerialPort.
                var portName = serialPort.PortName;
                if (currentOperatingSystemPortNames.Contains(portName))
                {
                    availablePortNames.Add(portName);
                }
            }
            finally
            {
                // Runs even if closing throws, so the distributor still wakes and TestDataPort is
                // still reset.
                Monitor.PulseAll(registrants);
                TestDataPort = false;
            }

        }

        return true;
    }

    /// <summary>
    /// Stored, not run now; UpdateAvailablePorts runs every stored query on each scan, and
    /// duplicates are kept.
    /// </summary>
    public void RequestToExcludeSpecificPorts(string query)
    {
        if (shuttingDown || string.IsNullOrEmpty(query))
        {
            return;
        }

        lock (registrants)
        {
            queriesToExcludeSpecificPorts.Add(query);
            Monitor.PulseAll(registrants);
        }
    }

    public void RequestToExcludeSpecificPort(string portName)
    {
        if (shuttingDown || string.IsNullOrEmpty(portName) || excludedSpecificPorts.Contains(portName))
        {
            return;
        }

        lock (registrants)
        {
            // On the next scan this name disappears from the port list, so a registration holding
            // it has its port closed.
            excludedSpecificPorts.Add(portName);
            Monitor.PulseAll(registrants);
        }
    }

    public void SetTestDataPort(bool paramTestDataPort)
    {
        TestDataPort = paramTestDataPort;
    }

    /// <summary>
    /// Static access to the singleton's flag, used by the static caption parser.
    /// </summary>
    public static bool GetTestDataPort()
    {
        return Instance.TestDataPort;
    }
    
    /// <summary>
    /// Closes the port if open and logs any close error. It then clears the port and resets the
    /// offer fields and timestamps, which puts the registration back among the waiting ones. A null
    /// registration or one without a port is left alone.
    /// </summary>
    private static void DeallocateSerialPort(Registration registration)
    {
        if (registration?.SerialPort == null)
        {
            return;
        }

        try
        {
            var serialPort = registration.SerialPort;
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }
        catch (Exception ex)
        {
            Logger.Debug(ex);
        }

        registration.SerialPort = null;
        
        registration.LastOfferedPortName = string.Empty;
        registration.OfferedTime = DateTime.MinValue;
        registration.AcceptedTime = DateTime.MinValue;
    }

    /// <summary>
    /// Returns false for a null registration or one that already holds a port. Otherwise it builds
    /// a port from the baud rate and timeouts, applies only the line settings that were given, and
    /// opens it. Open errors are logged and yield false. On success the port, its name and
    /// OfferedTime are recorded.
    /// </summary>
    private static bool AllocateSerialPort(Registration registration, string portName)
    {
        if (registration == null || registration.SerialPort != null)
        {
            return false;
        }

        var serialPort = new SerialPort(portName, registration.BaudRate)
        {
            ReadTimeout = registration.ReadTimeOut ?? ReadTimeoutMs,
            WriteTimeout = registration.WriteTimeOut ?? WriteTimeoutMs
        };
        if (registration.Parity != null)
        {
            serialPort.Parity = registration.Parity.Value;
        }
        if (registration.DataBits != null)
        {
            serialPort.DataBits = registration.DataBits.Value;
        }
        if (registration.StopBits != null)
        {
            serialPort.StopBits = registration.StopBits.Value;
        }
        if (registration.Handshake != null)
        {
            serialPort.Handshake = registration.Handshake.Value;
        }
        if (registration.DtrEnable != null)
        {
            serialPort.DtrEnable = registration.DtrEnable.Value;
        }
        try
        {
            // SerialPortFixer.Execute is called on the name before every open.
            SerialPortFixer.Execute(portName);
            serialPort.Open();
        }
        catch (Exception ex)
        {
            Logger.Error("Serial Port Offer " + portName + ": " + ex.Message);
            return false;
        }

        if (!serialPort.IsOpen)
        {
            return false;
        }

        // Stops the runtime from finalizing the base stream; the port is closed explicitly through
        // DeallocateSerialPort.
        GC.SuppressFinalize(serialPort.BaseStream);
        // Flushing and discarding both buffers gives the callback a port with no leftover data.
        serialPort.BaseStream.Flush();
        serialPort.DiscardOutBuffer();
        serialPort.DiscardInBuffer();
        registration.SerialPort = serialPort;
        registration.LastOfferedPortName = serialPort.PortName;
        registration.OfferedTime = DateTime.Now;
        
        return true;
    }

    /// <summary>
    /// Must be called with the lock held, since it rescans and mutates the shared lists. It returns
    /// false only when a match exists and no recent offer is pending.
    /// </summary>
    private bool NeedToWait()
    {
        UpdateAvailablePorts();

        var copyOfAvailablePortNames = new List<string>(availablePortNames);

        var registrantsWaitingForSpecificPorts = registrants.FindAll(
            x => x.SerialPort == null && !string.IsNullOrEmpty(x.ReservedPortName));

        var hasRegistrantsWaitingForSpecificPorts = registrantsWaitingForSpecificPorts.Any();
        // Removing each reserved name from the copy both detects a match and keeps reserved ports
        // out of the generic count. Example: free [COM3, COM5] with a registrant waiting on COM3
        // leaves [COM5], so a generic waiter can also be served. With only COM3 free, the specific
        // match alone still ends the wait.
        var hasSpecificAvailablePorts =
            registrantsWaitingForSpecificPorts.FindAll(
                                                  r => copyOfAvailablePortNames.Remove(r.ReservedPortName))
                                              .Any();
        var hasRegistrantsWaitingForGenericPorts = registrants.Any(
            x => x.SerialPort == null && string.IsNullOrEmpty(x.ReservedPortName));
        var hasGenericAvailablePorts = copyOfAvailablePortNames.Any();

        var now = DateTime.Now;

        // An offer made less than 15 s ago that is not yet accepted keeps the distributor waiting,
        // even when ports could be matched.
        var isMoreTimeRequiredForPendingOffers = registrants.Any(
            r =>
                r.OfferedTime != DateTime.MinValue &&
                r.AcceptedTime == DateTime.MinValue &&
                r.OfferedTime.AddSeconds(15) > now);

        var logStatement = $"hasRegistrantsWaitingForSpecificPorts = {hasRegistrantsWaitingForSpecificPorts}, " +
                           $"hasSpecificAvailablePorts = {hasSpecificAvailablePorts}, " +
                           $"hasRegistrantsWaitingForGenericPorts = {hasRegistrantsWaitingForGenericPorts}, " +
                           $"hasGenericAvailablePorts = {hasGenericAvailablePorts}, " +
                           $"isMoreTimeRequiredForPendingOffers = {isMoreTimeRequiredForPendingOffers}";
        
        Logger.Debug(logStatement);
        
        return
            !((hasRegistrantsWaitingForSpecificPorts && hasSpecificAvailablePorts) ||
              (hasRegistrantsWaitingForGenericPorts && hasGenericAvailablePorts)) ||
            isMoreTimeRequiredForPendingOffers;
    }

    /// <summary>
    /// Each pass waits for a possible match, allocates ports under the lock, then makes the offers
    /// outside it. It repeats until shutdown.
    /// </summary>
    private void DistributePorts(object state)
    {
        // Give clients time to register
        const int waitTime = 2000;
        // Gives clients time to register before the first scan.
        Thread.Sleep(waitTime);

        var updatedRegistrants = new List<Registration>();
        while (!shuttingDown)
        {
            lock (registrants)
            {
                while (!shuttingDown && NeedToWait())
                {
                    var hasRegistrantsWaitingForSpecificPorts = registrants.Any(
                        x => x.SerialPort == null && !string.IsNullOrEmpty(x.ReservedPortName));
                    // The timeout also forces periodic rescans: 4 s while reserved registrants
                    // wait, otherwise 2 s. Port arrivals and removals are noticed even without a
                    // pulse.
                    Monitor.Wait(registrants, hasRegistrantsWaitingForSpecificPorts ? 4000 : waitTime);
                }

                // This foreach statement has an if statement that breaks on shutdown.  Don't turn it into LINQ.
                foreach (var registrant in registrants.FindAll(
                             x => x.SerialPort == null && !string.IsNullOrEmpty(x.ReservedPortName)))
                {
                    if (shuttingDown)
                    {
                        break;
                    }

                    // FindAll returned a snapshot, so reordering the live list is allowed here.
                    // Served reserved registrants move to the end.
                    registrants.Remove(registrant);
                    registrants.Add(registrant);

                    var reservedPortName = registrant.ReservedPortName;
                    // A registrant whose port is not free, or fails to open, stays waiting for a
                    // later pass.
                    if (!availablePortNames.Contains(reservedPortName) ||
                        !AllocateSerialPort(registrant, reservedPortName))
                    {
                        continue;
                    }

                    updatedRegistrants.Add(registrant);
                    availablePortNames.Remove(reservedPortName);
                }

                // This foreach statement has an if statement that breaks on shutdown.  Don't turn it into LINQ.
                foreach (var registrant in registrants.FindAll(
                             x => x.SerialPort == null && string.IsNullOrEmpty(x.ReservedPortName)))
                {
                    if (shuttingDown)
                    {
                        break;
                    }

                    // Inserting each at the front reverses the generic registrants' relative order
                    // every pass. Example: order A,B,C becomes C,B,A, so the next pass tries C
                    // first.
                    registrants.Remove(registrant);
                    registrants.Insert(0, registrant);
                    
                    var options = ObjectUtil.Clone(availablePortNames);
                    if (!string.IsNullOrEmpty(registrant.LastOfferedPortName) && options.Remove(registrant.LastOfferedPortName))
                    {
                        options.Add(registrant.LastOfferedPortName);
                    }

                    Logger.Debug($"Registrant {registrant.RegistrationMoniker} has these ports to choose from {options.ToDelimitedString()}.");
                    
                    // Tries free ports in order; the first one that opens is kept and the loop
                    // stops.
                    foreach (var portName in options)
                    {
                        if (shuttingDown)
                        {
                            break;
                        }

                        if (!AllocateSerialPort(registrant, portName))
                        {
                            continue;
                        }

                        updatedRegistrants.Add(registrant);
                        availablePortNames.Remove(portName);
                        break;
                    }
                }

                // Wakes any other waiter on the monitor after this pass's allocations.
                Monitor.PulseAll(registrants);
            }

            // Offers run outside the lock, each on the thread pool, so a slow callback neither
            // blocks the distributor nor holds the lock.
            foreach (var registrant in updatedRegistrants)
            {
                if (shuttingDown)
                {
                    break;
                }

                var capturedRegistrant = registrant;

                Logger.Debug($"Registrant {capturedRegistrant.RegistrationMoniker} offered port {capturedRegistrant.SerialPort.PortName}.");
                
                // The action gets the port's stream; its result is not recorded, and an exception
                // is only logged, leaving the port allocated.
                if (capturedRegistrant.OfferAction != null)
                {
                    ThreadPool.QueueUserWorkItem(
                        o =>
                        {
                            if (shuttingDown)
                            {
                                return;
                            }

                            try
                            {
                                capturedRegistrant.OfferAction.Invoke(capturedRegistrant.SerialPort.BaseStream);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex, "Registrant " + capturedRegistrant.RegistrationMoniker + " offer action failed.");
                            }
                        });
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(
                        o =>
                        {
                            if (shuttingDown)
                            {
                                return;
                            }

                            try
                            {
                                // The port may already have been closed by Unregister, a rescan or
                                // Dispose before this work item ran.
                                if (capturedRegistrant.SerialPort == null)
                                {
                                    return;
                                }

                                var accepted =
                                    capturedRegistrant.OfferFunc != null
                                        ? capturedRegistrant.OfferFunc(capturedRegistrant.SerialPort.BaseStream,
                                                                       capturedRegistrant.SerialPort.PortName)
                                        : capturedRegistrant.OfferSerialPortFunc.Invoke(
                                            capturedRegistrant.SerialPort);

                                // Captured before any deallocation clears the port.
                                var portName = capturedRegistrant.SerialPort.PortName;
                                Logger.Debug("Registrant " + capturedRegistrant.RegistrationMoniker + " " +
                                             (accepted ? "accepted" : "rejected") + " port " +
                                             portName + ".");

                                // On rejection the port is returned only if it is still held and
                                // still in the last scan; then it is closed. The registrant waits
                                // again.
                                if (!accepted)
                                {
                                    lock (registrants)
                                    {
                                        if (capturedRegistrant.SerialPort != null &&
                                            currentOperatingSystemPortNames.Contains(portName))
                                        {
                                            availablePortNames.Add(portName);
                                            Logger.Debug($"There are now these ports to choose from {availablePortNames.ToDelimitedString()}.");
                                        }

                                        DeallocateSerialPort(capturedRegistrant);
                                    }
                                }
                                else
                                {
                                    // Setting AcceptedTime ends the 15 s pending-offer wait in
                                    // NeedToWait.
                                    capturedRegistrant.AcceptedTime = DateTime.Now;
                                    Logger.Info("Registration accepted: " + capturedRegistrant.RegistrationMoniker +
                                                " " + capturedRegistrant.SerialPort.PortName + ".");
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex, "Registrant " + capturedRegistrant.RegistrationMoniker + " offer failed.");
                                lock (registrants)
                                {
                                    var failedPort = capturedRegistrant.SerialPort;
                                    // Only an offer not yet accepted is undone, in the same way as
                                    // a rejection.
                                    if (failedPort != null && capturedRegistrant.AcceptedTime == DateTime.MinValue)
                                    {
                                        if (currentOperatingSystemPortNames.Contains(failedPort.PortName))
                                        {
                                            availablePortNames.Add(failedPort.PortName);
                                        }

                                        DeallocateSerialPort(capturedRegistrant);
                                    }
                                }
                            }
                        });
                }
            }

            // Cleared so each pass offers only the ports it allocated itself.
            updatedRegistrants.Clear();
        }
    }

    /// <summary>
    /// Called under the lock from NeedToWait. It scans all devices and drops every excluded name,
    /// both explicit names and query results. After the first call it removes vanished names from
    /// the free list and adds present names that are neither free nor held. It then closes
    /// registrations whose port left the list, which covers newly excluded ports.
    /// </summary>
    private void UpdateAvailablePorts()
    {
        // Get the available ports
        var portNames = GetPortNames().ToList();

        //Let's remove all the items we do not want to be picked up.
        var excludeList = excludedSpecificPorts.ToList();
        foreach (var query in queriesToExcludeSpecificPorts)
        {
            excludeList.AddRange(GetSerialPortNames(query));
        }
        excludeList.ForEach(port =>
        {
            portNames.Remove(port);
        });

        // On the first call, every scanned port counts as free.
        if (currentOperatingSystemPortNames == null)
        {
            availablePortNames.AddRange(portNames);
            currentOperatingSystemPortNames = portNames;
            return;
        }

        // Remove those which do not exist anymore.
        currentOperatingSystemPortNames = portNames;

        availablePortNames.ToList().ForEach(availablePortName =>
        {
            if (!currentOperatingSystemPortNames.Contains(availablePortName))
            {
                availablePortNames.Remove(availablePortName);
            }
        });

        // Add those which are new or not allocated.
        foreach (var portName in currentOperatingSystemPortNames)
        {
            if (!availablePortNames.Contains(portName) &&
                !registrants.Any(x => x.SerialPort != null && x.SerialPort.PortName == portName))
            {
                availablePortNames.Add(portName);
            }
        }

        registrants.ForEach(r =>
        {
            if (r.SerialPort != null && !currentOperatingSystemPortNames.Contains(r.SerialPort.PortName))
            {
                DeallocateSerialPort(r);
            }
        });
    }

    /// <summary>
    /// Scans every plug-and-play entity; the result depends on TestDataPort through the caption
    /// parser.
    /// </summary>
    public string[] GetPortNames()
    {
        return GetSerialPortNames("SELECT * FROM Win32_PnPEntity")
            .ToArray();
    }
    
    /// <summary>
    /// Maps port name to caption text; returns an empty map when the WMI query fails.
    /// </summary>
    public static Dictionary<string, string> GetPortNamesWithDescription()
    {
        try
        {
            ManagementObjectSearcher searchForCommPorts = new("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
            return GetPortNames(searchForCommPorts.Get());
        }
        catch (ManagementException ex)
        {
            Logger.Debug(ex);
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Any query returning entities with a Caption works. A failing query is logged and yields an
    /// empty list.
    /// </summary>
    public static List<string> GetSerialPortNames(string query)
    {
        var result = new List<string>();

        try
        {
            ManagementObjectSearcher searchForCommPorts = new("root\\CIMV2", query);
            var results = searchForCommPorts.Get();
            result.AddRange(GetPortNames(results).Keys);
        }
        catch (ManagementException ex)
        {
            Logger.Debug(ex);
        }

        return result;
    }

    /// <summary>
    /// Keeps captions containing "(COM". The name runs from the last "COM" to the end, with ")"
    /// removed; the description is everything before the last "(COM". Example: "USB Serial Device
    /// (COM7)" gives "COM7" and "USB Serial Device ". A repeated name keeps the last description.
    /// </summary>
    private static Dictionary<string, string> GetPortNames(ManagementObjectCollection mgtObjCollection)
    {
        var result = new Dictionary<string, string>();
        var getWin32Devices = mgtObjCollection.Cast<ManagementObject>()
            .Where(queryObj => queryObj["Caption"] != null && queryObj["Caption"].ToString().Contains("(COM"))
            .Select(queryObj => queryObj["Caption"].ToString());

        foreach (var data in getWin32Devices)
        {
            Logger.Debug(data);
            // In normal mode, captions with either marker are skipped; in test mode only captions
            // with the data-port marker and without the other marker are kept.
            if (!GetTestDataPort())
            {
                if (!data.ToUpper().Contains("IXTADOR DATA PORT") && !data.ToUpper().Contains("CONNEXXLINK"))
                {
                    var portName = data.Substring(data.LastIndexOf("COM", System.StringComparison.Ordinal)).Replace(")", string.Empty);
                    var description = data.Substring(0, data.LastIndexOf("(COM", System.StringComparison.Ordinal));

                    result[portName] = description;
                }
            }
            else if (!data.ToUpper().Contains("CONNEXXLINK") && data.ToUpper().Contains("IXTADOR DATA PORT"))
            {
                var portName = data.Substring(data.LastIndexOf("COM", System.StringComparison.Ordinal)).Replace(")", string.Empty);
                var description = data.Substring(0, data.LastIndexOf("(COM", System.StringComparison.Ordinal));

                result[portName] = description;
            }
        }
        return result;
    }

    #endregion

    #region Destruction

    /// <summary>
    /// Only sets the flag: loops stop at their next check, but ports stay open until Dispose.
    /// </summary>
    public void ShuttingDown()
    {
        shuttingDown = true;
    }

    /// <summary>
    /// Sets the flag and allows 200 ms for loops to notice. It snapshots and clears the
    /// registrations under the lock, then closes their ports outside it. Finally it waits up to 500
    /// ms for the distributor.
    /// </summary>
    public void Dispose()
    {
        if (!shuttingDown)
        {
            shuttingDown = true;
            Thread.Sleep(200);
        }

        List<Registration> list;
        lock (registrants)
        {
            list = registrants.ToList();
            registrants.Clear();
        }
        foreach (var reg in list)
        {
            DeallocateSerialPort(reg);
        }

        thread?.Join(500);
    }

    #endregion

    #region RegistrationInfo

    /// <summary>
    /// Holds one client's settings and callbacks, plus its current port and offer state. Null line
    /// settings mean the SerialPort default is kept.
    /// </summary>
    private class Registration
    {
        /// <summary>
        /// MinValue in OfferedTime or AcceptedTime means "no offer" or "not accepted"; NeedToWait
        /// and the failure handler rely on this.
        /// </summary>
        public Registration()
        {
            OfferedTime = DateTime.MinValue;
            AcceptedTime = DateTime.MinValue;
        }

        public int BaudRate { get; set; }
        public int? DataBits { get; set; }
        public Parity? Parity { get; set; }
        public StopBits? StopBits { get; set; }
        public Handshake? Handshake { get; set; }
        public bool? DtrEnable { get; set; }
        public string ReservedPortName { get; set; }

        public Func<Stream, string, bool> OfferFunc { get; set; }
        public Func<SerialPort, bool> OfferSerialPortFunc { get; set; }
        public Action<Stream> OfferAction { get; set; }

        public string RegistrationMoniker { get; set; }

        public SerialPort SerialPort { get; set; }

        public string LastOfferedPortName { get; set; }

        public DateTime  OfferedTime { get; set; }
        public DateTime AcceptedTime { get; set; }

        public int? ReadTimeOut { get; set; }
        
        public int? WriteTimeOut { get; set; }
    }

    #endregion
}
