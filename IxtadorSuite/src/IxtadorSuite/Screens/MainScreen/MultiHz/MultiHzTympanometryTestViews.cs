/*
 * Defines a closed set of six test views for the multi-frequency tympanometry screen as an
 * Enumeration subclass. The static constructor builds each member once from a moniker string and a
 * localized phrase from Resources. The private constructor keeps any other instances from being
 * made. Standard is assigned to the inherited DefaultValue.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;


namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    public class MultiHzTympanometryTestViews : Enumeration<MultiHzTympanometryTestViews>
    {
        public static readonly MultiHzTympanometryTestViews Standard;
        public static readonly MultiHzTympanometryTestViews Delta;
        public static readonly MultiHzTympanometryTestViews Resonance;
        public static readonly MultiHzTympanometryTestViews SavedTymp1;
        public static readonly MultiHzTympanometryTestViews SavedTymp2;
        public static readonly MultiHzTympanometryTestViews SavedTymp3;

        private readonly MultiHzProbeTone probe;

        static MultiHzTympanometryTestViews()
        {
            // The moniker names the 226 Hz tone while the field is called Standard; the base
            // receives this string, not the field name.
            Standard = new MultiHzTympanometryTestViews("MultiHzTympanometry226Hz", Resources.MultiHzTympanometryStandardPhrase);
            Delta = new MultiHzTympanometryTestViews("Delta", Resources.MultiHzDeltaPhrase);
            Resonance = new MultiHzTympanometryTestViews("Resonance", Resources.MultiHzResonancePhrase);
            SavedTymp1 = new MultiHzTympanometryTestViews("MultiHzSavedTympanometry1", Resources.MultiHzSavedTympanometry1Phrase);
            SavedTymp2 = new MultiHzTympanometryTestViews("MultiHzSavedTympanometry2", Resources.MultiHzSavedTympanometry2Phrase);
            SavedTymp3 = new MultiHzTympanometryTestViews("MultiHzSavedTympanometry3", Resources.MultiHzSavedTympanometry3Phrase);
            // This runs after Standard is created; assigning it any earlier would store null.
            DefaultValue = Standard;
        }

        /// <summary>
        /// Both arguments pass unchanged to the base Enumeration constructor.
        /// </summary>
        private MultiHzTympanometryTestViews(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }

        public MultiHzProbeTone ProbeTone
        {
            get
            {
                return probe;
            }
        }
    }
}
