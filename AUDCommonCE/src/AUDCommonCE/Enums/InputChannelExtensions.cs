/*
 * Sorts InputChannel values into microphone, wave, external and noise groups and turns them into
 * the hardware SignalType. The four Is… predicates test fixed sets of members, mostly the local
 * names from 0 to 16; only IsWave also accepts the remote names Wave1, Wave2 and Wav.
 * GetAsSignalType is one switch. It reads the EarSide only for Wavefile and throws
 * ArgumentOutOfRangeException for a channel that has no signal type.
 */
using System;
using ZALNERO.Common.GeneralHardware.Audiometer;
using IXTADOR.Common;

namespace AUDCommonCE.Enums
{
    public static class InputChannelExtensions
    {
        /// <returns>
        ///   <c>True</c> on Mic1, Mic2, Mic3 or TalkForward; otherwise <c>false</c>.
        /// </returns>
        public static bool IsMic(this InputChannel inputChannel)
        {
            // Only the local microphone names count, so the remote MonoMicrophone (21) and
            // MonoMicrophoneRemote (22) return false.
            return inputChannel == InputChannel.Mic1 || inputChannel == InputChannel.Mic2 || inputChannel == InputChannel.Mic3 || inputChannel == InputChannel.TalkForward;
        }

        /// <returns>
        ///   <c>True</c> on Wavefile, Wavefile1, Wavefile2, Wave1, Wave2 or Wav; otherwise <c>false</c>.
        /// </returns>
        public static bool IsWave(this InputChannel inputChannel)
        {
            // Unlike the other three predicates, this one also accepts remote names: Wave1 (26),
            // Wave2 (27) and Wav (31), besides the local 10 to 12.
            return inputChannel == InputChannel.Wavefile
                || inputChannel == InputChannel.Wavefile1
                || inputChannel == InputChannel.Wavefile2
                || inputChannel == InputChannel.Wave1
                || inputChannel == InputChannel.Wave2
                || inputChannel == InputChannel.Wav;
        }

        /// <returns>
        ///   <c>True</c> on CD1 or CD2; otherwise <c>false</c>.
        /// </returns>
        public static bool IsExternal(this InputChannel inputChannel)
        {
            // The remote External2 and External4 are not in the set, so both return false even
            // though GetAsSignalType maps them to external signals.
            return inputChannel == InputChannel.CD1
                || inputChannel == InputChannel.CD2;
        }

        /// <returns>
        ///   <c>True</c> on NB, WN, SN, KnasterNoise or TEN_Noise; otherwise <c>false</c>.
        /// </returns>
        public static bool IsNoise(this InputChannel inputChannel)
        {
            // Pediatric_Noise and the remote noise names WhiteNoise, NarrowBandNoise, SpeechNoise,
            // PediatricNoise, Noise1000 and Noise4000 all return false here.
            return inputChannel == InputChannel.NB
                || inputChannel == InputChannel.WN
                || inputChannel == InputChannel.TEN_Noise
                || inputChannel == InputChannel.SN
                || inputChannel == InputChannel.KnasterNoise;
        }

        /// <summary>
        /// earSide matters only for InputChannel.Wavefile, and every other case ignores it; several
        /// inputs share a result, so the mapping cannot be reversed one to one.
        /// </summary>
        public static SignalType GetAsSignalType(this InputChannel inputChannel,EarSide earSide)
        {
            switch (inputChannel)
            {
                // Undefined is not an error: it gives SignalType.None, while KnasterNoise and
                // unmapped values throw.
                case InputChannel.Undefined:
                    return SignalType.None;
                case InputChannel.Tone:
                    return SignalType.Tone;
                // The local Pediatric_Noise (15) maps to AhaNoise, while the remote PediatricNoise
                // (20) maps to SignalType.PediatricNoise.
                case InputChannel.Pediatric_Noise:
                    return SignalType.AhaNoise;
                case InputChannel.Wable_tone:
                    return SignalType.WableTone;
                case InputChannel.NB:
                    return SignalType.NarrowBand;
                case InputChannel.WN:
                    return SignalType.WideBand;
                case InputChannel.TEN_Noise:
                    return SignalType.TENNoise;
                case InputChannel.Mic1:
                    return SignalType.HearingAidDependent;
                case InputChannel.Mic2:
                    return SignalType.RFHearingAidDependent;
                case InputChannel.CD1:
                    return SignalType.CD1;
                case InputChannel.CD2:
                    return SignalType.CD2;
                // SN shares its result with the remote SpeechNoise further down: both give
                // SignalType.SpeechNoise.
                case InputChannel.SN:
                    return SignalType.SpeechNoise;
                case InputChannel.Wavefile:
                    // Any side other than Right falls to the left file: EarSide.Right gives
                    // WaveFile2, and Left or any other side gives WaveFile1.
                    return earSide == EarSide.Right ? SignalType.WaveFile2 : SignalType.WaveFile1;
                case InputChannel.Wavefile1:
                    return SignalType.WaveFile1;
                case InputChannel.Wavefile2:
                    return SignalType.WaveFile2;
                case InputChannel.KnasterNoise:
                    // Listed on its own so that it throws like the default case, even though it is
                    // a member.
                    throw new ArgumentOutOfRangeException("inputChannel");
                case InputChannel.Mic3:
                    return SignalType.Mic3;
                case InputChannel.TalkForward:
                    return SignalType.TalkForward;
                // The remote test logic's inputs; Noise1000, Noise4000, Signal and Wav are the
                // inverse of TestLogicBase.AvailebelSignals.
                case InputChannel.WhiteNoise:
                // Falls through with WhiteNoise, so Noise4000 also yields SignalType.WhiteNoise.
                case InputChannel.Noise4000:
                    return SignalType.WhiteNoise;
                case InputChannel.NarrowBandNoise:
                // Falls through with NarrowBandNoise, so Noise1000 also yields
                // SignalType.NarrowBandNoise.
                case InputChannel.Noise1000:
                    return SignalType.NarrowBandNoise;
                case InputChannel.Signal:
                    return SignalType.CombinedWarbledTone;
                case InputChannel.Wav:
                    return SignalType.WaveFile;
                case InputChannel.SpeechNoise:
                    return SignalType.SpeechNoise;
                case InputChannel.PediatricNoise:
                    return SignalType.PediatricNoise;
                case InputChannel.MonoMicrophone:
                    return SignalType.MicMono;
                case InputChannel.Wave1:
                    return SignalType.WaveFileLeft;
                case InputChannel.Wave2:
                    return SignalType.WaveFileRight;
                case InputChannel.External2:
                    return SignalType.ExternalLeft;
                case InputChannel.External4:
                    return SignalType.ExternalRight;
                case InputChannel.Informative2:
                    // Channel 2's input when a remote session starts: nothing is played.
                    return SignalType.Off;
                // MonoMicrophoneRemote (22) has no case, so it throws here, as do casts to numbers
                // outside the enum.
                default:
                    throw new ArgumentOutOfRangeException("inputChannel");
            }
        }
    }
}
