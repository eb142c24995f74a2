using System;
using System.Reflection;
using System.Threading;
using Xunit;

namespace KillInstrumentService.Tests
{
    public class KillInstrumentServiceTests
    {
        private const string EventName = "Global\\TerminateInstrumentService";

        private static void RunMain()
        {
            var program = Assembly.Load("KillInstrumentService").GetType("KillInstrumentService.Program", true);
            program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        [Fact]
        public void MainSignalsTheInstrumentServiceEvent()
        {
            using (var ewh = new EventWaitHandle(false, EventResetMode.ManualReset, EventName))
            {
                RunMain();
                Assert.True(ewh.WaitOne(0));
            }
        }
    }
}
