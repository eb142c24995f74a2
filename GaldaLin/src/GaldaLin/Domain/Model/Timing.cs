/*
 * Defines the Steady and Pulsed timing values with fixed monikers and localized labels; Steady,
 * the first created, is the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public class Timing : Enumeration<Timing>
    {
        #region Public Properties

        public static readonly Timing Steady;

        public static readonly Timing Pulsed;
        #endregion

        #region Constructors

        static Timing()
        {
            Steady = new Timing("Steady", Resources.Steady);
            Pulsed = new Timing("Pulsed", Resources.Pulsed);

            DefaultValue = Steady;
        }

        private Timing(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
        #endregion
    }
}
