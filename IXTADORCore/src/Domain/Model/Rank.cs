/*
 * Defines two ranks, Primary and Secondary, each built from a moniker alone with no display
 * phrase.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class Rank : Enumeration<Rank>
    {
        public static readonly Rank Primary = new Rank("Primary");
        public static readonly Rank Secondary = new Rank("Secondary");

        static Rank()
        {
            // Primary is used when nothing is set.
            DefaultValue = Primary;
        }

        /// <summary>
        /// Private, so only these two exist.
        /// </summary>
        private Rank(string moniker) : base(moniker)
        {
        }
    }
}
