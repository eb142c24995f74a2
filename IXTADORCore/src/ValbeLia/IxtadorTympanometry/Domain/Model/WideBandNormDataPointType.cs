/*
 * Defines the three pressure-point counts of a wide band norm value as enumeration members, each
 * built from a moniker and a localized phrase. The private constructor means no other instances
 * can be made outside this class.
 */
using ValbeLia.IxtadorCore.Framework;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// How many pressure points a wide band norm value holds.
    /// </summary>
    public class WideBandNormDataPointType : Enumeration<WideBandNormDataPointType>
    {
        public static readonly WideBandNormDataPointType MonoPoint = new WideBandNormDataPointType("MonoPoint", Resources.MonoPointPhrase);
        public static readonly WideBandNormDataPointType DualPoint = new WideBandNormDataPointType("DualPoint", Resources.DualPointPhrase);
        public static readonly WideBandNormDataPointType QuadPoint = new WideBandNormDataPointType("QuadPoint", Resources.QuadPointPhrase);

        private WideBandNormDataPointType(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        static WideBandNormDataPointType()
        {
            // Static field initializers run before this body, so MonoPoint is already built here
            // and is not null.
            DefaultValue = MonoPoint;
        }
    }
}
