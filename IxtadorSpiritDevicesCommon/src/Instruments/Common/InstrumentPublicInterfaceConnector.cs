/*
 * Links one instrument number to an out-of-process instrument service over WCF named pipes. This
 * object is both a client of the server endpoint and the host for callbacks on a per-instance
 * client pipe. Start opens the callback host and the channel factory, then registers. Each later
 * request opens a fresh channel and releases it through CloseChannel. When the server endpoint is
 * missing, the failing command queues itself in commandsToProcess, and RestartServer, on the
 * thread pool, launches the service executable found in the registry and replays Register and then
 * the queued commands one at a time. Callbacks from the service update MostRecentSession and
 * DeviceInformation, with instrument values under 4 routed through the LanmeDex handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.PublicInterface;

using Microsoft.Win32;

using NLog;

namespace ValbeLia.Instruments.Common
{
  /// <summary>
  /// The ServiceHost is built from this instance, which WCF accepts only with
  /// InstanceContextMode.Single; Reentrant lets callbacks arrive while this object is waiting on
  /// its own outgoing calls.
  /// </summary>
  [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
  public class InstrumentPublicInterfaceConnector : DeviceSource, IInstrumentPublicInterfaceCallbacks
  {
    private const string IxtadorInstrumentDisplayName = "IXTADOR Instrument Service";
    /// <summary>
    /// Matched as a substring of running process names in StartGalvoTor, and also appended with
    /// ".exe" to the registry InstallPath.
    /// </summary>
    private const string IxtadorInstrumentProcessName = "GalvoTor";
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Actions to replay after a restart, locked on the list itself; delegates made from the same
    /// method on this instance compare equal, so the Contains checks keep each method to one entry.
    /// </summary>
    private readonly List<Action> commandsToProcess = new List<Action>();

    private NetNamedPipeBinding binding;
    private ChannelFactory<IInstrumentPublicInterfaceService> factory;
    private ServiceHost clientHost;
    /// <summary>
    /// New on each Start; it forms the callback pipe address and identifies this client in
    /// RegisterEx, RequestDataEx and Unregister.
    /// </summary>
    private Guid clientId;
    /// <summary>
    /// Set to false when the service cannot be found or started or retries run out; no code in this
    /// class sets it back, so later restarts stop at once.
    /// </summary>
    private bool instrumentServiceInstalled = true;
    /// <summary>
    /// Incremented per restart attempt and reset by a successful Register; at 11 the next attempt
    /// gives up, so at most 11 restarts run in a row.
    /// </summary>
    private int connectRetryCount;

    /// <summary>
    /// Raised with this object's own instrument number after device-connected callbacks, never
    /// after disconnects.
    /// </summary>
    public event Action<int> ConnectionChanged;

    public InstrumentPublicInterfaceConnector(int instrument)
      : base(instrument)
    {

    }

    /// <summary>
    /// Must run before any other member, since every request uses factory and Stop closes
    /// clientHost.
    /// </summary>
    public void Start()
    {
      clientId = Guid.NewGuid();

      Logger.Info($"Connecting to Instrument Service: {clientId} {Instrument}");
      clientHost = new ServiceHost(this);
      // Host and factory share this binding, whose settings come from the named binding
      // configuration in the application config.
      binding = new NetNamedPipeBinding("BindingSettings");
      clientHost.AddServiceEndpoint(typeof(IInstrumentPublicInterfaceCallbacks),
                                    binding, "net.pipe://localhost/InstrumentInterfaceService/Client_" + clientId);
      // The host is opened before Register so the service can call back as soon as it knows
      // clientId.
      clientHost.Open();

      factory = new ChannelFactory<IInstrumentPublicInterfaceService>(
        binding, new EndpointAddress("net.pipe://localhost/InstrumentInterfaceService/Server"));
      factory.Open();

      Register();
    }


    /// <summary>
    /// Called from Start and as the second replayed command after each restart launch.
    /// </summary>
    private void Register()
    {
      var channel = factory.CreateChannel();

      try
      {
        channel.Open();
        channel.RegisterEx(clientId, Instrument);
        try
        {
          DeviceInformation.SerialNumber = (string)new ShortText(channel.GetSerialNumberEx(Instrument));
          DeviceInformation.FirmwareVersion = channel.GetinstrumentVersionEx(Instrument);
          DeviceInformation.IsEnabled = channel.IsConnectedEx(Instrument);
        }
        catch (ActionNotSupportedException actionNotSupported)
        {
          // Returns before connectRetryCount is reset, though the finally block still closes the
          // channel.
          Logger.Error(actionNotSupported.Message);
          return;
        }
        catch (Exception e)
        {
          // Registration itself succeeded, so execution falls through and the retry counter is
          // still reset.
          Logger.Error(e, "Unable to read version from Instrument Service.");
        }
        connectRetryCount = 0;
      }
      catch (EndpointNotFoundException)
      {
        // Not re-queued here, because every restart inserts Register itself.
        RestartServer();
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
      finally
      {
        CloseChannel(channel);
      }
    }

    /// <summary>
    /// Close shuts the channel down gracefully and its failure is only logged; Abort runs in every
    /// case, so a channel whose Close threw is still torn down.
    /// </summary>
    private static void CloseChannel(ICommunicationObject channel)
    {
      try
      {
        channel.Close();
      }
      catch (Exception error)
      {
        Logger.Warn(error);
      }
      finally
      {
        channel.Abort();
      }
    }

    /// <summary>
    /// Closes the callback host even when Unregister fails.
    /// </summary>
    public void Stop()
    {
      var channel = factory.CreateChannel();

      try
      {
        channel.Open();

        channel.Unregister(clientId);
      }
      catch (Exception e)
      {
        Logger.Warn(e);
      }
      finally
      {
        CloseChannel(channel);
        clientHost.Close();
      }
    }

    #region Messages from InstrumentPublicInterface
    /// <summary>
    /// The session is not returned here; this class sets MostRecentSession only in
    /// GetCurrentXmlSession and the new-data handlers.
    /// </summary>
    public override void RefreshMostRecentSession()
    {
      var channel = factory.CreateChannel();

      try
      {
        channel.Open();
        Logger.Info("InstrumentPublicInterfaceConnector, RequestData");
        var result = channel.RequestDataEx(clientId, Instrument);
        if (result != 0)
        {
          // Any nonzero reply from RequestDataEx counts as an instrument error.
          PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.InstrumentError);
        }
      }
      catch (EndpointNotFoundException)
      {
        // Queued at most once so the replay after restart repeats the request.
        lock (commandsToProcess)
        {
          if (!commandsToProcess.Contains(RefreshMostRecentSession))
          {
            commandsToProcess.Add(RefreshMostRecentSession);
          }
        }

        RestartServer();
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
      finally
      {
        CloseChannel(channel);
      }
    }
    /// <summary>
    /// On a missing endpoint it queues itself for replay and starts a restart, like
    /// RefreshMostRecentSession.
    /// </summary>
    public void ClearSession()
    {
      var channel = factory.CreateChannel();

      try
      {
        channel.Open();
        channel.ClearSessionEx(Instrument);
      }
      catch (EndpointNotFoundException)
      {
        lock (commandsToProcess)
        {
          if (!commandsToProcess.Contains(ClearSession))
          {
            commandsToProcess.Add(ClearSession);
          }
        }
        RestartServer();
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
      finally
      {
        CloseChannel(channel);
      }
    }
    /// <summary>
    /// On a missing endpoint this starts a restart but does not queue itself, so the caller gets
    /// null and must ask again.
    /// </summary>
    public override string GetCurrentXmlSession()
    {
      string xmlString = null;
      var channel = factory.CreateChannel();

      try
      {
        channel.Open();
        xmlString = channel.GetDataEx(Instrument);
      }
      catch (EndpointNotFoundException)
      {
        RestartServer();
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
      finally
      {
        CloseChannel(channel);
      }

      // Null means the service could not be reached or returned null.
      if (xmlString == null)
      {
        return null;
      }

      StringReader sr = new StringReader(xmlString);
      try
      {
        using (XmlReader xmlReader = XmlReader.Create(sr))
        {
          MostRecentSession = XDocument.Load(xmlReader).Root;
        }
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
      finally
      {
        sr.Close();
      }

      // The raw string is returned even when parsing failed and MostRecentSession kept its old
      // value.
      return xmlString;
    }

    public void OnNewDataEx(string xmlData, int instrument)
    {
      // Values below 4 map to the LanmeDex enum and go through the enum-based handlers;
      // other values are handled directly as integers.
      if (instrument < 4)
      {
        OnNewData(xmlData, IxtadorInstrumentConstants.ToIxtadorInstrumentEnum(instrument));
      }
      else
      {
        StringReader sr = new StringReader(xmlData);
        try
        {
          using (XmlReader xmlReader = XmlReader.Create(sr))
          {
            MostRecentSession = XDocument.Load(xmlReader).Root;
          }
        }
        catch (Exception e)
        {
          // A reply that does not parse as XML is reported as Busy.
          PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.Busy);
          Logger.Error(e);
        }
        finally
        {
          sr.Close();
        }
      }
    }

    /// <summary>
    /// DeviceInformation is refreshed only for this object's instrument, but ConnectionChanged
    /// fires for any value of 4 or more.
    /// </summary>
    public void OnDeviceConnectedEx(string serialNumber, int instrument)
    {
      if (instrument < 4)
      {
        OnDeviceConnected(serialNumber, IxtadorInstrumentConstants.ToIxtadorInstrumentEnum(instrument));
      }
      else
      {
        var channel = factory.CreateChannel();

        try
        {
          channel.Open();

          if (Instrument == instrument)
          {
            DeviceInformation.SerialNumber = (string)new ShortText(channel.GetSerialNumberEx(Instrument));
            DeviceInformation.FirmwareVersion = channel.GetinstrumentVersionEx(Instrument);
            DeviceInformation.IsEnabled = channel.IsConnectedEx(Instrument);
          }
        }
        catch (Exception e)
        {
          Logger.Error(e);
        }
        finally
        {
          CloseChannel(channel);
        }

        ConnectionChanged?.Invoke(Instrument);
      }
    }

    /// <summary>
    /// Same as the connected handler, except that no ConnectionChanged event is raised.
    /// </summary>
    public void OnDeviceDisconnectedEx(int instrument)
    {
      if (instrument < 4)
      {
        OnDeviceDisconnected(IxtadorInstrumentConstants.ToIxtadorInstrumentEnum(instrument));
      }
      else
      {
        Logger.Info("Device disconnected");
        var channel = factory.CreateChannel();

        try
        {
          channel.Open();

          if (Instrument == instrument)
          {
            DeviceInformation.SerialNumber = (string)new ShortText(channel.GetSerialNumberEx(Instrument));
            DeviceInformation.FirmwareVersion = channel.GetinstrumentVersionEx(Instrument);
            DeviceInformation.IsEnabled = channel.IsConnectedEx(Instrument);
          }
        }
        catch (Exception e)
        {
          Logger.Error(e);
        }
        finally
        {
          CloseChannel(channel);
        }
      }
    }
    #endregion

    #region Handlers from server immediately after device connection
    /// <summary>
    /// Parses the XML into MostRecentSession and reports Busy when parsing fails.
    /// </summary>
    public void OnNewData(string xmlData, LanmeDex instrument)
    {
      StringReader sr = new StringReader(xmlData);
      try
      {
        using (XmlReader xmlReader = XmlReader.Create(sr))
        {
          MostRecentSession = XDocument.Load(xmlReader).Root;
        }
      }
      catch (Exception e)
      {
        PostDeviceConnectionError(this, SpiritInstrumentErrorTypes.Busy);
        Logger.Error(e);
      }
      finally
      {
        sr.Close();
      }
    }

    public void OnDeviceConnected(string serialNumber, LanmeDex instrument)
    {
      var channel = factory.CreateChannel();

      try
      {
        channel.Open();

        // The enum is converted back to its integer constant so it can be compared with
        // Instrument.
        if (Instrument == IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument))
        {
          DeviceInformation.SerialNumber = (string)new ShortText(channel.GetSerialNumberEx(Instrument));
          DeviceInformation.FirmwareVersion = channel.GetinstrumentVersionEx(Instrument);
          DeviceInformation.IsEnabled = channel.IsConnectedEx(Instrument);
        }
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
      finally
      {
        CloseChannel(channel);
      }

      ConnectionChanged?.Invoke(Instrument);
    }

    public void OnDeviceDisconnected(LanmeDex instrument)
    {
      Logger.Info("Device disconnected");
      var channel = factory.CreateChannel();

      try
      {
        channel.Open();

        if (Instrument == IxtadorInstrumentConstants.ToIxtadorInstrumentConstant(instrument))
        {
          DeviceInformation.SerialNumber = (string)new ShortText(channel.GetSerialNumberEx(Instrument));
          DeviceInformation.FirmwareVersion = channel.GetinstrumentVersionEx(Instrument);
          DeviceInformation.IsEnabled = channel.IsConnectedEx(Instrument);
        }
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
      finally
      {
        CloseChannel(channel);
      }
    }

    #endregion

    /// <summary>
    /// The wait runs on the thread pool so this callback returns at once instead of blocking for
    /// two seconds.
    /// </summary>
    public void OnServerShuttingDown()
    {
      Logger.Error("IXTADOR Instrument Service shutting down message recieved.  Attempting restart.");
      ThreadPool.QueueUserWorkItem(a =>
      {
        ServerPauseBeforeRestart();
      });
    }

    private void ServerPauseBeforeRestart()
    {
      // Gives the shutting-down service time to exit before the running-process check in
      // StartGalvoTor.
      Thread.Sleep(2000);
      RestartServer();
    }

    /// <summary>
    /// Returns at once, and each call queues its own StartInstrumentService run, so several calls
    /// can run concurrently.
    /// </summary>
    private void RestartServer()
    {
      Logger.Info("Restarting IXTADOR Instrument Service");
      ThreadPool.QueueUserWorkItem(a =>
      {
        StartInstrumentService();
      });
    }

    /// <summary>
    /// Builds the replay order under the lock and then runs a copy outside it, so callbacks can
    /// still add commands. For example, a queue of [RefreshMostRecentSession] becomes
    /// [StartGalvoTor, Register, RefreshMostRecentSession].
    /// </summary>
    private void StartInstrumentService()
    {
      if (!instrumentServiceInstalled || connectRetryCount > 10)
      {
        Logger.Error($"Unable to restart and connect to {IxtadorInstrumentDisplayName}, attempted {connectRetryCount} times");
        instrumentServiceInstalled = false;
        return;
      }
      connectRetryCount++;
      try
      {
        List<Action> commandsToProcessCopy;
        lock (commandsToProcess)
        {
          // Stale copies are removed before reinserting, so the launch and register steps stay
          // unique and at the front.
          commandsToProcess.RemoveAll(x => x == StartGalvoTor);
          commandsToProcess.RemoveAll(x => x == Register);

          commandsToProcess.Insert(0, StartGalvoTor);
          commandsToProcess.Insert(1, Register);

          commandsToProcessCopy = new List<Action>(commandsToProcess);
        }
        // One event is reused: it is reset before each action and set in the action's finally
        // block, so the wait ends even if the action throws.
        var handles = new[] { new ManualResetEvent(false) };
        foreach (var action in commandsToProcessCopy)
        {
          handles[0].Reset();
          var wrappedAction = new Action(() =>
          {
            try
            {
              action();
            }
            finally
            {
              handles[0].Set();
            }
          });
          ThreadPool.QueueUserWorkItem(x =>
          {
            wrappedAction();
          });
          var waitHandles = handles.Cast<WaitHandle>().ToArray();
          // Blocks until the current action finishes, so commands run strictly in order.
          WaitHandle.WaitAll(waitHandles);

          // StartGalvoTor clears the flag when the service is missing or fails to start, and the
          // remaining commands are then skipped.
          if (!instrumentServiceInstalled)
            break;
        }

        // Every copied command is removed, including any skipped by the break; entries added by
        // other threads during the replay stay for the next restart.
        lock (commandsToProcess)
        {
          foreach (var commandToProcess in commandsToProcessCopy)
          {
            commandsToProcess.Remove(commandToProcess);
          }
        }
      }
      catch (Exception e)
      {
        Logger.Error(e);
      }
    }

    private void StartGalvoTor()
    {
      var currentSessionId = Process.GetCurrentProcess().SessionId;
      Logger.Info($"Searching for {IxtadorInstrumentProcessName} by session {currentSessionId} ");
      // Only a process in the same Windows session counts, so a service running under another
      // logged-on user does not stop this launch.
      if (Process.GetProcesses().Any(clsProcess => (clsProcess.ProcessName.Contains(IxtadorInstrumentProcessName) &&
                                                   (clsProcess.SessionId == currentSessionId))))
      {
        Logger.Warn($"{IxtadorInstrumentDisplayName} is already running");
        return;
      }

      string fileLocation = string.Empty;
      using (RegistryKey ixtadorKey = Registry.LocalMachine.OpenSubKey($"SOFTWARE\\ValbeLia\\{IxtadorInstrumentDisplayName}") )
      {
        if (ixtadorKey != null)
        {
          // InstallPath is joined directly to the file name, so the stored path must end with a
          // separator.
          fileLocation = $"{ixtadorKey.GetValue("InstallPath")}{IxtadorInstrumentProcessName}.exe";
        }
      }

      if (fileLocation == string.Empty)
      {
        Logger.Warn($"{IxtadorInstrumentDisplayName} not found in Registry");
        instrumentServiceInstalled = false;
        return;
      }

      try
      {
        var startProcess = new Process { StartInfo = { FileName = fileLocation } };
        startProcess.Start();
        // Gives the new process time to open its endpoint before Register, the next queued
        // command, runs.
        Thread.Sleep(5000);
      }
      catch (Exception e)
      {
        Logger.Error("Failed to start Instrument Service");
        Logger.Error(e);
        // Any launch failure stops further restarts through the instrumentServiceInstalled flag.
        instrumentServiceInstalled = false;
      }
    }
  }
}
