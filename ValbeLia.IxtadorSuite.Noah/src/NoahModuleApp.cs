using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Threading;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Automation;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation;
using ValbeLia.IxtadorSuiteCore.ExportImport;
using NLog;

namespace ValbeLia.IxtadorSuite.Noah
{
    /// <summary>
    /// The module's program, the one its Noah registration names. With -register or -unregister it
    /// registers the module with Noah or removes it. Launched by Noah, it connects a NoahBridge, then
    /// prints the suite's default report when Noah asks it to print; otherwise it starts the suite in
    /// noah mode and hands it the bridge over the suite's IPC channel, again for each patient that
    /// Noah switches to, until Noah or the suite ends the connection.
    /// </summary>
    public static class NoahModuleApp
    {
        private const string RegisterOption = "register";
        private const string UnRegisterOption = "unregister";
        private const string SuiteProgram = "IxtadorSuite.exe";
        private const string SuiteNoahOption = "-noah";
        private const string SuitePublicDataOnlyOption = "-publicDataOnly";
        private static readonly TimeSpan SuiteStartTimeout = TimeSpan.FromMinutes(2);
        private static readonly TimeSpan RetryInterval = TimeSpan.FromMilliseconds(500);

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        [STAThread]
        public static int Main(string[] args)
        {
            var arguments = new List<string>(args);
            if (CommandLineUtil.FindOption(UnRegisterOption, arguments))
            {
                NoahBridge.UnRegister();
                return 0;
            }

            if (CommandLineUtil.FindOption(RegisterOption, arguments))
            {
                NoahBridge.Register();
                return 0;
            }

            var bridge = NoahBridge.GetNoahBridge();
            var print = bridge != null && bridge.ModuleStartedToPrint();
            if (bridge == null || !bridge.Activate(print))
            {
                return 1;
            }

            if (print)
            {
                new NoahReportBuilder(bridge).ReportManager?.PrintDefaultReport();
                bridge.Deactivate();
                return 0;
            }

            RegisterCallbackChannel();
            var suite = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SuiteProgram),
                                      NoahBridge.PublicDataOnlyMode ? SuiteNoahOption + " " + SuitePublicDataOnlyOption : SuiteNoahOption);
            var registerNoah = (IRegisterNoah)Activator.GetObject(
                typeof(IRegisterNoah), "ipc://" + IpcServer.ServerMoniker + "/" + RegisterNoahService.ServiceMoniker);
            return Serve(bridge, suite, registerNoah) ? 0 : 1;
        }

        /// <summary>
        /// Hands each connected bridge to the suite and waits until Noah deactivates it, the suite
        /// exits or Noah switches the patient, which connects the next bridge. False when the suite
        /// did not take a bridge.
        /// </summary>
        private static bool Serve(NoahBridge bridge, Process suite, IRegisterNoah registerNoah)
        {
            using (var ended = new AutoResetEvent(false))
            {
                var patientSwitched = false;
                System.Action onDeactivated = () => ended.Set();
                System.Action onPatientChanged = () =>
                {
                    patientSwitched = true;
                    ended.Set();
                };
                suite.EnableRaisingEvents = true;
                suite.Exited += (sender, e) => ended.Set();

                for (; bridge != null; bridge = NextBridge(patientSwitched))
                {
                    patientSwitched = false;
                    bridge.DeactivatedEvent += onDeactivated;
                    bridge.ChangePatientEvent += onPatientChanged;
                    if (!TryRegister(registerNoah, bridge, suite))
                    {
                        bridge.Deactivate();
                        return false;
                    }

                    ended.WaitOne();
                    bridge.DeactivatedEvent -= onDeactivated;
                    bridge.ChangePatientEvent -= onPatientChanged;
                    if (suite.HasExited)
                    {
                        bridge.Deactivate();
                        break;
                    }

                    TryUnRegister(registerNoah, bridge);
                }
                return true;
            }
        }

        /// <summary>After a patient switch, a bridge connected to the new patient; else none.</summary>
        private static NoahBridge NextBridge(bool patientSwitched)
        {
            var bridge = patientSwitched ? NoahBridge.GetNoahBridge() : null;
            return bridge != null && bridge.Activate() ? bridge : null;
        }

        /// <summary>
        /// The suite opens its channel once it has started, so the bridge is offered until the suite
        /// takes it, exits or fails to start in time.
        /// </summary>
        private static bool TryRegister(IRegisterNoah registerNoah, NoahBridge bridge, Process suite)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!suite.HasExited && stopwatch.Elapsed < SuiteStartTimeout)
            {
                try
                {
                    registerNoah.Register(bridge);
                    return true;
                }
                catch (Exception ex) when (ex is RemotingException || ex is IOException)
                {
                    Logger.Debug("The suite does not take the bridge yet: " + ex.Message);
                    Thread.Sleep(RetryInterval);
                }
            }

            Logger.Error("The suite did not take the Noah bridge.");
            return false;
        }

        private static void TryUnRegister(IRegisterNoah registerNoah, NoahBridge bridge)
        {
            try
            {
                registerNoah.UnRegister(bridge);
            }
            catch (Exception ex) when (ex is RemotingException || ex is IOException)
            {
                Logger.Warn("The suite could not release the bridge: " + ex.Message);
            }
        }

        /// <summary>
        /// The suite calls the bridge back, and hands it its patient listener, over a channel of this
        /// process.
        /// </summary>
        private static void RegisterCallbackChannel()
        {
            IDictionary channelParameters = new Hashtable();
            channelParameters["name"] = string.Empty;
            channelParameters["portName"] = IpcServer.ServerMoniker + ".Noah." + Process.GetCurrentProcess().Id;
            channelParameters["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
            var serverFormatterSinkProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            ChannelServices.RegisterChannel(
                new IpcChannel(channelParameters, new BinaryClientFormatterSinkProvider(), serverFormatterSinkProvider), false);
        }
    }
}
