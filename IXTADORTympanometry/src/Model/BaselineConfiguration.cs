/*
 * Fixed set of baseline choices (Auto, PositiveTail, NegativeTail) built on the shared Enumeration
 * base, with Auto as the default; the private constructor keeps these three the only instances.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class BaselineConfiguration : Enumeration<BaselineConfiguration>
    {
        static BaselineConfiguration()
        {
            DefaultValue = Auto;
        }

        public static readonly BaselineConfiguration Auto = new BaselineConfiguration("Auto");
        public static readonly BaselineConfiguration PositiveTail = new BaselineConfiguration("PositiveTail");
        public static readonly BaselineConfiguration NegativeTail = new BaselineConfiguration("NegativeTail");

        private BaselineConfiguration(string moniker)
            : base(moniker)
        {
        }
    }
}
