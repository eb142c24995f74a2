/*
 * Maps the device's signal type values onto the Stimulus values that the speech views use, for
 * example to build SpeechPointViewModel's Signal label.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;
    using EvnoVik;

    public static class SignalTypeExtensions
    {
        public static Stimulus ToStimulus(this SignalTypeDevice signalType)
        {
            switch (signalType)
            {
                case SignalTypeDevice.PureTone:
                    return Stimulus.Tone;
                case SignalTypeDevice.NarrowBandNoise:
                    return Stimulus.NarrowbandNoise;
                case SignalTypeDevice.SpeechNoise:
                    return Stimulus.SpeechNoise;
                case SignalTypeDevice.WhiteNoise:
                    return Stimulus.WhiteNoise;
                // Both auxiliary inputs become Recorded, so this mapping cannot be reversed for
                // them.
                case SignalTypeDevice.AuxiliarySignal:
                case SignalTypeDevice.Aux2:
                    return Stimulus.Recorded;
                case SignalTypeDevice.Microphone:
                    return Stimulus.Mic;
                case SignalTypeDevice.TEN_Noise:
                    return Stimulus.TenNoise;
                case SignalTypeDevice.PediatricNoise:
                    return Stimulus.PedNoise;
                // No signal, and any value not listed above, gives Undefined instead of an
                // exception.
                case SignalTypeDevice.NoSignalApplied:
                default:
                    return Stimulus.Undefined;
            }
        }
    }
}
