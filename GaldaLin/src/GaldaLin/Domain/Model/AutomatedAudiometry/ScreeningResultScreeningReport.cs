#region Using

using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

#endregion

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     Screening Within or Outside
    /// </summary>
    public sealed class ScreeningResultScreeningReport : Enumeration<ScreeningResultScreeningReport>
    {
        #region Static Fields

        /// <summary>
        ///     Unknown Data Screening if Within or Outside
        /// </summary>
        public static readonly ScreeningResultScreeningReport Unknown;

        /// <summary>
        ///     Screening Within result.
        /// </summary>
        public static readonly ScreeningResultScreeningReport Within;

        /// <summary>
        ///     Screening Outside result.
        /// </summary>
        public static readonly ScreeningResultScreeningReport Outside;

        #endregion Static Fields

        #region Constructors

        /// <summary>
        ///     Initializes static members of the <see cref="ScreeningResultScreeningReport" /> class.
        /// </summary>
        static ScreeningResultScreeningReport()
        {
            // The monikers are the stored identity of each result, so renaming one breaks matching
            // of previously saved values.
            Unknown = new ScreeningResultScreeningReport("Unknown", Resources.UnknownPhrase);
            Within = new ScreeningResultScreeningReport("Within", Resources.WithinPhrase);
            Outside = new ScreeningResultScreeningReport("Outside", Resources.OutsidePhrase);
            // A result that was never set reads as Unknown, so it is counted as neither Within nor
            // Outside.
            DefaultValue = Unknown;
        }

        /// <summary>
        ///      Initializes a new instance of the <see cref="ScreeningResultScreeningReport" /> class.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="phrase">The phrase.</param>
        private ScreeningResultScreeningReport(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        #endregion Constructors
    }
}
