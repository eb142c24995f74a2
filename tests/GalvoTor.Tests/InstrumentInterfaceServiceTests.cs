using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using CommonInterfaceDefs.SpiritII;
using CommonInterfaceDefs.SpiritII.Old;
using ValbeLia.GalvoTor.GUI;
using ValbeLia.GalvoTor.PublicInterface;
using ValbeLia.Instruments.Common;
using ValbeLia.PublicInterface;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using TestSupport;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using Xunit;

namespace GalvoTor.Tests
{
    /// <summary>
    /// The instrument service's registry of clients and its delivery of sessions, called as the
    /// clients' WCF calls reach it. The instruments are device sources whose device ends are the
    /// test's: no USB instrument is attached here.
    /// </summary>
    public class InstrumentInterfaceServiceTests : IDisposable
    {
        private static readonly XNamespace Ns = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";

        private readonly DeviceEnd shelbyDevice = new DeviceEnd();
        private readonly DeviceEnd roadRunnerDevice = new DeviceEnd();
        private readonly SpiritDeviceSource shelby;
        private readonly SpiritDeviceSource roadRunner;
        private readonly InstrumentInterfaceService service;
        private readonly bool isHosted;

        static InstrumentInterfaceServiceTests() => MonoWpfTypes.Register();

        public InstrumentInterfaceServiceTests()
        {
            shelby = Source(IxtadorInstrumentType.Shelby, shelbyDevice);
            roadRunner = Source(IxtadorInstrumentType.RoadRunner, roadRunnerDevice);
            try
            {
                service = new InstrumentInterfaceService(new List<SpiritDeviceSource> { shelby, roadRunner });
                isHosted = true;
            }
            catch (NotImplementedException)
            {
                // Mono has no NetNamedPipeBinding(configurationName): the constructor stops at the
                // host, after it has wired the device sources, so the service is taken from them.
                var handler = (Action<RegisteredClientsEventArg>)typeof(SpiritDeviceSource).GetField("WantRegisteredClients", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shelby);
                service = (InstrumentInterfaceService)handler.Target;
            }
        }

        public void Dispose()
        {
            if (isHosted)
            {
                service.Close();
            }
        }

        /// <summary>
        /// A connected instrument's source, its transfer and file interfaces the device's. The
        /// source's constructor starts a USB arrival watcher on a Windows message window (user32),
        /// which this machine lacks, so the source is made without running it.
        /// </summary>
        private static SpiritDeviceSource Source(IxtadorInstrumentType instrument, DeviceEnd device)
        {
            var fields = BindingFlags.Instance | BindingFlags.NonPublic;
            var source = (SpiritDeviceSource)FormatterServices.GetUninitializedObject(typeof(SpiritDeviceSource));
            typeof(DeviceSource).GetField("<DeviceInformation>k__BackingField", fields).SetValue(source, new DeviceInformation((int)instrument) { IsEnabled = true });
            typeof(SpiritDeviceSource).GetField("ixtadorDataTransfer", fields).SetValue(source, device);
            typeof(SpiritDeviceSource).GetField("ixtadorFileHandler", fields).SetValue(source, device);
            typeof(SpiritDeviceSource).GetField("transferDirectory", fields).SetValue(source, "Transfer");
            return source;
        }

