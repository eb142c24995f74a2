/*
 * Drives TestLogicBase through a minimal subclass against FakeHardware, FakeAudiometer and
 * FakeCalibration, and asserts on what the logic writes into the fakes. The constructor already
 * configures the audiometer, and Activate starts it and writes the channel state. Property setters
 * on the logic then route outputs, levels, filters, pulses and tone switches through the virtual
 * channels, even before activation. xUnit builds a new instance of this class for each test, so
 * every test starts from fresh fakes with maximum levels of 110 and 120 and the calibration
 * registered. Queries such as AvailebelSignals read the fake lists when called and offer nothing
 * while the hardware is disconnected.
 */
using System;
using System.Linq;
using AUDCommonCE.Enums;
using IXTADOR.Common;
using Xunit;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Audiometer.Calibration;
using Transducer = IXTADOR.Spirit.Audiometer.Enums.Transducer;

namespace AudLogic.Tests
{
    public class TestLogicBaseTests
    {
        /// <summary>The smallest subclass: the maximum level of a channel is that of its first output.</summary>
        private class Logic : TestLogicBase
        {
            public Logic(FakeHardware hardware, FakeAudiometer aud) : base(hardware, aud)
            {
            }

            protected override void UpdateMaxIntensities(Channel channel)
            {
                // A request for Channel.Both enters both branches. The double MaxLevel is
                // truncated to int.
                if (channel == Channel.Channel1 || channel == Channel.Both)
                    maxIntensityChannel1 = (int)audiometer.VirtualChannel1.HardwareChannel1.MaxLevel;
                if (channel == Channel.Channel2 || channel == Channel.Both)
                    maxIntensityChannel2 = (int)audiometer.VirtualChannel2.HardwareChannel1.MaxLevel;
            }
        }

        private readonly FakeHardware hardware = new FakeHardware();
        private readonly FakeAudiometer aud = new FakeAudiometer();
        private readonly FakeCalibration calibration = new FakeCalibration();

        public TestLogicBaseTests()
        {
            // Registered so the logic can look up transducer setups through GetInterface, which
            // would otherwise return null.
            hardware.Interfaces[typeof(ICalibrationSetup)] = calibration;
            // These maxima feed UpdateMaxIntensities and become the clamping ceilings used by the
            // tests.
            aud.Ch1.Hw1.MaxLevel = 110;
            aud.Ch2.Hw1.MaxLevel = 120;
        }

        [Fact]
        public void ActivateStartsTheAudiometerAndARunningOutputChangeRoutesTheHardware()
        {
            var logic = new Logic(hardware, aud);
            // The constructor already enables multi-frequency and sets channel 2 to narrow-band
            // noise, before Activate is called.
            Assert.True(aud.UseMultiFrequency);
            Assert.Equal(SignalType.NarrowBandNoise, aud.Ch2.SignalType);

            logic.Activate();

            Assert.True(aud.Running);
            // Activate sets channel 1 to 1000 Hz, switches its second hardware output off and
            // unmutes it.
            Assert.Equal(1000, aud.Ch1.Frequency);
            Assert.Equal(OutputTransducer.Off, aud.Ch1.Hw2.Output);
            Assert.False(aud.Ch1.Mute);

            logic.OutputChannel1 = OutputChannel.B;
            // Changing the output while running routes the first hardware channel at once and
            // keeps the channel unmuted.
            Assert.Equal(OutputTransducer.TDH, aud.Ch1.Hw1.Output);
            Assert.False(aud.Ch1.Mute);

            logic.IntensityChannel2 = 115;
            logic.RequestDeactivate();
            Assert.False(aud.Running);
            // A kept level above 100 is brought down to 100 on the next start.
            logic.Activate();
            // This happens even though channel 2's maximum of 120 allowed 115 to be set.
            Assert.Equal(100, logic.IntensityChannel2);
        }

        [Fact]
        public void IntensityIsClampedAndSwitchesTheExtendedRangeAtItsEdges()
        {
            var logic = new Logic(hardware, aud);
            logic.Activate();
            // Maximum 110: the extended range starts at 89 and ends below 41.
            aud.Ch1.Writes.Clear();

            // The level first moves to 89, then the range is switched, and only then does the
            // level reach 95. So the extended range turns on while the channel sits at its edge.
            logic.IntensityChannel1 = 95;
            Assert.Equal(new[] { "Level 89", "ExtendedRange True", "Level 95" }, aud.Ch1.Writes);

            logic.IntensityChannel1 = 130;
            // 130 is clamped to 110, the maximum read from the first hardware channel's MaxLevel.
            Assert.Equal(110, logic.IntensityChannel1);
            logic.IntensityChannel1 = -30;
            // -30 is clamped to the floor of -10.
            Assert.Equal(-10, logic.IntensityChannel1);
            // Skip(4) passes the three writes for 95 and the single write for 130, which stayed in
            // the extended range. Going down, the level steps to 41, the range is switched off,
            // and then the level is set to -10.
            Assert.Equal(new[] { "Level 41", "ExtendedRange False", "Level -10" }, aud.Ch1.Writes.Skip(4));
        }

