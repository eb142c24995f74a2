/*
 * Defines four predicted-accuracy grades, Unknown, Good, Fair and Poor, as a closed Enumeration
 * built in the static constructor, with Unknown as the default.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public sealed class PredictedAccuracy : Enumeration<PredictedAccuracy>
    {
        static PredictedAccuracy()
        {
            Unknown = new PredictedAccuracy("Unknown", Resources.UnknownPhrase);
            Good = new PredictedAccuracy("Good", Resources.GoodPhrase);
            Fair = new PredictedAccuracy("Fair", Resources.FairPhrase);
            Poor = new PredictedAccuracy("Poor", Resources.PoorPhrase);

            DefaultValue = Unknown;
        }

        /// <summary>
        /// The private constructor leaves these four static fields as the only instances; each
        /// pairs a moniker with a phrase read from Resources.
        /// </summary>
        private PredictedAccuracy(string moniker, string phrase)
            : base(moniker, phrase)
        { }

        public static readonly PredictedAccuracy Unknown;
        public static readonly PredictedAccuracy Good;
        public static readonly PredictedAccuracy Fair;
        public static readonly PredictedAccuracy Poor;
    }
}
