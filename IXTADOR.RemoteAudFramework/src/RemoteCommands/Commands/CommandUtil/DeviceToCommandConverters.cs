/*
 * Extension methods that map device enums to the text tokens used in command XML, plus a
 * classifier for input channels. Transducer and routing values without a mapping become an empty
 * string, while unmapped signal types become the literal "unknonn".
 */
using AUDCommonCE.Enums;
using IXTADOR.Common;
using IXTADOR.Spirit.Audiometer.Enums;
using ZALNERO.Common.GeneralHardware.Audiometer;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    public static class DeviceToCommandConverters
    {
        /// <summary>
        /// The tokens differ from the enum names. For example, HighFrequencyPhone becomes "High
        /// Frequency Phone" and BoneMastoid becomes "Bone-Mastoid".
        /// </summary>
        public static string TransducerToXmlCommandTransducer(this Transducer transducer)
        {
            switch (transducer)
            {
                case Transducer.Phone:
                    return "Phone";
               case Transducer.BoneMastoid:
                   return "Bone-Mastoid";
                case Transducer.BoneForehead:
                    return "Bone-Forehead";
                case Transducer.Speaker:
                    return "Speaker";
                case Transducer.Insert:
                    return "Insert";
                case Transducer.HighFrequencyPhone:
                    return "High Frequency Phone";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Both maps to the single token "LeftRight".
        /// </summary>
        public static string EarsideToXmlCommandRouting(this EarSide ear)
        {
            switch (ear)
            {
                case EarSide.Both:
                    return "LeftRight";
                case EarSide.Left:
                    return "Left";
                case EarSide.Right:
                    return "Right";

                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Returns false for the listed noise, microphone, external, wave and informative inputs.
        /// Returns true for every other value, including Tone and any value not listed.
        /// </summary>
        public static bool IsFrequencySignal(this InputChannel inputChannel)
        {
            switch (inputChannel)
            {
                case InputChannel.Informative2:
                case InputChannel.NarrowBandNoise:
                case InputChannel.MonoMicrophone:
                case InputChannel.WhiteNoise:
                case InputChannel.External2:
                case InputChannel.External4:
                case InputChannel.Wave1:
                case InputChannel.Wave2:
                case InputChannel.SpeechNoise:
                case InputChannel.PediatricNoise:
                case InputChannel.MonoMicrophoneRemote:
                    return false;
                default:
                    return true;
            }
        }
        /// <summary>
        /// Tone, FmTone and PediatricNoise each have a separate pulsed token; for example, FmTone
        /// pulsed gives "FM-Pulsed". Off and NarrowBandNoise ignore the pulsed flag.
        /// </summary>
        public static string FrequencySignalTypeToXmlCommandSignal(this SignalType signal, bool pulsed)
        {
            switch (signal)
            {
                case SignalType.Off:
                    return "off";
                case SignalType.Tone:
                    return pulsed ? "Pulsed" : "Tone";
                case SignalType.FmTone:
                    return pulsed ? "FM-Pulsed" : "FmTone";
                case SignalType.NarrowBandNoise:
                    return "NarrowBandNoise";
                case SignalType.PediatricNoise:
                    return pulsed ? "PN-Pulsed" : "PediatricNoise";
                default:
                    return "unknonn";
            }
        }

        /// <summary>
        /// All four microphone signal types map to "Mic", so the text cannot be mapped back to a
        /// single type.
        /// </summary>
        public static string SignalTypeToXmlCommandSignal(this SignalType signal)
        {
            switch (signal)
            {
                case SignalType.Off:
                    return "off";
                case SignalType.WhiteNoise:
                    return "WhiteNoise";
                case SignalType.ExternalLeft:
                    return "ExternalLeft";
                case SignalType.ExternalRight:
                    return "ExternalRight";
                case SignalType.WaveFileLeft:
                    return "WaveFileLeft";
                case SignalType.WaveFileRight:
                    return "WaveFileRight";
                case SignalType.MicLeft:
                case SignalType.MicRight:
                case SignalType.MicMono:
                case SignalType.MicSynch:
                    return "Mic";
                case SignalType.SpeechNoise:
                    return "SpeechNoise";
                default:
                    return "unknonn";
            }
        }
    }
}