        [Fact]
        public void ATransducerIsRoutedToTheSocketOppositeTheOtherChannel()
        {
            var logic = new Logic(hardware, aud);
            logic.Activate();
            logic.OutputChannel2 = OutputChannel.A;

            // Setting a transducer picks a socket for channel 1 opposite the one channel 2 already
            // uses.
            logic.IXTADORTransducer1 = Transducer.TDH;
            Assert.Equal(OutputChannel.B, logic.OutputChannel1);
            Assert.Equal(Transducer.TDH, logic.IXTADORTransducer1);

            logic.IXTADORTransducer1 = Transducer.EAR3A;
            Assert.Equal(OutputChannel.D, logic.OutputChannel1);
            // A different transducer moves channel 1 to another socket, and the hardware output
            // follows the transducer.
            Assert.Equal(OutputTransducer.TDH_EAR3A, aud.Ch1.Hw1.Output);

            // A second output in use makes the channel count for both ears.
            logic.OutputChannel1b = OutputChannel.G;
            Assert.Equal(EarSide.Both, logic.GetEarSide(Channel.Channel1));
            // Both names no single channel, and GetEarSide throws NotImplementedException for it.
            Assert.Throws<NotImplementedException>(() => logic.GetEarSide(Channel.Both));
        }

        [Fact]
        public void CalibratedOutputsDecideWhichTransducersAndOutputsAreOffered()
        {
            aud.Outputs.AddRange(new[] { OutputTransducer.Off, OutputTransducer.TDH, OutputTransducer.TDH_MASK,
                OutputTransducer.BC, OutputTransducer.WAV_III });
            // BC is offered by the audiometer but not calibrated, and Off is offered without
            // calibration; this split drives the answers below.
            calibration.Calibrated.AddRange(new[] { OutputTransducer.TDH, OutputTransducer.TDH_MASK, OutputTransducer.WAV_III });
            aud.Frequencies[OutputTransducer.TDH] = new[] { 1000, 16000 };
            var logic = new Logic(hardware, aud);

            // TDH is both offered and calibrated.
            Assert.True(logic.Transducercalibrated(Transducer.TDH));
            Assert.False(logic.Transducercalibrated(Transducer.BC));
            // The HF earphone needs both of its outputs.
            Assert.False(logic.Transducercalibrated(Transducer.EarphoneHF));
            Assert.True(logic.OutputSupported(OutputChannel.A));
            // Off is supported although it is only in the audiometer's list and not calibrated.
            Assert.True(logic.OutputSupported(OutputChannel.Off));
            Assert.False(logic.OutputSupported(OutputChannel.L));
            // No speaker output is in the audiometer's list, and SpeakerFront is reported
            // unsupported.
            Assert.False(logic.OutputSupported(OutputChannel.SpeakerFront));
            // TDH's calibrated frequencies are the only ones set, and they reach 16000 Hz.
            Assert.True(logic.HighFrequencyCalibrated());
        }

        [Fact]
        public void AvailableSignalsOfferWaveFilesOnChannel2Only()
        {
            aud.Signals.AddRange(new[] { SignalType.Tone, SignalType.CombinedWarbledTone, SignalType.NarrowBandNoise,
                SignalType.WhiteNoise, SignalType.WaveFile, SignalType.Silence });
            var logic = new Logic(hardware, aud);

            // Channel 1 gets these four inputs, in this order, from the six signals; WaveFile and
            // Silence add nothing for it.
            Assert.Equal(new[] { InputChannel.Tone, InputChannel.Signal, InputChannel.Noise1000, InputChannel.Noise4000 },
                logic.AvailebelSignals(Channel.Channel1).ToArray());
            // Only channel 2 gets the wave file input, as its last entry.
            Assert.Equal(InputChannel.Wav, logic.AvailebelSignals(Channel.Channel2).Last());

            aud.Signals.Add(SignalType.Mic);
            // The signals are read again on each call. A Mic signal has no input mapping, and the
            // call itself throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => logic.AvailebelSignals(Channel.Channel1));
        }

