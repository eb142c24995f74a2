/*
 * Pins the enum mapping extensions for audiometer channels. Each test calls one extension on a few
 * sample values and checks either the mapped value or that an unmapped value throws
 * ArgumentOutOfRangeException. Output channels map to an ear side, to the paired channel on the
 * other side, to a hardware OutputTransducer, to a transducer family and to a conduction type.
 * Input channels map to a SignalType that can depend on the ear, and filter modes map to a
 * hardware FilterType. One mapping reads the static OutputChannelExtensions.IsBellProduct flag, so
 * that test sets the flag and restores it in a finally block.
 */
using System;
using AUDCommonCE.Enums;
using IXTADOR.Common;
using Xunit;
using ZALNERO.Common.GeneralHardware.Audiometer;
using InputChannel = AUDCommonCE.Enums.InputChannel;
using Transducer = IXTADOR.Spirit.Audiometer.Enums.Transducer;

namespace AUDCommonCE.Tests
{
    public class ChannelMapsTests
    {
        [Fact]
        public void OutputChannelsMapToTheirEar()
        {
            // The numbered speakers side right then left; the headphone socket gives no ear.
            Assert.Equal(EarSide.Right, OutputChannel.FF1.GetEarSide());
            Assert.Equal(EarSide.Left, OutputChannel.FF2.GetEarSide());
            Assert.Equal(EarSide.None, OutputChannel.AudiometricHeadPhones.GetEarSide());
            Assert.Equal(EarSide.Left, OutputChannel.PhoneLeft.GetEarSide());
            Assert.Equal(EarSide.Left, OutputChannel.A.GetEarSide());
            Assert.Equal(EarSide.Right, OutputChannel.B.GetEarSide());
            // InsertBoth has no single ear, so GetEarSide throws for it instead of returning
            // EarSide.None as the headphone socket does.
            Assert.Throws<ArgumentOutOfRangeException>(() => OutputChannel.InsertBoth.GetEarSide());
        }

        [Fact]
        public void TheOppositeChannelSwapsTheSidesOfAPair()
        {
            // GetOppesiteOutputChannel pairs Right with Left. Bone gives Off, and Off itself is
            // not mapped and throws.
            Assert.Equal(OutputChannel.Left, OutputChannel.Right.GetOppesiteOutputChannel());
            Assert.Equal(OutputChannel.FF1, OutputChannel.FF3.GetOppesiteOutputChannel());
            Assert.Equal(OutputChannel.Off, OutputChannel.Bone.GetOppesiteOutputChannel());
            Assert.Equal(OutputChannel.D, OutputChannel.C.GetOppesiteOutputChannel());
            Assert.Throws<ArgumentOutOfRangeException>(() => OutputChannel.Off.GetOppesiteOutputChannel());
        }

        [Fact]
        public void OutputChannelsMapToTheHardwareTransducer()
        {
            Assert.Equal(OutputTransducer.HpLeft, OutputChannel.AudiometricHeadPhones.GetAsOutputTransducer(EarSide.Left));
            // Without an ear argument the headphone socket resolves to the right earphone; passing
            // EarSide.Left, as above, picks HpLeft.
            Assert.Equal(OutputTransducer.HpRight, OutputChannel.AudiometricHeadPhones.GetAsOutputTransducer());
            Assert.Equal(OutputTransducer.Off, OutputChannel.Off.GetAsOutputTransducer());
            Assert.Equal(OutputTransducer.TDH_MASK, OutputChannel.A.GetAsOutputTransducer());
            Assert.Throws<ArgumentOutOfRangeException>(() => OutputChannel.FF.GetAsOutputTransducer());

            Assert.Equal(OutputTransducer.HLSLeft, OutputChannel.HF_Left.GetAsOutputTransducer());
            // IsBellProduct is static and shared by every test in the process. The finally block
            // puts it back to false even when an assertion fails, so later mappings see the
            // default again.
            try
            {
                OutputChannelExtensions.IsBellProduct = true;
                // With the flag set, the same HF_Left channel that gave HLSLeft above now gives
                // the plain left earphone output.
                Assert.Equal(OutputTransducer.HpLeft, OutputChannel.HF_Left.GetAsOutputTransducer());
                // On that product the combined socket asked for EarSide.Both resolves to HpRight.
                Assert.Equal(OutputTransducer.HpRight, OutputChannel.HF_HLS_Sockets.GetAsOutputTransducer(EarSide.Both));
            }
            finally
            {
                OutputChannelExtensions.IsBellProduct = false;
            }
        }

