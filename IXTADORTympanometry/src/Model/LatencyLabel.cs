/*
 * Ordered latency labels whose ordering comes from their position in LatencyLabels, with None
 * first and as the default. All instances and the list are created inside the static constructor,
 * each paired with text from Resources except None, which gets an empty string.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public class LatencyLabel : Enumeration<LatencyLabel>
    {
        static LatencyLabel()
        {
            None = new LatencyLabel("None", string.Empty);
            P1 = new LatencyLabel("P1", Resources.P1Label);
            P2 = new LatencyLabel("P2", Resources.P2Label);
            P3 = new LatencyLabel("P3", Resources.P3Label);
            P4 = new LatencyLabel("P4", Resources.P4Label);
            Rise = new LatencyLabel("Rise", Resources.RiseLabel);
            Fall = new LatencyLabel("Fall", Resources.FallLabel);
            Total = new LatencyLabel("Total", Resources.TotolLabel);

            LatencyLabels = new List<LatencyLabel>
            {
                None,
                P1,
                P2,
                P3,
                P4,
                Rise,
                Fall,
                Total
            };

            DefaultValue = None;
        }

        public static readonly LatencyLabel None;
        public static readonly LatencyLabel P1;
        public static readonly LatencyLabel P2;
        public static readonly LatencyLabel P3;
        public static readonly LatencyLabel P4;
        public static readonly LatencyLabel Rise;
        public static readonly LatencyLabel Fall;
        public static readonly LatencyLabel Total;

        /// <summary>
        /// int.MinValue marks the rank as not yet computed.
        /// </summary>
        private int rank = int.MinValue;
        public static readonly List<LatencyLabel> LatencyLabels;

        private LatencyLabel(string moniker, string linguaFranca) : base(moniker, linguaFranca) { }

        private int Rank
        {
            get
            {
                // Computed once on first read, e.g. P3 gets 3 and Rise gets 5; the list holds
                // every instance, so IndexOf finds each one.
                if (rank == int.MinValue)
                {
                    rank = LatencyLabels.IndexOf(this);
                }
                return rank;
            }
        }

        /// <summary>
        /// Negative, zero or positive by list position: P1 against P3 gives 1 - 3 = -2; a null
        /// argument gives 1, placing null first.
        /// </summary>
        public int CompareTo(LatencyLabel other)
        {
            if (other != null)
            {
                return Rank - other.Rank;
            }

            return 1;
        }
    }
}
