/*
 * Classifies a signal type as a tone test signal or as its masking noise, judged against the other
 * signal. Fixed lists mark narrowband, white and TEN noise as certain noises. Pure tone and
 * pediatric noise count as certain primary signals. An auxiliary signal takes the opposite role of
 * a certain signal on the other side. When both are auxiliary, isCurrentStimulusSignal decides, so
 * exactly one of IsToneNoise and IsToneSignal holds in that case.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik {
    public static class SignalTypeExtention {
        public static bool IsToneNoise(this SignalTypeDevice signal, SignalTypeDevice otherSignal, bool isCurrentStimulusSignal) {
            return IsCertainToneNoise(signal) || IsToneExternalAsNoise(signal, otherSignal) || (!isCurrentStimulusSignal && (signal == SignalTypeDevice.AuxiliarySignal) && (otherSignal == SignalTypeDevice.AuxiliarySignal));
        }

        public static bool IsToneSignal(this SignalTypeDevice signal, SignalTypeDevice otherSignal, bool isCurrentStimulusSignal) {
            return IsCertainTonePrimarySignal(signal) || IsToneExternalAsTestSignal(signal, otherSignal) || (isCurrentStimulusSignal && (signal == SignalTypeDevice.AuxiliarySignal) && (otherSignal == SignalTypeDevice.AuxiliarySignal));
        }

        /// <summary>
        /// Example: auxiliary against a pure tone is noise, while auxiliary against white noise is
        /// a test signal, as in the next method.
        /// </summary>
        public static bool IsToneExternalAsNoise(this SignalTypeDevice signalType, SignalTypeDevice otherSignalType) {
            return (signalType == SignalTypeDevice.AuxiliarySignal) && IsCertainTonePrimarySignal(otherSignalType);
        }

        public static bool IsToneExternalAsTestSignal(this SignalTypeDevice signalType, SignalTypeDevice otherSignalType) {
            return (signalType == SignalTypeDevice.AuxiliarySignal) && IsCertainToneNoise(otherSignalType);
        }

        /// <summary>
        /// Example: PediatricNoise is in ToneSignalAndNoises but not in CertainToneNoises, so it
        /// counts as primary. AuxiliarySignal is in the list but is excluded explicitly.
        /// </summary>
        public static bool IsCertainTonePrimarySignal(this SignalTypeDevice signal) {
            return ToneSignalAndNoises.Contains(signal) && !IsCertainToneNoise(signal) && (signal != SignalTypeDevice.AuxiliarySignal);
        }

        public static bool IsCertainToneNoise(this SignalTypeDevice signal) {
            return CertainToneNoises.Contains(signal);
        }

        public static bool IsSpeechNoise(this SignalTypeDevice signal) {
            return SpeechNoises.Contains(signal);
        }

        static List<SignalTypeDevice> CertainToneNoises = new List<SignalTypeDevice>() {SignalTypeDevice.NarrowBandNoise, SignalTypeDevice.WhiteNoise, SignalTypeDevice.TEN_Noise};
        static List<SignalTypeDevice> ToneSignalAndNoises = new List<SignalTypeDevice>() {SignalTypeDevice.PureTone, SignalTypeDevice.NarrowBandNoise, SignalTypeDevice.WhiteNoise, SignalTypeDevice.PediatricNoise, SignalTypeDevice.TEN_Noise, SignalTypeDevice.AuxiliarySignal};
        /// <summary>
        /// WhiteNoise is in this list and in CertainToneNoises, so it counts as both a speech noise
        /// and a certain tone noise.
        /// </summary>
        static List<SignalTypeDevice> SpeechNoises = new List<SignalTypeDevice>() { SignalTypeDevice.SpeechNoise, SignalTypeDevice.WhiteNoise };    
    }
}
