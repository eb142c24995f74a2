using System;
using System.Collections.Concurrent;
using System.IO;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.Tests.Shared;
using Xunit;

namespace ValbeLia.Instruments.Tympanometers.Tests
{
    public class AutoRepeatClientTests
    {
        /// <summary>
        /// The locator's probe of a port: the patient name query goes out, and any record the
        /// instrument answers with, here the name it holds, is an output message.
        /// </summary>
        [Fact]
        public void ThePatientNameQueryIsAnsweredWithAnOutputMessage()
        {
            var port = new SerialPortStream();
            using (var client = new AutoRepeatClient(port))
            {
                var received = new BlockingCollection<IMessage>();
                client.MessageReceivedEvent += received.Add;

                client.SendMessage(new PatientNameInputMessage(Request.Query));
                Assert.Equal("|1021" + new string(' ', 45) + "\r\n", port.WaitForWritten(text => text.Length > 0));

                port.Deliver(TympStarTympanometerTests.Frame("9" + "01" + "Jane Doe".PadRight(45)));
                Assert.True(received.TryTake(out var reply, TimeSpan.FromSeconds(15)));
                Assert.IsAssignableFrom<IOutputMessage>(reply);
            }
        }

        [Fact]
        public void TheFiftyPercentDecayTimeTellsNotAvailableFromAnInstrumentError()
        {
            var encoder = new FiftyPercentDecayTimeEncoder();

            Assert.Equal(-1, encoder.Decode(new StringReader("   NA")));
            Assert.Equal(int.MinValue, encoder.Decode(new StringReader("ERROR")));
            Assert.Null(encoder.Decode(new StringReader("-----")));
        }
    }
}
