/*
 * Defines a closed set of four hearing-condition values built once in the static constructor on
 * the Enumeration base; NoCondition, not Unknown, is the default.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public sealed class HearingCondition : Enumeration<HearingCondition>
    {
        static HearingCondition()
        {
            Unknown = new HearingCondition("Unknown", Resources.UnknownPhrase);
            NoCondition = new HearingCondition("NoCondition", Resources.NoConditionPhrase);
            Aided   = new HearingCondition("Aided", Resources.Aided);
            Unaided = new HearingCondition("Unaided", Resources.Unaided);

            DefaultValue = NoCondition;
        }

        /// <summary>
        /// The private constructor keeps these four static fields the only instances; Unknown
        /// shares its resource phrase with other enumerations in this namespace but keeps its own
        /// moniker.
        /// </summary>
        private HearingCondition(string moniker, string phrase)
            : base(moniker, phrase)
        { }

        public static readonly HearingCondition Unknown;
        public static readonly HearingCondition NoCondition;
        public static readonly HearingCondition Aided;
        public static readonly HearingCondition Unaided;
    }
}
