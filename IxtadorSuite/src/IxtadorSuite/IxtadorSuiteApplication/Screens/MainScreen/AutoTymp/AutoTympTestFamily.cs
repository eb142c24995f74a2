/*
 * Defines a closed set of three AutoTymp test families as Enumeration instances, each passing the
 * same string as both constructor arguments; the static constructor makes Hz226 the default value.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Screens.MainScreen.AutoTymp
{
    public sealed class AutoTympTestFamily : Enumeration<AutoTympTestFamily>
    {
        public static readonly AutoTympTestFamily
            Audiometry  = new AutoTympTestFamily("Audiometry", "Audiometry"),
            Hz226       = new AutoTympTestFamily("Hz226", "Hz226"),
            Hz1000      = new AutoTympTestFamily("Hz1000", "Hz1000");

        private AutoTympTestFamily(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }

        static AutoTympTestFamily()
        {
            DefaultValue = Hz226;
        }

    }
}
