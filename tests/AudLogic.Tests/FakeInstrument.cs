// Test doubles for the instrument behind the hardware stand-in: they hold what the code sets and
// answer from it. Linked into AUDCommonCE.Tests too.
using System;
using System.Collections.Generic;
using System.Linq;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Audiometer.Calibration;

namespace AudLogic.Tests
{
    /// <summary>
    /// Stands in for the connected instrument. GetInterface hands out whatever object a test has
    /// put in Interfaces under the requested type, and Connected is a plain flag that tests flip to
    /// simulate losing the instrument.
    /// </summary>
    public class FakeHardware : IGeneralHardware
    {
        public readonly Dictionary<Type, object> Interfaces = new Dictionary<Type, object>();

        public bool Connected { get; set; } = true;

        public T GetInterface<T>()
        {
            // An unregistered type gives default(T), which is null for interfaces; code under test
            // sees that as an absent feature.
            return Interfaces.TryGetValue(typeof(T), out var found) ? (T)found : default(T);
        }

        public long Serial => 1;
        public string ProductName => "fake";
        public IMeasurement RunningMeasurement => null;
        /// <summary>
        /// The assignment is the expression's value, so Connect always returns true, whatever
        /// serial number is passed.
        /// </summary>
        public bool Connect(long serialnumber) => Connected = true;
        public void Disconnect() => Connected = false;
        /// <summary>
        /// No measurement is built: the object registered for T is returned, so repeated calls
        /// share one instance.
        /// </summary>
        public T CreateMeasurement<T>() => GetInterface<T>();
        public bool GetFeatureSupported(string name) => false;
        public event ConnectionLostDelegate ConnectionLost;
        public event ConnectionEstablishedDelegate ConnectionEstablished;
    }

    public class FakeHardwareChannel : IHardwareChannel
    {
        public OutputTransducer Output { get; set; }
        public SignalType SignalType { get; set; }
        public bool ToneSwitch { get; set; }
        public double MaxLevel { get; set; }
    }

    public class FakePulse : IPulseSettings
    {
        public PulsePresentation PulsePresentation { get; set; }
        public PulseType PulseType { get; set; }
        public int OnTime { get; set; }
        public int OffTime { get; set; }
    }

    /// <summary>
    /// Records each write so that tests can check both the values and the order of Level and
    /// ExtendedRange changes. The other properties just keep what was set.
    /// </summary>
    public class FakeVirtualChannel : IVirtualChannel
    {
        /// <summary>Every Level and ExtendedRange write, in order.</summary>
        public readonly List<string> Writes = new List<string>();
        private int level;
        private bool extendedRange;

        /// <summary>
        /// HardwareChannel1 to 3 expose these concrete fakes, so tests can read the routed Output
        /// and set MaxLevel directly.
        /// </summary>
        public FakeHardwareChannel Hw1 = new FakeHardwareChannel(), Hw2 = new FakeHardwareChannel(),
            Hw3 = new FakeHardwareChannel();
        public IHardwareChannel HardwareChannel1 => Hw1;
        public IHardwareChannel HardwareChannel2 => Hw2;
        public IHardwareChannel HardwareChannel3 => Hw3;
        public SignalType SignalType { get; set; }
        public FilterType FilterType { get; set; }
        public int Frequency { get; set; }
        /// <summary>
        /// Starts muted, so a test can tell that activating or routing the channel unmuted it.
        /// </summary>
        public bool Mute { get; set; } = true;
        public bool ToneSwitch { get; set; }
        public ToneSwitchMode ToneSwitchMode { get; set; }
        public IPulseSettings Pulse { get; } = new FakePulse();

        public int Level
        {
            get { return level; }
            // Logs the text "Level " followed by the value, for example "Level 95".
            set { level = value; Writes.Add("Level " + value); }
        }

        public bool ExtendedRange
        {
            get { return extendedRange; }
            // A bool appends as True or False, giving entries such as "ExtendedRange True".
            set { extendedRange = value; Writes.Add("ExtendedRange " + value); }
        }
    }

    /// <summary>
    /// Supported signals, outputs, calibrated frequencies and equivalent free field outputs are
    /// plain lists that each test fills. Start and Stop only flip Running.
    /// </summary>
    public class FakeAudiometer : IAudiometer
    {
        public FakeVirtualChannel Ch1 = new FakeVirtualChannel(), Ch2 = new FakeVirtualChannel();
        public List<SignalType> Signals = new List<SignalType>();
        public List<OutputTransducer> Outputs = new List<OutputTransducer>();
        public Dictionary<OutputTransducer, int[]> Frequencies = new Dictionary<OutputTransducer, int[]>();
        public List<OutputTransducer> EquivalentFreeField = new List<OutputTransducer>();

        public IVirtualChannel VirtualChannel1 => Ch1;
        public IVirtualChannel VirtualChannel2 => Ch2;
        public object Monitor1 => null;
        public object Monitor2 => null;
        public bool UseMultiFrequency { get; set; }
        public IEnumerable<SignalType> SupportedSignals => Signals;
        public IEnumerable<OutputTransducer> SupportedOutputs => Outputs;
        public bool Running { get; private set; }
        public int MeasurementId => 1;
        public Type GetInterfaceType => typeof(IAudiometer);
        public void Start() => Running = true;
        public void Stop() => Running = false;
        public void SetInputCalibration(SignalType signalType, double level) { }
        public void LoadWaveFile(string path, bool loop) { }
        public void PlayWave() { }
        public void StopWave() { }
        public event PlayBackEndedDelegate PlayBackEnded;
        public event EndMeasurementDelegate EndMeasurement;

        public IEnumerable<int> GetCalibratedFrequencies(OutputTransducer transducer, SignalType signalType, FilterType filterType)
        {
            // Only the transducer matters: signal type and filter type are ignored, and an
            // unlisted transducer has no calibrated frequencies.
            return Frequencies.TryGetValue(transducer, out var found) ? found : Enumerable.Empty<int>();
        }

        public bool GetSupportsEquivalentFreeField(OutputTransducer transducer, SignalType signalType)
        {
            // Support is decided by the transducer alone, for any signal type.
            return EquivalentFreeField.Contains(transducer);
        }
    }

    /// <summary>Transducers in Calibrated have a setup; the others have type NONE.</summary>
    public class FakeCalibration : ICalibrationSetup, IFreeFieldSetup, ITransducerSetup
    {
        public readonly List<OutputTransducer> Calibrated = new List<OutputTransducer>();
        private TransducerType type;

        /// <summary>
        /// The free field setup is this same object.
        /// </summary>
        public IFreeFieldSetup FreeFieldSetup => this;
        public uint FreeFieldConfiguration { get; set; }
        public TransducerType TransducerType => type;

        public ITransducerSetup GetTransducerSetup(OutputTransducer transducer)
        {
            // Each call returns a new instance whose own Calibrated list is empty. Only its type
            // is set: the cast value for a listed transducer, NONE otherwise. The private field
            // can be set in the initializer because this code is inside the same class.
            return new FakeCalibration { type = Calibrated.Contains(transducer) ? (TransducerType)1 : TransducerType.NONE };
        }
    }
}
