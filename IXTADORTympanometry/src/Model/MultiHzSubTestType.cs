/*
 * Multi-frequency sub-test types, each built with a moniker and a second text that match except
 * for the raw and live entries, whose second text has a space. Standard is the default. The static
 * constructor builds two ordered lists pairing each value with its moniker: one covering all eight
 * values and one for reports.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class MultiHzSubTestType : Enumeration<MultiHzSubTestType>
    {
        static MultiHzSubTestType()
        {
            DefaultValue = Standard;

            // Covers every declared value in declaration order, e.g. (Resonance, "Resonance").
            SubTestTypesTuples = new List<Tuple<MultiHzSubTestType, string>>
            {
                new Tuple<MultiHzSubTestType, string>(Standard, Standard.Moniker),
                new Tuple<MultiHzSubTestType, string>(Delta, Delta.Moniker),
                new Tuple<MultiHzSubTestType, string>(Resonance, Resonance.Moniker),
                new Tuple<MultiHzSubTestType, string>(SavedTymp1, SavedTymp1.Moniker),
                new Tuple<MultiHzSubTestType, string>(SavedTymp2, SavedTymp2.Moniker),
                new Tuple<MultiHzSubTestType, string>(SavedTymp3, SavedTymp3.Moniker),
                new Tuple<MultiHzSubTestType, string>(RawTympanometry, RawTympanometry.Moniker),
                new Tuple<MultiHzSubTestType, string>(LiveTympanometry, LiveTympanometry.Moniker)
            };

            // Report subset: Delta, RawTympanometry and LiveTympanometry are left out; the rest
            // keep the order of the full list.
            ReportSubTestTypeTuples = new List<Tuple<MultiHzSubTestType, string>>
            {
                new Tuple<MultiHzSubTestType, string>(Standard, Standard.Moniker),
                new Tuple<MultiHzSubTestType, string>(Resonance, Resonance.Moniker),
                new Tuple<MultiHzSubTestType, string>(SavedTymp1, SavedTymp1.Moniker),
                new Tuple<MultiHzSubTestType, string>(SavedTymp2, SavedTymp2.Moniker),
                new Tuple<MultiHzSubTestType, string>(SavedTymp3, SavedTymp3.Moniker)
            };
        }

        private MultiHzSubTestType(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        public static readonly MultiHzSubTestType Standard = new MultiHzSubTestType("Standard", "Standard");
        public static readonly MultiHzSubTestType Delta = new MultiHzSubTestType("Delta", "Delta");
        public static readonly MultiHzSubTestType Resonance = new MultiHzSubTestType("Resonance", "Resonance");
        /// <summary>
        /// The three saved entries carry monikers Tymp3, Tymp4 and Tymp5, so lookups by moniker
        /// must use these strings rather than the field names.
        /// </summary>
        public static readonly MultiHzSubTestType SavedTymp1 = new MultiHzSubTestType("Tymp3", "Tymp3");
        public static readonly MultiHzSubTestType SavedTymp2 = new MultiHzSubTestType("Tymp4", "Tymp4");
        public static readonly MultiHzSubTestType SavedTymp3 = new MultiHzSubTestType("Tymp5", "Tymp5");
        public static readonly MultiHzSubTestType RawTympanometry = new MultiHzSubTestType("RawTympanometry", "Raw Tympanometry");
        public static readonly MultiHzSubTestType LiveTympanometry = new MultiHzSubTestType("LiveTympanometry", "Live Tympanometry");

        public static readonly List<Tuple<MultiHzSubTestType, string>> SubTestTypesTuples;
        public static List<Tuple<MultiHzSubTestType, string>> ReportSubTestTypeTuples;
    }
}
