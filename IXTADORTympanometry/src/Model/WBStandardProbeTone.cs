/*
 * Defines four wideband standard probe tones as static instances with resource display text,
 * builds a value-first selection list from them, and maps each tone back to its frequency in Hz.
 * The static constructor relies on the field initializers having already run. GetProbeToneValue
 * compares against the same four instances, so adding a tone needs a field, a list entry and a
 * branch.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// Probe tones available to the wideband standard sub-tests.
    /// </summary>
    public sealed class WBStandardProbeTone : Enumeration<WBStandardProbeTone>
    {
        static WBStandardProbeTone()
        {
            // Hz226 and the other fields below are created before this body runs, so neither the
            // default nor the tuples hold null.
            DefaultValue = Hz226;

            // Selection list in ascending frequency order.
            ProbeToneTuples = new List<Tuple<WBStandardProbeTone, string>>
            {
                new Tuple<WBStandardProbeTone, string>(Hz226, Hz226.Moniker),
                new Tuple<WBStandardProbeTone, string>(Hz678, Hz678.Moniker),
                new Tuple<WBStandardProbeTone, string>(Hz800, Hz800.Moniker),
                new Tuple<WBStandardProbeTone, string>(Hz1000, Hz1000.Moniker)
            };
        }

        public static readonly WBStandardProbeTone Hz226 = new WBStandardProbeTone("Hz226", Properties.Resources.Hz226);
        public static readonly WBStandardProbeTone Hz678 = new WBStandardProbeTone("Hz678", Properties.Resources.Hz678);
        public static readonly WBStandardProbeTone Hz800 = new WBStandardProbeTone("Hz800", Properties.Resources.Hz800);
        public static readonly WBStandardProbeTone Hz1000 = new WBStandardProbeTone("Hz1000", Properties.Resources.Hz1000);

        public static readonly List<Tuple<WBStandardProbeTone, string>> ProbeToneTuples;

        private WBStandardProbeTone(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Maps a tone to its frequency in Hz, for example Hz678 gives 678. Returns null for null
        /// or for any other value.
        /// </summary>
        public static double? GetProbeToneValue(WBStandardProbeTone probeTone)
        {
            // Branches are tried in ascending frequency order, and the first match returns its
            // literal. For example, Hz800 fails the 226 and 678 checks and returns 800.
            if (Equals(probeTone, Hz226))
                return 226;
            else if (Equals(probeTone, Hz678))
                return 678;
            else if (Equals(probeTone, Hz800))
                return 800;
            else if (Equals(probeTone, Hz1000))
                return 1000;

            return null;
        }
    }
}
