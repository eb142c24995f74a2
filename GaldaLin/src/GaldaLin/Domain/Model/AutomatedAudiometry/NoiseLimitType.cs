/*
 * Defines three noise-limit types, OSHA, ANSI and Custom, as a closed Enumeration built in the
 * static constructor; each carries only a moniker, with no resource phrase.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public sealed class NoiseLimitType : Enumeration<NoiseLimitType>
    {
        static NoiseLimitType()
        {
            OSHA = new NoiseLimitType("OSHA");
            ANSI = new NoiseLimitType("ANSI");
            Custom = new NoiseLimitType("Custom");

            // No member is the default here, unlike the other enumerations in this namespace.
            DefaultValue = null;
        }

        private NoiseLimitType(string moniker)
            : base(moniker)
        { }

        public static readonly NoiseLimitType OSHA;
        public static readonly NoiseLimitType ANSI;
        public static readonly NoiseLimitType Custom;
    }
}
