/*
 * Defines a fixed set of graph modes, each pairing a moniker with a localized phrase from the
 * resources, and makes Growth the default.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public class GraphMode : Enumeration<GraphMode>
    {
        #region EnumerationValues
        public static readonly GraphMode Decay;
        public static readonly GraphMode Growth;
        public static readonly GraphMode Arlt;
        #endregion

        static GraphMode()
        {
            Decay = new GraphMode("Decay", Properties.Resources.DecayPhrase);
            Growth = new GraphMode("Growth", Properties.Resources.ReflexGrowthPhrase);
            Arlt = new GraphMode("Arlt", Properties.Resources.ReflexARLTPhrase);
            // Runs after the three instances exist, so the default refers to a built value.
            DefaultValue = Growth;
        }

        /// <summary>
        /// Private, so only the static constructor creates instances.
        /// </summary>
        private GraphMode(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }
    }
}
