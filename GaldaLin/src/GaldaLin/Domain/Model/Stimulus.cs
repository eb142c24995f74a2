/*
 * Defines fifteen stimulus kinds as an Enumeration, each with a fixed moniker equal to its field
 * name and a label read from the localized resources. The constructor is private, so the only
 * instances are the ones this class creates.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class Stimulus : Enumeration<Stimulus>
    {
        #region Public Properties

        public static readonly Stimulus WhiteNoise;

        public static readonly Stimulus SpeechNoise;

        public static readonly Stimulus ExtA;

        public static readonly Stimulus ExtB;

        public static readonly Stimulus Tone;

        public static readonly Stimulus NarrowbandNoise;

        public static readonly Stimulus Mic;

        public static readonly Stimulus Recorded;

        public static readonly Stimulus WarbleTone;

        public static readonly Stimulus TenNoise;

        public static readonly Stimulus CompactDisc;

        public static readonly Stimulus PedNoise;

        public static readonly Stimulus Undefined;

        public static readonly Stimulus NoSignalApplied;

        public static readonly Stimulus AuxiliarySignal;
        #endregion

        #region Constructors

        static Stimulus()
        {
            // Instances are created in declaration order, and the monikers are literal strings, so
            // they stay the same whatever the resource texts are.
            WhiteNoise = new Stimulus("WhiteNoise", Resources.WhiteNoise);
            SpeechNoise = new Stimulus("SpeechNoise", Resources.SpeechNoise);
            ExtA = new Stimulus("ExtA", Resources.ExtA);
            ExtB = new Stimulus("ExtB", Resources.ExtB);
            Tone = new Stimulus("Tone", Resources.Tone);
            NarrowbandNoise = new Stimulus("NarrowbandNoise", Resources.NarrowbandNoise);
            Mic = new Stimulus("Mic", Resources.Mic);
            Recorded = new Stimulus("Recorded", Resources.Recorded);
            WarbleTone = new Stimulus("WarbleTone", Resources.WarbleTone);
            TenNoise = new Stimulus("TenNoise", Resources.TenNoise);
            CompactDisc = new Stimulus("CompactDisc", Resources.CompactDisc);
            PedNoise = new Stimulus("PedNoise", Resources.PedNoise);
            // Undefined and NoSignalApplied are ordinary values here; neither is used as the
            // default.
            Undefined = new Stimulus("Undefined", Resources.Undefined);
            NoSignalApplied = new Stimulus("NoSignalApplied", Resources.NoSignalApplied);
            AuxiliarySignal = new Stimulus("AuxiliarySignal", Resources.AuxiliarySignal);

            // WhiteNoise, the first value created, is the default.
            DefaultValue = WhiteNoise;
        }

        private Stimulus(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
        #endregion
    }
}
