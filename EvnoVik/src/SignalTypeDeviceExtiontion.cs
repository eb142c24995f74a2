/*
 * Maps a device signal type to InputTypes. For pure tones, isWarbleTone chooses between WarbleTone
 * and Tone.
 */
namespace EvnoVik
{
    public static class SignalTypeDeviceExtiontion
    {
        public static InputTypes ToInputTypes(this SignalTypeDevice signalType, bool isWarbleTone, bool forPureToneData = true) {
            // Signal types without a case, such as Unknown and NoSignalApplied, keep this starting
            // value: InsertPhone when forPureToneData is true, IP otherwise. forPureToneData
            // affects nothing else.
            var result = forPureToneData ? InputTypes.InsertPhone : InputTypes.IP;
            switch (signalType) {
                case SignalTypeDevice.PureTone:
                    // Example: PureTone with isWarbleTone=true gives WarbleTone; with false it
                    // gives Tone.
                    result = isWarbleTone ? InputTypes.WarbleTone : InputTypes.Tone;
                    break;
                case SignalTypeDevice.NarrowBandNoise:
                    result = InputTypes.NB;
                    break;
                case SignalTypeDevice.Wavefile:
                    result = InputTypes.Wavefile;
                    break;
                case SignalTypeDevice.SpeechNoise:
                    result = InputTypes.SN;
                    break;
                case SignalTypeDevice.TEN_Noise:
                    result = InputTypes.TEN_Noise;
                    break;
                case SignalTypeDevice.WhiteNoise:
                    result = InputTypes.WN;
                    break;
                // PediatricNoise is handled explicitly and gives Undefined, not the starting
                // value.
                case SignalTypeDevice.PediatricNoise:
                    result = InputTypes.Undefined;
                    break;
                case SignalTypeDevice.AuxiliarySignal:
                    result = InputTypes.CD;
                    break;
                case SignalTypeDevice.Microphone:
                    result = InputTypes.MIC;
                    break;
            }
            return result;
        }
    }
}
