/*
 * Defines two fixed Stenger sources, PureTone and Speech, each with a moniker and a localized
 * phrase. The static constructor creates both values, then builds two lookup lists: one pairs each
 * value with its moniker, the other pairs each localized phrase with its value. PureTone is set as
 * the default.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using System;
    using System.Collections.Generic;
    using IxtadorCore.Framework;

    public sealed class StengerSources : Enumeration<StengerSources>
    {
        public static readonly StengerSources PureTone;
        public static readonly StengerSources Speech;

        static StengerSources()
        {
            PureTone = new StengerSources("PureTone", Properties.Resources.PureTonePhrase);
            Speech = new StengerSources("Speech", Properties.Resources.SpeechPhrase);

            StengerSourcesTuples = new List<Tuple<StengerSources, string>>
                {
                    new Tuple<StengerSources, string>(PureTone, PureTone.Moniker),
                    new Tuple<StengerSources, string>(Speech, Speech.Moniker)
                };

            // The pair order is the reverse of StengerSourcesTuples: the localized phrase comes
            // first, then the value.
            StengerSourcesTupleList = new List<Tuple<string, StengerSources>>
                {
                    new Tuple<string, StengerSources>(PureTone.LinguaFranca, PureTone),
                    new Tuple<string, StengerSources>(Speech.LinguaFranca, Speech)
                };

            DefaultValue = PureTone;
        }

        private StengerSources(string moniker, string linguaFranca) : base(moniker, linguaFranca) {}
        
        /// <summary>
        /// Assigned only in the static constructor, with two entries in the order PureTone, Speech.
        /// </summary>
        public static List<Tuple<StengerSources, string>> StengerSourcesTuples;

        public static List<Tuple<string, StengerSources>> StengerSourcesTupleList;
    }
}
