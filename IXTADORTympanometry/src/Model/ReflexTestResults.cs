namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// This class contains the properties and methods for Reflex Tests currently used TSP09 expectation
    /// </summary>
    public class ReflexTestResults : Enumeration<ReflexTestResults>
    {
        /// <summary>
        /// Monikers are the keys that are stored and compared, while the texts are only for
        /// display. Several pairs share a display text: NT, NT_ and NotTested all show the
        /// not-tested phrase, and NR, NR_ and NoReflex all show the no-reflex phrase. Their
        /// monikers still differ, so equality comparisons keep them apart, and merging them would
        /// change which stored values match.
        /// </summary>
        public static readonly ReflexTestResults NC = new ReflexTestResults("NC", Properties.Resources.NotConfiguredPhrase);
        public static readonly ReflexTestResults DNT = new ReflexTestResults("DNT", Properties.Resources.DidNotTestPhrase);
        public static readonly ReflexTestResults NS = new ReflexTestResults("NS", Properties.Resources.NotSetPhrase);
        public static readonly ReflexTestResults CNTTNF = new ReflexTestResults("CNTTNF", Properties.Resources.CouldNotTestThresholdNotFoundPhrase);
        public static readonly ReflexTestResults CNTITH = new ReflexTestResults("CNTITH", Properties.Resources.CouldnotTestIntensityTooHighPhrase);
        public static readonly ReflexTestResults ERROR = new ReflexTestResults("ERROR", Properties.Resources.TSPReflexResultErrorPhrase);
        public static readonly ReflexTestResults NA = new ReflexTestResults("NA", Properties.Resources.NotAvailablePhrase);
        public static readonly ReflexTestResults NT = new ReflexTestResults("NT", Properties.Resources.NotTestedPhrase);
        public static readonly ReflexTestResults NR = new ReflexTestResults("NR", Properties.Resources.NoReflexPhrase);
        public static readonly ReflexTestResults Yes = new ReflexTestResults("Yes", Properties.Resources.Yes);
        public static readonly ReflexTestResults NT_ = new ReflexTestResults("NT_", Properties.Resources.NotTestedPhrase);
        public static readonly ReflexTestResults NR_ = new ReflexTestResults("NR_", Properties.Resources.NoReflexPhrase);
        public static readonly ReflexTestResults NtCal = new ReflexTestResults("NtCal", Properties.Resources.NtCalPhrase);
        public static readonly ReflexTestResults NotTested = new ReflexTestResults("NotTested", Properties.Resources.NotTestedPhrase);
        /// <summary>
        /// The moniker is spelled "RefexDetected" and ReflexFound compares against this field, so
        /// renaming the moniker would break any stored value that uses the current spelling.
        /// </summary>
        public static readonly ReflexTestResults RefexDetected = new ReflexTestResults("RefexDetected", Properties.Resources.ReflexDetectedPhrase);
        public static readonly ReflexTestResults NoReflex = new ReflexTestResults("NoReflex", Properties.Resources.NoReflexPhrase);
        /// <summary>
        /// The single space as display text keeps an empty cell when no result exists. This is the
        /// default value set in the static constructor.
        /// </summary>
        public static readonly ReflexTestResults NoData = new ReflexTestResults("NoData", " ");

        /// <summary>
        /// Initializes static members of the <see cref="ReflexTestResults"/> class.
        /// </summary>
        static ReflexTestResults()
        {
            // Needs to be specified after initializing the static members or there would be null-reference exception that happens because of the initialization order
            DefaultValue = NoData;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflexTestResults"/> class.
        /// </summary>
        /// <param name="moniker">MONIKER for the ReflexTestResults </param>
        /// <param name="linguaFranca">The display text for the ReflexTestResults</param>
        private ReflexTestResults(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Returns true if Reflex is found.
        /// </summary>
        public bool ReflexFound()
        {
            // Only Yes and RefexDetected count as a found reflex. Every other outcome, including
            // ERROR, NtCal and NoData, returns false, so false means no positive result, not that
            // there was no reflex.
            return Equals(Yes) || Equals(RefexDetected);
        }
    }
}
