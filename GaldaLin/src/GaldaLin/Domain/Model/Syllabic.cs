/*
 * Defines the Single and Multiple syllabic kinds with fixed monikers and localized labels; Single
 * is the default. The class is not sealed, but its private constructor keeps instance creation
 * inside the class.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public class Syllabic : Enumeration<Syllabic>
    {
        #region Public Properties

        public static readonly Syllabic Single;

        public static readonly Syllabic Multiple;

        #endregion

        #region Constructors

        static Syllabic()
        {
            Single = new Syllabic("Single", Resources.Single);
            Multiple = new Syllabic("Multiple", Resources.Multiple);

            DefaultValue = Single;
        }

        private Syllabic(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }
        #endregion
    }
}
