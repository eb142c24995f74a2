/*
 * Registers a .NET Remoting IPC channel under the fixed port name so other processes on this
 * machine can reach the application. The private constructor does the registration. The static
 * Activate and Deactivate keep at most one instance alive, and Dispose unregisters the channel. A
 * second Activate while one is already active does nothing.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;

namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation
{
    public class IpcServer : IDisposable
    {
        private static IpcServer instance;

        public const string ServerMoniker = "IxtadorSuite";

        private IpcChannel ipcChannel;

        private IpcServer()
        {
            IDictionary ipcChannelParameters = new Hashtable();
            ipcChannelParameters["name"] = string.Empty;
            ipcChannelParameters["portName"] = IpcServer.ServerMoniker;
            // Only the Windows account running this process is authorized to connect to the
            // channel.
            ipcChannelParameters["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;

            var clientFormatterSinkProvider = new BinaryClientFormatterSinkProvider();
            var serverFormatterSinkProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };

            ipcChannel = new IpcChannel(ipcChannelParameters, clientFormatterSinkProvider, serverFormatterSinkProvider);
            ChannelServices.RegisterChannel(ipcChannel, false);
        }

        public void Dispose()
        {
            if (ipcChannel == null)
            {
                return;
            }

            ChannelServices.UnregisterChannel(ipcChannel);
            // Clearing the field makes a repeated Dispose return early instead of unregistering
            // the channel twice.
            ipcChannel = null;
        }

        public static void Activate()
        {
            if (IpcServer.instance != null)
            {
                return;
            }

            IpcServer.instance = new IpcServer();
        }

        public static void Deactivate()
        {
            if (IpcServer.instance == null)
            {
                return;
            }

            IpcServer.instance.Dispose();
            // Clearing the instance lets a later Activate register a fresh channel.
            IpcServer.instance = null;
        }
    }
}
