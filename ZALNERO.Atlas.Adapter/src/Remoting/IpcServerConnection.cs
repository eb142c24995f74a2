/*
 * Hosts .NET Remoting services over an IPC channel. Start must run first: it registers a secured
 * IPC channel named after the service, listening on a pipe named after the application, and keeps
 * the service name as the object URI. Host<T> then publishes T at that URI as a singleton or
 * single-call object. It does nothing if the server is not running or T is already published. Stop
 * unregisters every channel and marks the server stopped, but types already published stay
 * registered with RemotingConfiguration.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;

namespace ZALNERO.Atlas.Adapter.Remoting
{
  // Singleton Class.
  public class IpcServerConnection
  {
    private static IpcServerConnection serverConnection;
    private string serviceAddress;

    /// <summary>
    /// Maps onto WellKnownObjectMode: Singleton shares one server object among all clients, and
    /// SingleCall creates a new object for each call.
    /// </summary>
    public enum InstanceType
    {
      Singleton,
      SingleCall,
    };

    public static IpcServerConnection Instance
    {
      get { return serverConnection ?? (serverConnection = new IpcServerConnection()); }
    }

    public bool IsRunning { get; private set; }

    public IpcChannel Channel { get; private set; }

    protected IpcServerConnection()
    {
      IsRunning = false;
    }

    /// <summary>
    /// Every type is registered under the same object URI, the service name given to Start.
    /// </summary>
    public void Host<T>(InstanceType instanceType)
    {
      var registeredService =
        RemotingConfiguration.GetRegisteredWellKnownServiceTypes().FirstOrDefault(o => o.ObjectType == typeof (T));

      // Returns silently if T is already published, so repeated Host calls register it once.
      if (registeredService != null)
      {
        return;
      }

      // Before a successful Start nothing is hosted, and the call is a no-op rather than an error.
      if (!IsRunning)
      {
        return;
      }

      var registeredWellKnownServiceTypes =
        RemotingConfiguration.GetRegisteredWellKnownServiceTypes()
                             .Count(o => o.ObjectType == typeof (T));

      if (registeredWellKnownServiceTypes != 0)
      {
        return;
      }

      try
      {
        RemotingConfiguration.RegisterWellKnownServiceType(typeof (T), serviceAddress,
                                                           instanceType == InstanceType.Singleton
                                                             ? WellKnownObjectMode.Singleton
                                                             : WellKnownObjectMode.SingleCall);
      }
      // ReSharper disable once EmptyGeneralCatchClause
      catch (Exception)
      {
      }
    }

    public void Start(string applicationName, string serviceName)
    {
      try
      {
        serviceAddress = serviceName;
        var clientProvider = new BinaryClientFormatterSinkProvider();
        var serverProvider = new BinaryServerFormatterSinkProvider {TypeFilterLevel = TypeFilterLevel.Full};
        var properties = new Hashtable();
        properties["name"] = serviceName;
        properties["portName"] = applicationName;
        properties["authorizedGroup"] = "Users";
        properties["exclusiveAddressUse"] = false;
        properties["tokenImpersonationLevel"] = TokenImpersonationLevel.Delegation;
        properties["secure"] = true;
        var channel = new IpcChannel(properties, clientProvider, serverProvider);
        ChannelServices.RegisterChannel(channel, true);
        RemotingConfiguration.ApplicationName = applicationName;
        IsRunning = true;
      }
      // ReSharper disable once EmptyGeneralCatchClause
      catch (Exception)
      {
        // Any failure, such as a channel name that is already registered, leaves IsRunning false,
        // so Host then does nothing.
        IsRunning = false;
      }
    }

    public void Stop()
    {
      // Unregisters every channel in the application domain, including client channels.
      foreach (var channel in ChannelServices.RegisteredChannels)
      {
        ChannelServices.UnregisterChannel(channel);
      }
      IsRunning = false;
    }
  }
}
