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
            // Monikers are fixed strings, so stored values do not depend on the language;
            // only the display text comes from the localized resources.
            None = new Routing("None", Resources.None);
            Left = new Routing("Left", Resources.Left);
            Right = new Routing("Right", Resources.Right);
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
