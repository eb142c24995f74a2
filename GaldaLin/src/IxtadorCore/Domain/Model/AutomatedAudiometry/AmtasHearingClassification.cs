/*
 * Defines a closed set of eight audiogram hearing classifications, each pairing a fixed moniker
 * with a localized display phrase taken from the resources. Because the constructor is private,
 * the static instances created here are the only ones that exist.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///<para>
    /// An enumeration that represents the hearing classification of an audiogram.
    /// </para>
    /// </summary>
    public sealed class AmtasHearingClassification : Enumeration<AmtasHearingClassification>
    {

        public static readonly AmtasHearingClassification Normal;
        public static readonly AmtasHearingClassification FlatHearingLoss;
        public static readonly AmtasHearingClassification SlopingHearingLoss;
        public static readonly AmtasHearingClassification RisingHearingLoss;
        public static readonly AmtasHearingClassification TroughShapedHearingLoss;
        public static readonly AmtasHearingClassification PeakedHearingLoss;
        public static readonly AmtasHearingClassification Other;
        public static readonly AmtasHearingClassification Unknown;

        /// <summary>
        /// Every instance is built before the default is assigned, so DefaultValue points to an
        /// Other that already exists.
        /// </summary>
        static AmtasHearingClassification()
        {
            Normal = new AmtasHearingClassification("Normal", Resources.NormalPhrase);
            FlatHearingLoss = new AmtasHearingClassification("FlatHearingLoss", Resources.FlatHearingLossPhrase);
            SlopingHearingLoss = new AmtasHearingClassification("SlopingHearingLoss", Resources.SlopingHearingLossPhrase);
            RisingHearingLoss = new AmtasHearingClassification("RisingHearingLoss", Resources.RisingHearingLossPhrase);
            TroughShapedHearingLoss = new AmtasHearingClassification("TroughShapedHearingLoss", Resources.TroughShapedHearingLossPhrase);
            PeakedHearingLoss = new AmtasHearingClassification("PeakedHearingLoss", Resources.PeakedHearingLossPhrase);
            Other = new AmtasHearingClassification("Other", Resources.OtherPhrase);
            Unknown = new AmtasHearingClassification("Unknown", Resources.UnknownPhrase);

            // The default is Other, not Unknown, so the two stay separate values.
            DefaultValue = Other;
        }

        private AmtasHearingClassification(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
