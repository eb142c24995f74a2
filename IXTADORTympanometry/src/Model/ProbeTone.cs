namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System;
    using System.Collections.Generic;
    using IxtadorCore.Framework;

    /// <summary>
    /// This class contains the properties and methods for ProbeTone that is used by the current application
    /// </summary>
    public sealed class ProbeTone : Enumeration<ProbeTone>
    {
        /// <summary>
        /// Display texts come from the localized resources, so they follow the UI culture while the
        /// monikers stay fixed. Hz800 is declared last but is not part of the standard list.
        /// </summary>
        public static readonly ProbeTone Hz226 = new ProbeTone("Hz226", Properties.Resources.Hz226);
        public static readonly ProbeTone Hz678 = new ProbeTone("Hz678", Properties.Resources.Hz678);
        public static readonly ProbeTone Hz1000 = new ProbeTone("Hz1000", Properties.Resources.Hz1000);
        public static readonly ProbeTone Hz800 = new ProbeTone("Hz800", Properties.Resources.Hz800);

        /// <summary>
        /// Standard list of three tones without 800 Hz, in ascending order. It reads the fields
        /// above, so it must stay below them in the file.
        /// </summary>
        public static readonly List<Tuple<ProbeTone, string>> ProbeToneTuples = new List<Tuple<ProbeTone, string>>()
                                                                                    {
                                                                                        new Tuple<ProbeTone, string>(Hz226, Hz226.Moniker),
                                                                                        new Tuple<ProbeTone, string>(Hz678, Hz678.Moniker),
                                                                                        new Tuple<ProbeTone, string>(Hz1000, Hz1000.Moniker)
                                                                                    };

        /// <summary>
        /// Wide-band set, the standard tones plus 800 Hz, listed in ascending frequency.
        /// </summary>
        public static readonly List<Tuple<ProbeTone, string>> WideBandStandardProbeToneTuples = new List<Tuple<ProbeTone, string>>()
                                                                                                    {
                                                                                                        new Tuple<ProbeTone, string>(Hz226, Hz226.Moniker),
                                                                                                        new Tuple<ProbeTone, string>(Hz678, Hz678.Moniker),
                                                                                                        new Tuple<ProbeTone, string>(Hz800, Hz800.Moniker),
                                                                                                        new Tuple<ProbeTone, string>(Hz1000, Hz1000.Moniker)
                                                                                                    };

        /// <summary>
        /// Plain list that mirrors the three entries of ProbeToneTuples. These two lists are not
        /// readonly, so any code may replace or change them at run time.
        /// </summary>
        public static List<ProbeTone> DiagnosticTympProbeTones = new List<ProbeTone>(3) { Hz226, Hz678, Hz1000 };

        /// <summary>
        /// Mirrors WideBandStandardProbeToneTuples; the capacity of 4 matches the number of
        /// entries.
        /// </summary>
        public static List<ProbeTone> WideBandTympProbeTones = new List<ProbeTone>(4) { Hz226, Hz678, Hz800, Hz1000 };

        /// <summary>
        /// Initializes static members of the <see cref="ProbeTone"/> class.
        /// </summary>
        static ProbeTone()
        {
            // Needs to be specified after initializing the static members or there would be null-reference exception that happens because of the initialization order
            DefaultValue = Hz226;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProbeTone"/> class.
        /// </summary>
        /// <param name="moniker">MONIKER for the ProbeTone </param>
        /// <param name="linguaFranca">The display text for the ProbeTone</param>
        private ProbeTone(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Gets the Probe tone double value for the given probe tone enum value
        /// </summary>
        /// <param name="probeTone">Probe tone is an enum type</param>
        /// <returns>returns double value defined for the Probe tone which is an enum value, or null if unknown.</returns>
        public static double? GetProbeToneValue(ProbeTone probeTone)
        {
            // The frequency is coded here separately from the monikers and resources, so a new
            // tone needs its own branch or it will return null. A null argument matches none of
            // the branches and also returns null.
            if (Equals(probeTone, Hz226))
            {
                return 226;
            }

            if (Equals(probeTone, Hz678))
            {
                return 678;
            }

            if (Equals(probeTone, Hz800))
            {
                return 800;
            }

            if (Equals(probeTone, Hz1000))
            {
                return 1000;
            }

            return null;
        }
    }
}
