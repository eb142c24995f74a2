/*
 * A closed set of three gradient modes. Each mode is a static instance made through the private
 * constructor, so code outside the class cannot add values.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// Gradient display mode. Off is the default.
    /// </summary>
    public sealed class GradientStatus : Enumeration<GradientStatus>
    {
        static GradientStatus()
        {
            // Static field initializers run before this body, so Off is already constructed when
            // it is assigned here.
            DefaultValue = Off;
        }

        public static readonly GradientStatus Off = new GradientStatus("Off");
        public static readonly GradientStatus TympWithDaPa = new GradientStatus("TympWithDaPa");
        public static readonly GradientStatus RatioMl = new GradientStatus("RatioMl");
     
        private GradientStatus(string moniker)
            : base(moniker)
        {
        }
    }
}
