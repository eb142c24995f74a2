// The remote framework as the instrument service joins it: a device source holding a connected
// audiometer (the hardware stand-in with the test doubles of AudLogic.Tests), its DeviceManager
// prepared and in PC control, and the facade over a command schema written here. Events are
// collected as the service's subscriptions would get them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using AudLogic.Tests;
using CommonInterfaceDefs.SpiritII;
using IXTADOR.RemoteAudFramework.Events;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using Ixtador.Spirit.ClinicInformation.Interface;
using Microsoft.Practices.Prism.PubSubEvents;
using ValbeLia.ClientIdData;
using ValbeLia.Instruments.Common;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using Xunit;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Audiometer.Calibration;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.HardwareCalibration;

namespace IXTADOR.RemoteAudFramework.Tests
{
    /// <summary>The instrument's remote audiometry session: patient data, CD levels and its log.</summary>
    public class FakeRemoteAud : IIxtadorRemoteAudiometry
    {
        /// <summary>
        /// WriteLog appends every message here in order, so a test can read back what a command
        /// sent to the device log.
        /// </summary>
        public readonly List<string> Log = new List<string>();
        /// <summary>
        /// GetCdCalibrationLevel looks a name up here and returns -1 when it is absent, so an empty
        /// dictionary answers -1 for every name.
        /// </summary>
        public readonly Dictionary<string, double> CdLevels = new Dictionary<string, double>();
        /// <summary>
        /// UpdateSessionData sets this and ClearSession nulls it; GetSessionData hands it out only
        /// for slot 1 and returns null for any other slot.
        /// </summary>
        public string Patient;

        public Guid SessionID => Guid.Empty;
        public bool CheckFeatureLicense(string feature) => false;
        public string GetSessionData(int slot) => slot == 1 ? Patient : null;
        public void UpdateSessionData(string data) => Patient = data;
        public int UpdateRemoteAudData(string data) => 0;
        public void ClearSession() => Patient = null;
        /// <summary>
        /// Returns the same Schema constant the facade is built from, so what the instrument
        /// reports and what the facade validates against always agree.
        /// </summary>
        public string GetCommandSchema() => RemoteInstrument.Schema;
        public string GetDataSchema() => null;
        public double GetCdCalibrationLevel(string cd) => CdLevels.TryGetValue(cd, out var level) ? level : -1;
        public void WriteLog(string message) => Log.Add(message);
    }

    /// <summary>
    /// One object answers for PC control mode, calibration information and secure communication.
    /// The constructor registers it under two interface keys and also sets it on the device source.
    /// It starts in UserControlled, and its secure-communication calls only record the enabled flag
    /// and return null data.
    /// </summary>
    public class FakeControl : IPcControlMode, ICalibrationInformation, IIxtadorSecureCommunication
    {
        public PcControlMode PcControlMode { get; set; } = PcControlMode.UserControlled;
        public DateTime LastCalibrationDate => new DateTime(2024, 3, 1);
        public DateTime NextCalibrationDate => new DateTime(2025, 3, 1);
        public bool IsSecureCommEnabled { get; set; }
        public byte[] EncryptedMessageKey => null;
        public byte[] EncryptedMessageIV => null;
        public void InitSecureCommunications(byte[] modulus, byte[] exponent) { }
        public byte[] TestRsaEncryption(string value) => null;
        public string TestAesEncryption(string value) => null;
        public void SecureCommEnabled(bool enabled) => IsSecureCommEnabled = enabled;
        public byte[] GetEncryptedFile(string path) => null;
        public event Action<bool> SecureCommStateChange;
    }