        /// <summary>
        /// The device offers the source a session: the answer tells whether a client will take it.
        /// </summary>
        private static PcSessionTransferResponses Offer(SpiritDeviceSource source, DeviceEnd device)
        {
            typeof(SpiritDeviceSource).GetMethod("OnDeviceRequestSessionTransfer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(source, new object[] { "offered" });
            return (PcSessionTransferResponses)device.Response;
        }

        [Fact]
        public void TheDeviceHandsOnASessionOnlyWhileAClientOfItOrOfItsFirstGenerationIsRegistered()
        {
            var client = Guid.NewGuid();
            var oldClient = Guid.NewGuid();
            Assert.Equal(PcSessionTransferResponses.SessionTransferPcBusy, Offer(shelby, shelbyDevice));

            service.RegisterEx(client, (int)LanmeDex.AudioStarPro_2);
            Assert.Equal(PcSessionTransferResponses.SessionTransferPcOk, Offer(shelby, shelbyDevice));

            service.UnregisterInstrumentEx(client, (int)LanmeDex.AudioStarPro_2);
            Assert.Equal(PcSessionTransferResponses.SessionTransferPcBusy, Offer(shelby, shelbyDevice));

            service.RegisterEx(oldClient, (int)LanmeDex.AudioStarPro);
            Assert.Equal(PcSessionTransferResponses.SessionTransferPcOk, Offer(shelby, shelbyDevice));

            service.Unregister(oldClient);
            Assert.Equal(PcSessionTransferResponses.SessionTransferPcBusy, Offer(shelby, shelbyDevice));
        }

        [Fact]
        public void AnOldTympStarClientGetsTheSecondGenerationSessionWithoutWidebandDataAndWithADateOfBirth()
        {
            roadRunnerDevice.Session = new XElement(Ns + "Client",
                new XElement(Ns + "FirstName", "Jane"),
                new XElement(Ns + "DateOfBirth", ""),
                new XElement(Ns + "Session",
                    new XElement(Ns + "TestDataSet",
                        new XElement(Ns + "TympanometryDataSet", new XElement(Ns + "TympanometryDataGroup")),
                        new XElement(Ns + "WbTympDataSet", new XElement(Ns + "WbNorms")))));

            var session = XElement.Parse(service.GetDataEx((int)LanmeDex.TympStarPro));

            Assert.Equal("0001-01-01", session.Element(Ns + "DateOfBirth")?.Value);
            var testDataSet = session.Element(Ns + "Session")?.Element(Ns + "TestDataSet");
            Assert.NotNull(testDataSet?.Element(Ns + "TympanometryDataSet"));
            Assert.Null(testDataSet.Element(Ns + "WbTympDataSet"));
            Assert.Equal(string.Empty, service.GetDataEx((int)LanmeDex.AudioStarPro));

            // A session without wideband data gets its date of birth too.
            roadRunnerDevice.Session.Descendants(Ns + "WbTympDataSet").Remove();
            roadRunnerDevice.Session.Element(Ns + "DateOfBirth").Value = "";
            session = XElement.Parse(service.GetDataEx((int)LanmeDex.TympStarPro));
            Assert.Equal("0001-01-01", session.Element(Ns + "DateOfBirth")?.Value);
        }

        [Fact]
        public void ADeviceWhoseFilesCannotBeListedIsSetBackToNormalControl()
        {
            // The device exports no diagnostics, so listing its files fails.
            var hardware = new Hardware();
            typeof(SpiritDeviceSource).GetField("spiritHardware", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(shelby, hardware);
            var logFiles = new LogFilesViewModel(new List<SpiritDeviceSource> { shelby });

            typeof(LogFilesViewModel).GetMethod("FilesFromDeviceTask", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(logFiles, new object[] { "Logs.zip" });

            Assert.Equal("Override, Normal", string.Join(", ", hardware.Modes));
        }

        /// <summary>
        /// An instrument that answers only for its PC control mode and records each mode set.
        /// </summary>
        private sealed class Hardware : IGeneralHardware, IPcControlMode
        {
            public List<PcControlMode> Modes { get; } = new List<PcControlMode>();
            public PcControlMode PcControlMode { get => Modes.LastOrDefault(); set => Modes.Add(value); }
            public long Serial => 1;
            public bool Connected => true;
            public string ProductName => "Shelby";
            public IMeasurement RunningMeasurement => null;
            public bool Connect(long serialnumber) => true;
            public void Disconnect() { }
            public T CreateMeasurement<T>() => default(T);
            public T GetInterface<T>() => this is T answer ? answer : default(T);
            public bool GetFeatureSupported(string name) => false;
            public event ConnectionLostDelegate ConnectionLost;
        }

        /// <summary>
        /// The instrument's side of a session transfer: it holds one session file and records the
        /// answer to its offers.
        /// </summary>
        private sealed class DeviceEnd : IIxtadorDataTransfer, IIxtadorFileHandler
        {
            public XElement Session { get; set; }

            public int Response { get; private set; } = -1;

            public event Action<string> DeviceRequestSessionTransfer;

            public string GetSessionTransferDirectory() => "Transfer";

            public int PcRequestSessionTransfer(ref string sessionGuid)
            {
                sessionGuid = "requested";
                return Session == null ? 1 : (int)PcRequestSessionTransferErrors.PcSessionTransferPcOk;
            }

            /// <summary>
            /// Records the answer and reports itself busy, so no file is fetched after an offer.
            /// </summary>
            public int PcSessionTransferResponse(int response, string sessionGuid)
            {
                Response = response;
                return (int)XPcSessionTransferErrors.XSessionTransferPcAlreadyProcessing;
            }

            public void PcTransferComplete(string sessionGuid)
            {
            }

            public int GetFileSize(string path) => Bytes().Length;

            public byte[] GetFile(string path, int start) => Bytes().Skip(start).ToArray();

            private byte[] Bytes() => Encoding.UTF8.GetBytes(Session?.ToString() ?? string.Empty);
        }
    }
}
