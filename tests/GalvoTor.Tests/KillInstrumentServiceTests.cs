using System;
using System.IO;
using System.Reflection;
using System.Threading;
using TestSupport;
using ValbeLia.GalvoTor.Settings;
using Xunit;

namespace GalvoTor.Tests
{
    /// <summary>
    /// KillInstrumentService.exe sets the named event that the instrument service's start waits on,
    /// and the service's waiter then runs its shutdown, which first saves the configuration. Both
    /// programs run here in one process (named events are not shared between processes on Mono).
    /// The service's start class names its WPF windows, commands and icons, which Mono lacks: it
    /// runs in an application domain of its own, where those types are empty stand-ins.
    /// </summary>
    public class KillInstrumentServiceTests
    {
        private const BindingFlags Private = BindingFlags.Static | BindingFlags.NonPublic;

        [Fact]
        public void KillInstrumentServiceSetsTheEventAndTheServiceRunsItsShutdown()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var domain = AppDomain.CreateDomain("GalvoTor", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("path", path);
                domain.DoCallBack(StopTheServiceWithKillInstrumentService);

                Assert.False((bool)domain.GetData("savedBeforeKill"));
                Assert.True(File.Exists(path));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(path);
            }
        }

        private static void StopTheServiceWithKillInstrumentService()
        {
            MonoWpfTypes.Register();
            var path = (string)AppDomain.CurrentDomain.GetData("path");
            var program = typeof(Configuration).Assembly.GetType("ValbeLia.GalvoTor.Program", true);
            program.GetField("configurationPath", Private).SetValue(null, path);

            // The shutdown ends with Application.Exit, which needs a display on Mono; what the
            // waiter throws after the configuration is saved stays in this context.
            SynchronizationContext.SetSynchronizationContext(new QuietContext());
            program.GetMethod("InitTerminateWaitHandle", Private).Invoke(null, null);
            SynchronizationContext.SetSynchronizationContext(null);
            AppDomain.CurrentDomain.SetData("savedBeforeKill", File.Exists(path));

            Assembly.Load("KillInstrumentService").GetType("KillInstrumentService.Program", true).GetMethod("Main", Private).Invoke(null, null);
            for (var i = 0; i < 100 && !File.Exists(path); i++)
            {
                Thread.Sleep(100);
            }
        }

        private sealed class QuietContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) =>
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception)
                    {
                    }
                });
        }

    }
}
