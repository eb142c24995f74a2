#region Using

using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

#endregion

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    /// Prediction status.
    /// </summary>
    public sealed class QcPredictionStatus : Enumeration<QcPredictionStatus>
    {
        #region Static Fields

        /// <summary>
        ///     Unknown qc prediction
        /// </summary>
        public static readonly QcPredictionStatus Unknown;

        /// <summary>
        ///     Good qc prediction
        /// </summary>
        public static readonly QcPredictionStatus Good;

        /// <summary>
        ///     Fair qc prediction
        /// </summary>
        public static readonly QcPredictionStatus Fair;

        /// <summary>
        ///     Poor qc prediction
        /// </summary>
        public static readonly QcPredictionStatus Poor;

        /// <summary>
        ///     Incomplete qc prediction
        /// </summary>
        public static readonly QcPredictionStatus Incomplete;
        #endregion Static Fields

        #region Constructors

        /// <summary>
        ///     Initializes static members of the <see cref="QcPredictionStatus"/> class.
        /// </summary>
        static QcPredictionStatus()
        {
            // Monikers are the stored identity of each status, so changing one breaks matching of
            // previously saved values.
            Unknown = new QcPredictionStatus(
                "Unknown",
                Resources.UnknownPhrase);
            Good = new QcPredictionStatus(
                "Good",
                Resources.GoodPhrase);
            Fair = new QcPredictionStatus(
                "Fair",
                Resources.FairPhrase);
            Poor = new QcPredictionStatus(
                "Poor",
                Resources.PoorPhrase);
            Incomplete = new QcPredictionStatus(
                "Incomplete",
                Resources.IncompletePhrase);
            // Incomplete, not Unknown, is the default, so a status that was never set reads as an
            // unfinished prediction.
            DefaultValue = Incomplete;
        }

        /// <summary>
        ///      Initializes a new instance of the <see cref="QcPredictionStatus" /> class.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="phrase">The phrase.</param>
        private QcPredictionStatus(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }
        #endregion Constructors
    }
}