    /// <summary>
    /// Builds the whole chain once per instance: hardware interfaces, then a device source, then a
    /// prepared DeviceManager in PC control, then the facade. Tests queue commands with Queue or
    /// Run and read the published results through StateOf and Reply. Dispose stops the facade, so
    /// the instance belongs in a using block.
    /// </summary>
    public sealed class RemoteInstrument : IDisposable
    {
        /// <summary>The command schema the instrument hands out.</summary>
        public const string Schema = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>
  <xs:complexType name='channel'>
    <xs:all>
      <xs:element name='Transducer' minOccurs='0'><xs:complexType>
        <xs:attribute name='type' type='xs:string'/><xs:attribute name='routing' type='xs:string'/></xs:complexType></xs:element>
      <xs:element name='Signal' minOccurs='0'><xs:complexType><xs:attribute name='type' type='xs:string'/></xs:complexType></xs:element>
      <xs:element name='FrequencySignal' minOccurs='0'><xs:complexType>
        <xs:attribute name='type' type='xs:string'/><xs:attribute name='frequency' type='xs:int'/></xs:complexType></xs:element>
    </xs:all>
    <xs:attribute name='level' type='xs:int'/>
    <xs:attribute name='present' type='xs:boolean'/>
  </xs:complexType>
  <xs:element name='Command'>
    <xs:complexType>
      <xs:choice maxOccurs='unbounded'>
        <xs:element name='Channel1' type='channel'/>
        <xs:element name='Channel2' type='channel'/>
        <xs:element name='WaveFile'><xs:complexType><xs:attribute name='cd' type='xs:string'/>
          <xs:attribute name='wordList' type='xs:string'/><xs:attribute name='word' type='xs:string'/></xs:complexType></xs:element>
        <xs:element name='Patient'><xs:complexType><xs:sequence>
          <xs:any processContents='skip' minOccurs='0' maxOccurs='unbounded'/></xs:sequence></xs:complexType></xs:element>
        <xs:element name='Setting'><xs:complexType><xs:attribute name='name' type='xs:string' use='required'/>
          <xs:attribute name='value' type='xs:string' use='required'/></xs:complexType></xs:element>
        <xs:element name='SpeechFilter'><xs:complexType><xs:attribute name='AllowEFF' type='xs:boolean'/></xs:complexType></xs:element>
        <xs:element name='Delay'><xs:complexType><xs:attribute name='time' type='xs:int'/></xs:complexType></xs:element>
        <xs:element name='Query'><xs:complexType><xs:attribute name='type' type='xs:string'/></xs:complexType></xs:element>
        <xs:element name='SpeakerLeftRight'><xs:complexType><xs:attribute name='channel1' type='xs:string'/>
          <xs:attribute name='channel2' type='xs:string'/></xs:complexType></xs:element>
        <xs:element name='WriteToDeviceLog' type='xs:string'/>
      </xs:choice>
      <xs:attribute name='id' type='xs:int' use='required'/>
    </xs:complexType>
  </xs:element>
</xs:schema>";

        /// <summary>
        /// Hardware.Interfaces maps an interface type to the object that answers it. The other
        /// objects below are registered in it, so a test can set them up and inspect them through
        /// these fields.
        /// </summary>
        public readonly FakeHardware Hardware = new FakeHardware();
        public readonly FakeAudiometer Audiometer = new FakeAudiometer();
        public readonly FakeCalibration Calibration = new FakeCalibration();
        public readonly FakeRemoteAud RemoteAud = new FakeRemoteAud();
        public readonly FakeControl Control = new FakeControl();
        /// <summary>
        /// Each CommandExecutedStatusEvent lands here as (command id, state). The queue is FIFO, so
        /// StateOf reads them in publish order.
        /// </summary>
        public readonly BlockingCollection<Tuple<int, int>> States = new BlockingCollection<Tuple<int, int>>();
        /// <summary>
        /// Each query reply lands here as (command id, reply XML, code). Reply expects the code to
        /// be 0.
        /// </summary>
        public readonly BlockingCollection<Tuple<int, string, int>> Replies = new BlockingCollection<Tuple<int, string, int>>();
        public readonly SpiritDeviceSource Source;
        public readonly DeviceManager Manager;
        public readonly RemoteAudiometryFacade Facade;

