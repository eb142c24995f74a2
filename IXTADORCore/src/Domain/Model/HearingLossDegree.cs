/*
 * Defines seven fixed hearing-loss grades, each with a moniker and a display phrase taken from the
 * resource file.
 */
using ValbeLia.IxtadorCore.Framework;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// The grades are declared from least to most severe, from Normal to Profound.
    /// </summary>
    public class HearingLossDegree : Enumeration<HearingLossDegree>
    {
        /// <summary>
        /// Each moniker is the same text as its field name.
        /// </summary>
        public static readonly HearingLossDegree Normal = new HearingLossDegree("Normal", Resources.NormalPhrase);
        public static readonly HearingLossDegree Slight = new HearingLossDegree("Slight", Resources.SlightPhrase);
        public static readonly HearingLossDegree Mild= new HearingLossDegree("Mild", Resources.MildPhrase);
        public static readonly HearingLossDegree Moderate = new HearingLossDegree("Moderate", Resources.ModeratePhrase);
        public static readonly HearingLossDegree ModeratelySevere = new HearingLossDegree("ModeratelySevere", Resources.ModeratelySeverePhrase);
        public static readonly HearingLossDegree Severe = new HearingLossDegree("Severe", Resources.SeverePhrase);
        public static readonly HearingLossDegree Profound= new HearingLossDegree("Profound", Resources.ProfoundPhrase);

        /// <summary>
        /// Static field initializers run before this body, so Normal already exists when it is
        /// assigned.
        /// </summary>
        static HearingLossDegree()
        {
            // Normal, meaning no loss, is the default.
            DefaultValue = Normal;
        }

        /// <summary>
        /// Private, so these seven grades are the only instances, and a new grade has to be added
        /// as another static field.
        /// </summary>
        private HearingLossDegree(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }
    }
}
