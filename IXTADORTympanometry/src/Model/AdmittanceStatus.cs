/*
 * Defines the fixed set of admittance status values Y, B, G and B/G, with Y as the default, and
 * builds lookup lists that pair each value with its moniker in both directions. The static field
 * initializers create the four instances before the static constructor body runs, so the lists can
 * read their monikers. Several subsets leave out Bg: the ETF-intact tuple list and the
 * EtfIntactValues and MultiHzDeltaValues sequences.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class AdmittanceStatus : Enumeration<AdmittanceStatus>
    {
        static AdmittanceStatus()
        {
            DefaultValue = Y;
            // Moniker-first pairs, e.g. ("B/G", Bg), for finding a value from its text; order is
            // Y, B, G, Bg.
            AdmittanceStatusList = new List<Tuple<string, AdmittanceStatus>>
            {
                new Tuple<string, AdmittanceStatus>(Y.Moniker, Y),
                new Tuple<string, AdmittanceStatus>(B.Moniker, B),
                new Tuple<string, AdmittanceStatus>(G.Moniker, G),
                new Tuple<string, AdmittanceStatus>(Bg.Moniker, Bg)
            };

            // Value-first pairs in the same order, for showing a value's text.
            AdmittanceStatusTuples = new List<Tuple<AdmittanceStatus, string>>
            {
                new Tuple<AdmittanceStatus, string>(Y, Y.Moniker),
                new Tuple<AdmittanceStatus, string>(B, B.Moniker),
                new Tuple<AdmittanceStatus, string>(G, G.Moniker),
                new Tuple<AdmittanceStatus, string>(Bg, Bg.Moniker)
            };

            // Same pairs as AdmittanceStatusTuples but without Bg.
            EtfIntactAdmittanceStatusTuples = new List<Tuple<AdmittanceStatus, string>>
            {
                new Tuple<AdmittanceStatus, string>(Y, Y.Moniker),
                new Tuple<AdmittanceStatus, string>(B, B.Moniker),
                new Tuple<AdmittanceStatus, string>(G, G.Moniker)
            };
        }
        private AdmittanceStatus(string moniker)
            : base(moniker)
        {
        }

        public static readonly AdmittanceStatus Y = new AdmittanceStatus("Y");
        public static readonly AdmittanceStatus B = new AdmittanceStatus("B");
        public static readonly AdmittanceStatus G = new AdmittanceStatus("G");
        public static readonly AdmittanceStatus Bg = new AdmittanceStatus("B/G");

        public static readonly List<Tuple<string, AdmittanceStatus>> AdmittanceStatusList;
        public static readonly List<Tuple<AdmittanceStatus, string>> AdmittanceStatusTuples;
        public static readonly List<Tuple<AdmittanceStatus, string>> EtfIntactAdmittanceStatusTuples;

        public static IEnumerable<AdmittanceStatus> EtfIntactValues
        {
            get
            {
                // A new list is built on every read, so a caller that changes it does not affect
                // later reads.
                return new List<AdmittanceStatus>
                {
                    Y,
                    B,
                    G
                };
            }
        }

        public static IEnumerable<AdmittanceStatus> MultiHzDeltaValues
        {
            get
            {
                return new List<AdmittanceStatus>
                {
                    Y,
                    B,
                    G,
                };
            }
        }
    }
}