        [Fact]
        public void PresentationAndPulseSetTheToneSwitchModeAndPulseShape()
        {
            var logic = new Logic(hardware, aud);

            // This test never calls Activate: the setters write the tone switch mode to the
            // channel straight away.
            logic.PresentationStateChannel1 = PresentationState.ToneOn;
            Assert.Equal(ToneSwitchMode.CONSTANT, aud.Ch1.ToneSwitchMode);
            logic.PresentationStateChannel1 = PresentationState.ToneOff;
            Assert.Equal(ToneSwitchMode.PUSH, aud.Ch1.ToneSwitchMode);
            // Channel 1 takes no pulsed state, unless it plays a wave file.
            logic.PresentationStateChannel1 = PresentationState.PulsedToneOn;
            // The pulsed request is replaced by ToneOff.
            Assert.Equal(PresentationState.ToneOff, logic.PresentationStateChannel1);
            logic.InputChannel1 = InputChannel.Wav;
            logic.PresentationStateChannel1 = PresentationState.PulsedToneOn;
            // With the wave input selected, the same request is kept.
            Assert.Equal(PresentationState.PulsedToneOn, logic.PresentationStateChannel1);

            logic.IsPulsedChannel2 = true;
            var pulse = aud.Ch2.Pulse;
            // Turning pulsing on sets a square pulse with equal on and off times of 200.
            Assert.Equal(PulsePresentation.PULSE_200, pulse.PulsePresentation);
            Assert.Equal(ZALNERO.Common.GeneralHardware.Audiometer.PulseType.SQUARE, pulse.PulseType);
            Assert.Equal(200, pulse.OnTime);
            Assert.Equal(200, pulse.OffTime);
        }

        [Fact]
        public void TheToneStaysOffUntilPushedInPulsedToneOffAndAfterARestart()
        {
            var logic = new Logic(hardware, aud);
            logic.PresentationStateChannel2 = PresentationState.PulsedToneOn;
            // Channel 2 accepts the pulsed states: PulsedToneOn sets the constant mode and
            // PulsedToneOff sets push mode, as ToneOn and ToneOff do on channel 1.
            Assert.Equal(ToneSwitchMode.CONSTANT, aud.Ch2.ToneSwitchMode);
            logic.PresentationStateChannel2 = PresentationState.PulsedToneOff;
            Assert.Equal(ToneSwitchMode.PUSH, aud.Ch2.ToneSwitchMode);

            // A tone presented when the test stops is not presented when it starts again.
            logic.Activate();
            logic.ToneSwitchChannel1 = true;
            logic.ToneSwitchChannel2 = true;
            logic.RequestDeactivate();
            logic.Activate();
            Assert.False(aud.Ch1.ToneSwitch);
            Assert.False(aud.Ch2.ToneSwitch);
        }

        [Fact]
        public void TheEquivalentFreeFieldFilterIsOnOnlyWhereTheAudiometerSupportsIt()
        {
            aud.EquivalentFreeField.Add(OutputTransducer.TDH);
            var logic = new Logic(hardware, aud);
            logic.Activate();
            logic.OutputChannel1 = OutputChannel.B;

            logic.UseEquivalentFreeFieldFilter = true;
            // TDH is listed in EquivalentFreeField, so the filter switches on for channel 1's
            // output.
            Assert.Equal(FilterType.PureEquivalentFreeField, aud.Ch1.FilterType);

            logic.OutputChannel1 = OutputChannel.L;
            // The flag stays set, but the new output is routed to BC, which is not in the list, so
            // the plain filter is used again.
            Assert.Equal(FilterType.Pure, aud.Ch1.FilterType);
            Assert.Equal(OutputTransducer.BC, aud.Ch1.Hw1.Output);
        }

        [Fact]
        public void WithoutAConnectedInstrumentNothingIsOffered()
        {
            // Set before the logic is built, so construction, Activate and every query see a
            // disconnected instrument.
            hardware.Connected = false;
            aud.Outputs.Add(OutputTransducer.Off);
            var logic = new Logic(hardware, aud);

            logic.Activate();
            Assert.False(aud.Running);
            // Nothing is offered at all: AvailebelSignals returns null, not an empty sequence.
            Assert.Null(logic.AvailebelSignals(Channel.Channel1));
            // Even Off, which the audiometer lists, is not supported while disconnected.
            Assert.False(logic.OutputSupported(OutputChannel.Off));
            Assert.Equal(0, logic.FreeFieldSpeakerCount);
        }
    }
}