        /// <summary>
        /// The order matters. The interfaces must be in Hardware before the source is made from it,
        /// the manager must be prepared before PC control is set, and the subscriptions must exist
        /// before the facade that publishes the events.
        /// </summary>
        public RemoteInstrument(int instrument = Instrument.AudioStarPro)
        {
            Hardware.Interfaces[typeof(IAudiometer)] = Audiometer;
            Hardware.Interfaces[typeof(ICalibrationSetup)] = Calibration;
            Hardware.Interfaces[typeof(IIxtadorRemoteAudiometry)] = RemoteAud;
            // The same Control object is registered under both interface keys, so its PC control
            // mode and its calibration information come from one instance.
            Hardware.Interfaces[typeof(IPcControlMode)] = Control;
            Hardware.Interfaces[typeof(ICalibrationInformation)] = Control;
            // The phones (TDH with its masking socket) and the mastoid bone are calibrated from 125
            // to 8000 Hz.
            foreach (var output in new[] { OutputTransducer.TDH, OutputTransducer.TDH_MASK, OutputTransducer.BC })
            {
                // Every output gets the same treatment: it is listed as an audiometer output,
                // marked calibrated, and given the same seven frequencies.
                Audiometer.Outputs.Add(output);
                Calibration.Calibrated.Add(output);
                Audiometer.Frequencies[output] = new[] { 125, 250, 500, 1000, 2000, 4000, 8000 };
            }
            foreach (var channel in new[] { Audiometer.Ch1, Audiometer.Ch2 })
            {
                // Both channels get the same Hw1.MaxLevel of 110.
                channel.Hw1.MaxLevel = 110;
            }

            Source = ConnectedSource(instrument);
            Source.IxtadorSecureCommunication = Control;
            // Each instance uses a fresh client Guid, so two RemoteInstruments never share a
            // client identity.
            Manager = new DeviceManager(Source, new ClientIdentifyingData(Guid.NewGuid()));
            // The assert runs inside the constructor. If PrepareDevice returns anything but NoErr,
            // the constructor throws and the test fails before it begins.
            Assert.Equal(PrepareConnectErrors.NoErr, Manager.PrepareDevice());
            Manager.SetPcControlMode = true;

            var events = new EventAggregator();
            // The Add method groups are subscribed directly, so every published payload is queued
            // as it arrives with no filtering.
            events.GetEvent<CommandExecutedStatusEvent>().Subscribe(States.Add);
            events.GetEvent<CommandQueryReturnExecuted>().Subscribe(Replies.Add);
            // The schema comes from RemoteAud rather than the constant directly, so it is the same
            // path the instrument uses.
            Facade = new RemoteAudiometryFacade(RemoteAud.GetCommandSchema(), events, Manager, true);
        }

        /// <summary>
        /// A device source as a USB connection leaves it. The connection itself (USB watcher, WinUSB)
        /// does not run here, so the source gets its instrument id and hardware without it.
        /// </summary>
        private SpiritDeviceSource ConnectedSource(int instrument)
        {
            // GetUninitializedObject runs no constructor, so every field of the source starts at
            // its default. Only the two fields set below are filled in.
            var source = (SpiritDeviceSource)FormatterServices.GetUninitializedObject(typeof(SpiritDeviceSource));
            var information = new DeviceInformation(instrument) { IsEnabled = true };
            // The DeviceInformation property is written through its private field, because no
            // constructor ran to set it.
            typeof(DeviceSource).GetField("<DeviceInformation>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(source, information);
            typeof(SpiritDeviceSource).GetField("spiritHardware", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(source, Hardware);
            return source;
        }

        /// <summary>Queues a command; its answer from the facade.</summary>
        public int Queue(int id, string body)
        {
            // The id goes into the required id attribute and the body is inserted as raw XML. The
            // body must therefore be a well-formed fragment, or XDocument.Parse throws before
            // anything is queued. For example, Queue(3, "<Delay time='10'/>") parses "<Command
            // id='3'><Delay time='10'/></Command>".
            return Facade.QueueCommand(XDocument.Parse($"<Command id='{id}'>{body}</Command>"));
        }

        /// <summary>The next published state, which must be for the command with this id.</summary>
        public int StateOf(int id)
        {
            // Waits up to 10000 ms for the next state. Because it takes the oldest one and checks
            // its id, states must be read in the same order the commands were queued.
            Assert.True(States.TryTake(out var state, 10000), $"no state for command {id}");
            Assert.Equal(id, state.Item1);
            return state.Item2;
        }

        /// <summary>Queues a command and waits for its state.</summary>
        public int Run(int id, string body)
        {
            // A nonzero answer from QueueCommand fails here, so a rejected command never waits for
            // a state.
            Assert.Equal(0, Queue(id, body));
            var state = StateOf(id);
            if (state != 0)
            {
                // The queue reports a failure first and then drops what is queued behind it, so
                // the next command waits until that is done.
                System.Threading.Thread.Sleep(100);
            }
            return state;
        }

        /// <summary>
        /// Takes the next query reply within 10000 ms, checks that it belongs to this command and
        /// carries code 0, and returns its text parsed as an element.
        /// </summary>
        public XElement Reply(int id)
        {
            Assert.True(Replies.TryTake(out var reply, 10000), $"no reply for command {id}");
            Assert.Equal(id, reply.Item1);
            Assert.Equal(0, reply.Item3);
            return XElement.Parse(reply.Item2);
        }

        public void Dispose()
        {
            Facade.Stop();
        }
    }
}
