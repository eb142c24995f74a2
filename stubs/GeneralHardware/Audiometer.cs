// Stand-in for GeneralHardware.dll (not served): the audiometer of an instrument, only the types and
// members that the project's code uses. A connected instrument answers these interfaces.
using System.Collections.Generic;

namespace ZALNERO.Common.GeneralHardware.Audiometer
{
    public delegate void PlayBackEndedDelegate();

    /// <summary>
    /// The signal of a channel. The short names that the remote commands use (Speech, White, ExtL,
    /// ExtR, WaveL, WaveR, Fm, Narrow) are the same signals as the long names that the replies
    /// write, so that a signal set by a command reads back under the name it was set with.
    /// </summary>
    public enum SignalType
    {
        None,
        Off,
        Silence,
        SilenceEnd,
        Tone,
        PureTone,
        WableTone,
        CombinedWarbledTone,
        FmTone,
        Fm = FmTone,
        FrequencyModulatedTone,
        MultiTone,
        NarrowBand,
        NarrowBandNoise,
        Narrow = NarrowBandNoise,
        WideBand,
        WhiteNoise,
        White = WhiteNoise,
        SpeechNoise,
        Speech = SpeechNoise,
        SpeechShapedNoise,
        PediatricNoise,
        AhaNoise,
        TENNoise,
        HighPassNoise,
        PinkNoise,
        PinkNoiseLow,
        PinkNoiseHigh,
        SSINoise,
        DynamicSignal,
        HearingAidDependent,
        RFHearingAidDependent,
        Mic,
        MicMono,
        MicLeft,
        MicRight,
        MicSynch,
        Mic3,
        TalkForward,
        CD1,
        CD2,
        ExternalLeft,
        ExtL = ExternalLeft,
        ExternalRight,
        ExtR = ExternalRight,
        Wave,
        Word,
        WaveFile,
        WaveFile1,
        WaveFile2,
        WaveFileLeft,
        WaveL = WaveFileLeft,
        WaveFileRight,
        WaveR = WaveFileRight
    }

    public enum OutputTransducer
    {
        None,
        Off,
        HpRight,
        HpLeft,
        BcForheadRight,
        BcForheadLeft,
        BcForHeadMask,
        Speaker1,
        Speaker2,
        Speaker1And2,
        FFLineRAndL,
        InsertPhoneRight,
        InsertPhoneLeft,
        InsertPhoneDuallLeftAndRight,
        HLSLeft,
        HLSRight,
        BC,
        BC_II,
        TDH,
        TDH_II,
        TDH_EAR3A,
        TDH_MASK,
        IS3,
        IS4,
        WAV_I,
        WAV_III,
        WAV_6867A,
        WAV_6867B
    }

    public enum FilterType
    {
        Linear,
        WideBand,
        Non_Linear,
        Pure,
        PureEquivalentFreeField,
        EffFilter
    }

    public enum ToneSwitchMode
    {
        CONSTANT,
        PUSH
    }

    public enum PulsePresentation
    {
        CONTINUOUS,
        PULSE_200
    }

    public enum PulseType
    {
        SQUARE
    }

    public interface IAudiometer : IMeasurement
    {
        IVirtualChannel VirtualChannel1 { get; }

        IVirtualChannel VirtualChannel2 { get; }

        /// <summary>The operator's monitor outputs; the project only touches them.</summary>
        object Monitor1 { get; }

        object Monitor2 { get; }

        bool UseMultiFrequency { get; set; }

        IEnumerable<SignalType> SupportedSignals { get; }

        IEnumerable<OutputTransducer> SupportedOutputs { get; }

        void SetInputCalibration(SignalType signalType, double level);

        IEnumerable<int> GetCalibratedFrequencies(OutputTransducer transducer, SignalType signalType, FilterType filterType);

        bool GetSupportsEquivalentFreeField(OutputTransducer transducer, SignalType signalType);

        void LoadWaveFile(string path, bool loop);

        void PlayWave();

        void StopWave();

        event PlayBackEndedDelegate PlayBackEnded;
    }

    /// <summary>
    /// One channel of the audiometer as the operator sees it, fed to up to three hardware outputs.
    /// </summary>
    public interface IVirtualChannel
    {
        IHardwareChannel HardwareChannel1 { get; }

        IHardwareChannel HardwareChannel2 { get; }

        IHardwareChannel HardwareChannel3 { get; }

        SignalType SignalType { get; set; }

        FilterType FilterType { get; set; }

        int Frequency { get; set; }

        int Level { get; set; }

        bool ExtendedRange { get; set; }

        bool Mute { get; set; }

        bool ToneSwitch { get; set; }

        ToneSwitchMode ToneSwitchMode { get; set; }

        IPulseSettings Pulse { get; }
    }

    public interface IHardwareChannel
    {
        OutputTransducer Output { get; set; }

        SignalType SignalType { get; set; }

        bool ToneSwitch { get; set; }

        double MaxLevel { get; }
    }

    public interface IPulseSettings
    {
        PulsePresentation PulsePresentation { get; set; }

        PulseType PulseType { get; set; }

        int OnTime { get; set; }

        int OffTime { get; set; }
    }
}

namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    public enum TransducerType
    {
        NONE
    }

    public interface ICalibrationSetup
    {
        IFreeFieldSetup FreeFieldSetup { get; }

        ITransducerSetup GetTransducerSetup(OutputTransducer transducer);
    }

    public interface ITransducerSetup
    {
        TransducerType TransducerType { get; }
    }

    public interface IFreeFieldSetup
    {
        /// <summary>The speaker count is in the low 16 bits.</summary>
        uint FreeFieldConfiguration { get; }
    }
}
