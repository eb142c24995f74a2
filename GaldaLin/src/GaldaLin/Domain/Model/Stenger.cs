/*
 * Defines the two Stenger results, Negative and Positive, with fixed monikers and localized
 * labels; Negative is the default. This type is separate from the TestType.Stenger value.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public class Stenger : Enumeration<Stenger>
    {
        #region Public Properties

        public static readonly Stenger Negative;

        public static readonly Stenger Positive;

        #endregion

        #region Constructors

        static Stenger()
        {
            Negative = new Stenger("Negative", Resources.Negative);
            Positive = new Stenger("Positive", Resources.Positive);

            DefaultValue = Negative;
        }

        private Stenger(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