        [Fact]
        public void TheLeftBoneChannelMapsToTheLeftBoneTransducer()
        {
            Assert.Equal(OutputTransducer.BcForheadLeft, OutputChannel.Bone_Left.GetAsOutputTransducer());
        }

        [Fact]
        public void OutputChannelsMapToTransducerFamilyFreeFieldAndConduction()
        {
            Assert.Equal(Transducer.Insert, OutputChannel.InsertBoth.GetAsTransducer());
            // The headphone socket is not tied to one transducer family, so GetAsTransducer gives
            // Undefined rather than throwing.
            Assert.Equal(Transducer.Undefined, OutputChannel.AudiometricHeadPhones.GetAsTransducer());
            Assert.Equal(Transducer.HPF, OutputChannel.Q.GetAsTransducer());
            Assert.Equal(Transducer.Speaker, OutputChannel.SpeakerRear.GetAsTransducer());

            Assert.True(OutputChannel.FF4.IsFreeField());
            Assert.True(OutputChannel.SpeakerFront.IsFreeField());
            Assert.True(OutputChannel.G.IsFreeField());
            // HF_Left is not counted as free field; the three true cases above cover a numbered, a
            // named and a lettered channel.
            Assert.False(OutputChannel.HF_Left.IsFreeField());

            Assert.Equal(ConductionTypes.BCForeHead, OutputChannel.Bone.GetConductionType());
            Assert.Equal(ConductionTypes.IP, OutputChannel.Insert_Mask.GetConductionType());
            // InsertBoth has a transducer family (Insert, above) but no conduction type, so this
            // mapping throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => OutputChannel.InsertBoth.GetConductionType());
        }

        [Fact]
        public void InputChannelsMapToSignalTypesAndKinds()
        {
            // A plain wave file plays the second source for the right ear only.
            Assert.Equal(SignalType.WaveFile2, InputChannel.Wavefile.GetAsSignalType(EarSide.Right));
            // With EarSide.Both the same input plays the first source instead.
            Assert.Equal(SignalType.WaveFile1, InputChannel.Wavefile.GetAsSignalType(EarSide.Both));
            Assert.Equal(SignalType.NarrowBandNoise, InputChannel.Noise1000.GetAsSignalType(EarSide.Left));
            // Wave2 is tied to its own source: asked for the left ear, it still gives
            // WaveFileRight.
            Assert.Equal(SignalType.WaveFileRight, InputChannel.Wave2.GetAsSignalType(EarSide.Left));
            // KnasterNoise has no SignalType here and throws, yet IsNoise below still classes it
            // as noise.
            Assert.Throws<ArgumentOutOfRangeException>(() => InputChannel.KnasterNoise.GetAsSignalType(EarSide.Left));

            Assert.True(InputChannel.Wave1.IsWave());
            // IsWave counts both a numbered wave input and the plain wave file.
            Assert.True(InputChannel.Wavefile.IsWave());
            Assert.False(InputChannel.Tone.IsWave());
            Assert.True(InputChannel.KnasterNoise.IsNoise());
            Assert.True(InputChannel.TalkForward.IsMic());
            Assert.True(InputChannel.CD2.IsExternal());
        }

        [Fact]
        public void FilterModesMapToHardwareFilterTypes()
        {
            Assert.Equal(FilterType.WideBand, FilterMode.FF_Equiv.GetAsFilterType());
            Assert.Equal(FilterType.Non_Linear, FilterMode.Non_Linear.GetAsFilterType());
            // The cast builds a FilterMode value that the mapping has no case for, so it throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((FilterMode)7).GetAsFilterType());
        }
    }
}
