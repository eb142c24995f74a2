using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
    /// <summary>
    /// Class to represent an GraphOption.
    /// </summary>
    public sealed class MultiHzGraphOption: Enumeration<MultiHzGraphOption>
    {
        /// <summary>
        /// Tone option.
        /// </summary>
        public static readonly MultiHzGraphOption Tone226Hz;
        /// <summary>
        /// Delta option.
        /// </summary>
        public static readonly MultiHzGraphOption Delta;
        /// <summary>
        /// Resonance option.
        /// </summary>
        public static readonly MultiHzGraphOption Resonance;
        /// <summary>
        /// Tymp3 option.
        /// </summary>
        public static readonly MultiHzGraphOption Tymp3;
        /// <summary>
        /// Tymp4 option.
        /// </summary>
        public static readonly MultiHzGraphOption Tymp4;
        /// <summary>
        /// Tymp5 option.
        /// </summary>
        public static readonly MultiHzGraphOption Tymp5;

        /// <summary>
        /// CTor for static (default) construction.
        /// </summary>
        static MultiHzGraphOption()
        {
            // The first argument is the moniker the mapper tuples use. The second is the localized
            // text shown to the user.
            Tone226Hz = new MultiHzGraphOption("Tone226Hz", Resources.Tone226HzPhrase);
            Delta = new MultiHzGraphOption("Delta", Resources.DeltaPhrase);
            Resonance = new MultiHzGraphOption("Resonance", Resources.ResonancePhrase);
            Tymp3 = new MultiHzGraphOption("Tymp3", Resources.Tymp3Phrase);
            Tymp4 = new MultiHzGraphOption("Tymp4", Resources.Tymp4Phrase);
            Tymp5 = new MultiHzGraphOption("Tymp5", Resources.Tymp5Phrase);

            // Built only after all six instances are assigned, so no tuple holds a null option.
            // The second item of each tuple is that option's moniker.
            MultiHzGraphOptionTuples = new List<Tuple<MultiHzGraphOption, string>> {
                new Tuple<MultiHzGraphOption, string>(Tone226Hz, Tone226Hz.Moniker),
                new Tuple<MultiHzGraphOption, string>(Delta, Delta.Moniker),
                new Tuple<MultiHzGraphOption, string>(Resonance, Resonance.Moniker),
                new Tuple<MultiHzGraphOption, string>(Tymp3, Tymp3.Moniker),
                new Tuple<MultiHzGraphOption, string>(Tymp4, Tymp4.Moniker),
                new Tuple<MultiHzGraphOption, string>(Tymp5, Tymp5.Moniker)
            };

            // Matches the default the multi-frequency configuration uses for its graph option.
            DefaultValue = Tone226Hz;
        }

        /// <summary>
        /// CTor.
        /// </summary>
        /// <param name="moniker">moniker to use.</param>
        /// <param name="linguaFranca">lingua franca to use.</param>
        /// <remarks>Private to enforce preset values.</remarks>
        private MultiHzGraphOption(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Has no initializer, so it is assigned only in the static constructor, after the options
        /// exist.
        /// </summary>
        public static readonly List<Tuple<MultiHzGraphOption, string>> MultiHzGraphOptionTuples;
    }
}
