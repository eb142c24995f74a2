/*
 * Defines the two presentation kinds, Live and Recorded, each with a display phrase from the
 * resource file.
 */
using ValbeLia.IxtadorCore.Framework;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class Presentation : Enumeration<Presentation>
    {
        public static readonly Presentation Live = new Presentation("Live", Resources.Live);
        public static readonly Presentation Recorded = new Presentation("Recorded", Resources.Recorded);

        static Presentation()
        {
            // Live is chosen when nothing is set.
            DefaultValue = Live;
        }

        /// <summary>
        /// Private, so Live and Recorded are the only instances.
        /// </summary>
        private Presentation(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
