/*
 * Sets up the client side of .NET Remoting over an IPC channel and hands out proxies to objects at
 * a stored server URL. Connect registers a secured IPC channel and stores the URL. In a WPF
 * application it also hooks the dispatcher's unhandled exceptions, so a WebException or
 * SocketException on the UI thread raises ConnectionLost instead of going unhandled. Disconnect
 * unregisters every channel and removes that hook. One instance is shared through Instance, and
 * GetRemoteObject needs a URL stored by Connect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Collections;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32.SafeHandles;

namespace ZALNERO.Atlas.Adapter.Remoting
{
  // Singleton Class.
  public class IpcClientConnection
  {
    /// <summary>
    /// Created lazily on the first Instance access; the protected constructor sends other callers
    /// through Instance.
    /// </summary>
    private static IpcClientConnection clientConnection;
    private string serverAddress;
    /// <summary>
    /// A public delegate field rather than an event, so callers attach with += and can also replace
    /// or invoke it directly.
    /// </summary>
    public EventHandler ConnectionLost;

    public static IpcClientConnection Instance
    {
      get { return clientConnection ?? (clientConnection = new IpcClientConnection()); }
    }

    public bool IsConnected { get; private set; }

    
    protected IpcClientConnection()
    {
      IsConnected = false;
    }

    /// <summary>
    /// Activator.GetObject only builds a proxy for T at serverAddress. No call reaches the server
    /// until a member is used, so an unreachable server shows up on that later call. If building
    /// the proxy throws, default(T) is returned.
    /// </summary>
    public T GetRemoteObject<T>()
    {
      try
      {
        return (T) Activator.GetObject(typeof (T), serverAddress);
      }
      // ReSharper disable once EmptyGeneralCatchClause
      catch (Exception)
      {
      }

      return default(T);
    }

    public void Connect(string serverUrl, string clientGuid)
    {
      try
      {
        var clientProvider = new BinaryClientFormatterSinkProvider();
        // Full filtering lets this channel deserialize incoming object references, such as
        // MarshalByRefObject arguments passed back from the server.
        var serverProvider = new BinaryServerFormatterSinkProvider {TypeFilterLevel = TypeFilterLevel.Full};
        var properties = new Hashtable();
        // The channel name comes from the executable's file name; a process started from App.exe
        // registers a channel named App.
        properties["name"] = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
        // The channel also listens on a named pipe called portName, so each client passes its own
        // value to avoid clashing with other clients.
        properties["portName"] = clientGuid;
        properties["authorizedGroup"] = "Users";
        properties["exclusiveAddressUse"] = false;
        properties["tokenImpersonationLevel"] = TokenImpersonationLevel.Delegation;
        properties["secure"] = true;

        var clientChannel = new IpcChannel(properties, clientProvider, serverProvider);
        serverAddress = serverUrl;
        // Registered with ensureSecurity true, matching secure above. If registering throws, for
        // example because a channel with this name already exists, IsConnected stays false.
        ChannelServices.RegisterChannel(clientChannel, true);
        AssignConnectionLostEventHandler();
        IsConnected = true;
      }
      catch (Exception)
      {
        IsConnected = false;
      }
    }

    public void Connect(string server, string serviceName, string clientGuid)
    {
      var url = string.Format("ipc://{0}/{1}", server, serviceName);
      Connect(url, clientGuid);
    }

    public void Disconnect()
    {
      // Unregisters every channel in the application domain, not only the one Connect created.
      foreach (var channel in ChannelServices.RegisteredChannels)
      {
        ChannelServices.UnregisterChannel(channel);
      }


      IsConnected = false;
      RemoveConnectionLostEventHandler();
    }

    protected void AssignConnectionLostEventHandler()
    {
      // Outside a WPF Application (Application.Current is null) nothing is attached, so
      // ConnectionLost never fires.
      if (Application.Current != null)
      {
        Application.Current.DispatcherUnhandledException += CurrentDispatcherUnhandledException;
      }
    }

    protected void RemoveConnectionLostEventHandler()
    {
      if (Application.Current != null)
      {
        Application.Current.DispatcherUnhandledException -= CurrentDispatcherUnhandledException;
      }
    }

    /// <summary>
    /// Only these two exception types are marked handled; any other exception is left for other
    /// handlers.
    /// </summary>
    protected void CurrentDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      if (e.Exception is WebException)
      {
        InvokeConnectionLost();
        e.Handled = true;
      }

      if (e.Exception is SocketException)
      {
        InvokeConnectionLost();
        e.Handled = true;
      }
    }

    protected virtual void InvokeConnectionLost()
    {
      if (ConnectionLost != null)
      {
        ConnectionLost(this, new EventArgs());
      }
    }
  }
}
