using System;
using AUDCommonCE.Enums;
using IXTADOR.Common;
using ZALNERO.Common.GeneralHardware.Audiometer;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    /// <summary>
    /// Maps the signal types of the remote commands to the inputs of the remote test logic and
    /// back. Frequency signals (tone, FM tone, narrow-band and pediatric noise) go to inputs that
    /// DeviceToCommandConverters.IsFrequencySignal counts as such; the others to the remote inputs
    /// without a frequency.
    /// </summary>
    public static class EnumConverter
    {
        public static InputChannel SignalType2InputChannel(this SignalType signalType)
        {
            switch (signalType)
            {
                case SignalType.Tone:
                    return InputChannel.Tone;
                case SignalType.FmTone:
                    return InputChannel.Signal;
                case SignalType.NarrowBandNoise:
                    return InputChannel.Noise1000;
                case SignalType.PediatricNoise:
                    return InputChannel.Pediatric_Noise;
                case SignalType.WhiteNoise:
                    return InputChannel.WhiteNoise;
                case SignalType.SpeechNoise:
                    return InputChannel.SpeechNoise;
                case SignalType.Mic:
                    return InputChannel.MonoMicrophone;
                case SignalType.ExternalLeft:
                    return InputChannel.External2;
                case SignalType.ExternalRight:
                    return InputChannel.External4;
                case SignalType.WaveFileLeft:
                    return InputChannel.Wave1;
                case SignalType.WaveFileRight:
                    return InputChannel.Wave2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(signalType));
            }
        }

        /// <summary>
        /// The signal type a query reports for an input; inputs that the commands do not name
        /// differently report their hardware signal type for the routing.
        /// </summary>
        public static SignalType InputChannel2SignalType(InputChannel inputChannel, EarSide routing)
        {
            switch (inputChannel)
            {
                case InputChannel.Signal:
                    return SignalType.FmTone;
                case InputChannel.Pediatric_Noise:
                    return SignalType.PediatricNoise;
                default:
                    return inputChannel.GetAsSignalType(routing);
            }
        }
    }
}
