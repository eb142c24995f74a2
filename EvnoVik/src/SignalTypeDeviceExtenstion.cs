/*
 * Maps a device signal type to InputTypes with a single switch. It takes no warble-tone or
 * data-kind arguments, unlike the three-argument ToInputTypes overload in
 * SignalTypeDeviceExtiontion.
 */
using System;


namespace EvnoVik
{
    public static class SignalTypeDeviceExtenstion
    {
        /// <summary>
        /// Convert SignalTypeDevice enum to InputTypes enum
        /// </summary>
        public static InputTypes ToInputTypes(this SignalTypeDevice std) {
            switch (std) {
                // Unknown and NoSignalApplied have no input counterpart and give Undefined.
                case SignalTypeDevice.Unknown:
                case SignalTypeDevice.NoSignalApplied:
                    return InputTypes.Undefined;
                // Pure tone always gives Tone here; warble is not distinguished.
                case SignalTypeDevice.PureTone:
                    return InputTypes.Tone;
                case SignalTypeDevice.NarrowBandNoise:
                    return InputTypes.NB;
                case SignalTypeDevice.SpeechNoise:
                    return InputTypes.SN;
                case SignalTypeDevice.WhiteNoise:
                    return InputTypes.WN;
                case SignalTypeDevice.AuxiliarySignal:
                    return InputTypes.CD;
                case SignalTypeDevice.Wavefile:
                    return InputTypes.Wavefile;
                case SignalTypeDevice.Microphone:
                    return InputTypes.MIC;
                case SignalTypeDevice.TEN_Noise:
                    return InputTypes.TEN_Noise;
                // PediatricNoise gives Undefined, the same result as the default branch.
                case SignalTypeDevice.PediatricNoise:
                    return InputTypes.Undefined;
                default:
                    return InputTypes.Undefined;
            }
        }

    }
}
