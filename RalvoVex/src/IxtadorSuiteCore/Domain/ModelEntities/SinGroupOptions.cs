/*
 * Defines two fixed group options, Group1 and Group1Group2, each with a moniker and a localized
 * phrase. The static constructor creates both values, then a tuple list pairing each value with
 * its moniker, then sets Group1 as the default.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using System;
    using System.Collections.Generic;
    using IxtadorCore.Framework;

    public sealed class SinGroupOptions : Enumeration<SinGroupOptions>
    {
        public static readonly SinGroupOptions Group1;
        public static readonly SinGroupOptions Group1Group2;

        /// <summary>
        /// Creating the values before the tuple list ensures the list never holds nulls.
        /// </summary>
        static SinGroupOptions()
        {
            Group1 = new SinGroupOptions("Group1", Properties.Resources.Group1Phrase);
            Group1Group2 = new SinGroupOptions("Group1Group2",Properties.Resources.Group1and2Phrase);

            SinGroupOptionsTuples = new List<Tuple<SinGroupOptions, string>>
                                    {
                                        new Tuple<SinGroupOptions, string>(Group1, Group1.Moniker),
                                        new Tuple<SinGroupOptions, string>(Group1Group2, Group1Group2.Moniker)
                                    };

            DefaultValue = Group1;
        }

        private SinGroupOptions(string moniker, string linguaFranca) : base(moniker, linguaFranca) { }

        /// <summary>
        /// Filled once by the static constructor with two entries, in the order Group1,
        /// Group1Group2.
        /// </summary>
        public static readonly List<Tuple<SinGroupOptions, string>> SinGroupOptionsTuples;
    }
}
