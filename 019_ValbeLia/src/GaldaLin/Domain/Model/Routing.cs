using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;


namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    /// Which ear or ears a signal is sent to.
    /// </summary>
    public sealed class Routing : Enumeration<Routing>
    {
        #region Public Properties

        public static readonly Routing None;

        public static readonly Routing Left;

        public static readonly Routing Right;

        public static readonly Routing BothLeftAndRight;
        #endregion

        #region Constructors

        static Routing()
        {
            // The first three monikers come from the localized resources, while BothLeftAndRight
            // uses a fixed string, so stored values for the first three depend on the language.
            None = new Routing(Resources.None, Resources.None);
            Left = new Routing(Resources.Left, Resources.Left);
            Right = new Routing(Resources.Right, Resources.Right);
            BothLeftAndRight = new Routing("BothLeftAndRight", Resources.BothLeftAndRight);

            DefaultValue = None;
        }

        Routing(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
