/*
 * Defines a fixed set of probe tone values as static instances of a generic enumeration base: an
 * invalid marker, 226 Hz, and 250 to 2000 Hz in 50 Hz steps. Two parallel public lists pair each
 * instance with its Moniker string and with its frequency as an int, and GetProbeToneIntValue
 * scans the int list to turn an instance back into a number. C# runs static field initializers in
 * textual order before the static constructor body, so the instances, then the lists, then the
 * default of Hz226 are set in that order. The private constructor means no other code can add
 * tones.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IxtadorCore.Framework;

    /// <summary>
    /// This class contains the properties and methods for MultiHzProbeTone that is used by the current application
    /// </summary>
    public sealed class MultiHzProbeTone : Enumeration<MultiHzProbeTone>
    {
        /// <summary>
        /// Sentinel entry whose moniker is "-1" and whose int list entry is also -1, so a caller
        /// can tell an explicitly invalid tone apart from a tone missing from the int list, which
        /// GetProbeToneIntValue turns into 0 instead.
        /// </summary>
        public static readonly MultiHzProbeTone InvalidMultiHzProbeTone = new MultiHzProbeTone("-1", "Invalid MultiHz Probe Tone");
        /// <summary>
        /// The static constructor makes this the default value. It is also the only entry off the
        /// 50 Hz grid: it is followed by 250, and every later step is exactly 50 Hz.
        /// </summary>
        public static readonly MultiHzProbeTone Hz226 = new MultiHzProbeTone("Hz226", "226 Hz");
        /// <summary>
        /// From here the moniker is "Hz" plus the frequency and the display text is the frequency
        /// plus " Hz". A new tone needs a field here and a matching entry in both lists below, or
        /// it will be absent from them.
        /// </summary>
        public static readonly MultiHzProbeTone Hz250 = new MultiHzProbeTone("Hz250", "250 Hz");
        public static readonly MultiHzProbeTone Hz300 = new MultiHzProbeTone("Hz300", "300 Hz");
        public static readonly MultiHzProbeTone Hz350 = new MultiHzProbeTone("Hz350", "350 Hz");
        public static readonly MultiHzProbeTone Hz400 = new MultiHzProbeTone("Hz400", "400 Hz");
        public static readonly MultiHzProbeTone Hz450 = new MultiHzProbeTone("Hz450", "450 Hz");
        public static readonly MultiHzProbeTone Hz500 = new MultiHzProbeTone("Hz500", "500 Hz");
        public static readonly MultiHzProbeTone Hz550 = new MultiHzProbeTone("Hz550", "550 Hz");
        public static readonly MultiHzProbeTone Hz600 = new MultiHzProbeTone("Hz600", "600 Hz");
        public static readonly MultiHzProbeTone Hz650 = new MultiHzProbeTone("Hz650", "650 Hz");
        public static readonly MultiHzProbeTone Hz700 = new MultiHzProbeTone("Hz700", "700 Hz");
        public static readonly MultiHzProbeTone Hz750 = new MultiHzProbeTone("Hz750", "750 Hz");
        public static readonly MultiHzProbeTone Hz800 = new MultiHzProbeTone("Hz800", "800 Hz");
        public static readonly MultiHzProbeTone Hz850 = new MultiHzProbeTone("Hz850", "850 Hz");
        public static readonly MultiHzProbeTone Hz900 = new MultiHzProbeTone("Hz900", "900 Hz");
        public static readonly MultiHzProbeTone Hz950 = new MultiHzProbeTone("Hz950", "950 Hz");
        /// <summary>
        /// The midpoint of the grid. Ten 50 Hz steps run from 500 to this 1000 Hz tone, and twenty
        /// more reach 2000 Hz.
        /// </summary>
        public static readonly MultiHzProbeTone Hz1000 = new MultiHzProbeTone("Hz1000", "1000 Hz");
        public static readonly MultiHzProbeTone Hz1050 = new MultiHzProbeTone("Hz1050", "1050 Hz");
        public static readonly MultiHzProbeTone Hz1100 = new MultiHzProbeTone("Hz1100", "1100 Hz");
        public static readonly MultiHzProbeTone Hz1150 = new MultiHzProbeTone("Hz1150", "1150 Hz");
        public static readonly MultiHzProbeTone Hz1200 = new MultiHzProbeTone("Hz1200", "1200 Hz");
        public static readonly MultiHzProbeTone Hz1250 = new MultiHzProbeTone("Hz1250", "1250 Hz");
        public static readonly MultiHzProbeTone Hz1300 = new MultiHzProbeTone("Hz1300", "1300 Hz");
        public static readonly MultiHzProbeTone Hz1350 = new MultiHzProbeTone("Hz1350", "1350 Hz");
        public static readonly MultiHzProbeTone Hz1400 = new MultiHzProbeTone("Hz1400", "1400 Hz");
        public static readonly MultiHzProbeTone Hz1450 = new MultiHzProbeTone("Hz1450", "1450 Hz");
        public static readonly MultiHzProbeTone Hz1500 = new MultiHzProbeTone("Hz1500", "1500 Hz");
        public static readonly MultiHzProbeTone Hz1550 = new MultiHzProbeTone("Hz1550", "1550 Hz");
        public static readonly MultiHzProbeTone Hz1600 = new MultiHzProbeTone("Hz1600", "1600 Hz");
        public static readonly MultiHzProbeTone Hz1650 = new MultiHzProbeTone("Hz1650", "1650 Hz");
        public static readonly MultiHzProbeTone Hz1700 = new MultiHzProbeTone("Hz1700", "1700 Hz");
        public static readonly MultiHzProbeTone Hz1750 = new MultiHzProbeTone("Hz1750", "1750 Hz");
        public static readonly MultiHzProbeTone Hz1800 = new MultiHzProbeTone("Hz1800", "1800 Hz");
        public static readonly MultiHzProbeTone Hz1850 = new MultiHzProbeTone("Hz1850", "1850 Hz");
        public static readonly MultiHzProbeTone Hz1900 = new MultiHzProbeTone("Hz1900", "1900 Hz");
        public static readonly MultiHzProbeTone Hz1950 = new MultiHzProbeTone("Hz1950", "1950 Hz");
        /// <summary>
        /// Upper end of the range. Counting the sentinel, 226 Hz and the 36 grid tones from 250 to
        /// 2000 Hz, there are 38 instances, and each list below holds one entry for every instance
        /// in declaration order.
        /// </summary>
        public static readonly MultiHzProbeTone Hz2000 = new MultiHzProbeTone("Hz2000", "2000 Hz");

        /// <summary>
        /// Pairs each instance with the string its Moniker returns, in ascending frequency after
        /// the sentinel first. This initializer reads Hz226 and the other fields, so it must stay
        /// below them. If it were moved above them, those fields would still be null when it runs,
        /// and reading Hz226.Moniker would throw a NullReferenceException during type
        /// initialization. The readonly modifier fixes only the list reference. Every caller shares
        /// the same list, and anything added or removed is seen by all of them.
        /// </summary>
        public static readonly List<Tuple<MultiHzProbeTone, string>> ProbeToneTuples = new List<Tuple<MultiHzProbeTone, string>>()
                                                                     {
                                                                         new Tuple<MultiHzProbeTone, string>(InvalidMultiHzProbeTone, InvalidMultiHzProbeTone.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz226, Hz226.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz250, Hz250.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz300, Hz300.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz350, Hz350.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz400, Hz400.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz450, Hz450.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz500, Hz500.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz550, Hz550.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz600, Hz600.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz650, Hz650.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz700, Hz700.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz750, Hz750.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz800, Hz800.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz850, Hz850.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz900, Hz900.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz950, Hz950.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1000, Hz1000.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1050, Hz1050.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1100, Hz1100.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1150, Hz1150.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1200, Hz1200.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1250, Hz1250.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1300, Hz1300.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1350, Hz1350.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1400, Hz1400.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1450, Hz1450.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1500, Hz1500.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1550, Hz1550.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1600, Hz1600.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1650, Hz1650.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1700, Hz1700.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1750, Hz1750.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1800, Hz1800.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1850, Hz1850.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1900, Hz1900.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz1950, Hz1950.Moniker),
                                                                         new Tuple<MultiHzProbeTone, string>(Hz2000, Hz2000.Moniker)
                                                                     };

        /// <summary>
        /// The lookup table behind GetProbeToneIntValue. It maps each instance to its frequency in
        /// hertz, and the sentinel maps to -1. Like the string list, it must be declared after the
        /// instances. If it came first, every Item1 would be captured as null, and every lookup
        /// would then match nothing and return 0. Its order and count match ProbeToneTuples entry
        /// for entry, but no code here checks that the two lists agree.
        /// </summary>
        public static readonly List<Tuple<MultiHzProbeTone, int>> ProbeToneIntTuples = new List<Tuple<MultiHzProbeTone, int>>()
                                                         {
                                                             new Tuple<MultiHzProbeTone, int>(InvalidMultiHzProbeTone, -1),
                                                             new Tuple<MultiHzProbeTone, int>(Hz226, 226),
                                                             new Tuple<MultiHzProbeTone, int>(Hz250, 250),
                                                             new Tuple<MultiHzProbeTone, int>(Hz300, 300),
                                                             new Tuple<MultiHzProbeTone, int>(Hz350, 350),
                                                             new Tuple<MultiHzProbeTone, int>(Hz400, 400),
                                                             new Tuple<MultiHzProbeTone, int>(Hz450, 450),
                                                             new Tuple<MultiHzProbeTone, int>(Hz500, 500),
                                                             new Tuple<MultiHzProbeTone, int>(Hz550, 550),
                                                             new Tuple<MultiHzProbeTone, int>(Hz600, 600),
                                                             new Tuple<MultiHzProbeTone, int>(Hz650, 650),
                                                             new Tuple<MultiHzProbeTone, int>(Hz700, 700),
                                                             new Tuple<MultiHzProbeTone, int>(Hz750, 750),
                                                             new Tuple<MultiHzProbeTone, int>(Hz800, 800),
                                                             new Tuple<MultiHzProbeTone, int>(Hz850, 850),
                                                             new Tuple<MultiHzProbeTone, int>(Hz900, 900),
                                                             new Tuple<MultiHzProbeTone, int>(Hz950, 950),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1000, 1000),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1050, 1050),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1100, 1100),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1150, 1150),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1200, 1200),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1250, 1250),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1300, 1300),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1350, 1350),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1400, 1400),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1450, 1450),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1500, 1500),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1550, 1550),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1600, 1600),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1650, 1650),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1700, 1700),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1750, 1750),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1800, 1800),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1850, 1850),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1900, 1900),
                                                             new Tuple<MultiHzProbeTone, int>(Hz1950, 1950),
                                                             new Tuple<MultiHzProbeTone, int>(Hz2000, 2000)
                                                         };

        /// <summary>
        /// Initializes static members of the <see cref="MultiHzProbeTone"/> class.
        /// </summary>
        static MultiHzProbeTone()
        {
            // Needs to be specified after initializing the static members or there would be null-reference exception that happens because of the initialization order
            DefaultValue = Hz226;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiHzProbeTone"/> class.
        /// </summary>
        /// <param name="moniker">MONIKER for the MultiHzProbeTone </param>
        /// <param name="linguaFranca">The display text for the MultiHzProbeTone</param>
        private MultiHzProbeTone(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Gets the Probe tone int value for the given probe tone enum value
        /// </summary>
        /// <param name="probeTone">Probe tone is an enum type</param>
        /// <returns>returns int value defined for the Probe tone which is an enum value.</returns>
        public static int GetProbeToneIntValue(MultiHzProbeTone probeTone)
        {
            // Linear scan of the 38 entries that returns the int of the first entry whose instance
            // equals the argument. For example, Hz1050 passes over the sentinel and 18 earlier
            // tones, matches on the twentieth entry, and returns 1050, while
            // InvalidMultiHzProbeTone matches the first entry and returns -1. If no entry matches,
            // FirstOrDefault on the projected ints yields 0, the default of int. A result of 0
            // therefore means "not found" and is separate from the sentinel's -1. Because the
            // search stops at the first match, only the earliest entry counts if the list ever
            // held the same instance twice.
            return ProbeToneIntTuples.Where(tuple => Equals(tuple.Item1, probeTone)).Select(tuple => tuple.Item2).FirstOrDefault();
        }
    }
}
