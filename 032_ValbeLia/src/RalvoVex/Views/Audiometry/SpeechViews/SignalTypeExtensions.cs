namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;
    using EvnoVik;

    public static class SignalTypeExtensions
    {
        /// <summary>
        /// Both auxiliary inputs map to Recorded, which the row's Signal label then shows as
        /// internal or external. None and any unlisted code map to Undefined rather than throwing,
        /// so such rows show an empty signal label.
        /// </summary>
        public static Stimulus ToStimulus(this SignalTypeDevice signalType)
        {
            switch (signalType)
            {
                case SignalTypeDevice.T:
                    return Stimulus.Tone;
                case SignalTypeDevice.N:
                    return Stimulus.NarrowbandNoise;
                case SignalTypeDevice.SN:
                    return Stimulus.SpeechNoise;
                case SignalTypeDevice.WN:
                    return Stimulus.WhiteNoise;
                case SignalTypeDevice.AUX1:
                case SignalTypeDevice.AUX2:
                    return Stimulus.Recorded;
                case SignalTypeDevice.MIC:
                    return Stimulus.Mic;
                case SignalTypeDevice.TN:
                    return Stimulus.TenNoise;
                case SignalTypeDevice.PBN:
                    return Stimulus.PedNoise;
                case SignalTypeDevice.None:
                default:
                    return Stimulus.Undefined;
            }
        }
    }
}
