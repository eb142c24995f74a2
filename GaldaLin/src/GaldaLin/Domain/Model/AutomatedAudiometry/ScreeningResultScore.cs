#region Using

using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

#endregion

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     Hearing status.
    /// </summary>
    /// <example>Pass or Fail.</example>
    public sealed class ScreeningResultScore : Enumeration<ScreeningResultScore>
    {
        #region Static Fields

        /// <summary>
        ///     Unknown data for the Hearing status
        /// </summary>
        public static readonly ScreeningResultScore Unknown;

        /// <summary>
        ///     Pass result from automated hearing screening.
        /// </summary>
        public static readonly ScreeningResultScore Pass;

        /// <summary>
        ///     Fail result from automated hearing screening.
        /// </summary>
        public static readonly ScreeningResultScore Fail;

        #endregion Static Fields

        #region Constructors

        /// <summary>
        ///     Initializes static members of the <see cref="ScreeningResultScore" /> class.
        /// </summary>
        static ScreeningResultScore()
        {
            // The monikers are the stored identity of each result, so renaming one breaks matching
            // of previously saved values.
            Unknown = new ScreeningResultScore("Unknown", Resources.UnknownPhrase);
            Pass = new ScreeningResultScore("Pass", Resources.PassPhrase);
            Fail = new ScreeningResultScore("Fail", Resources.FailPhrase);
            // A result that was never set reads as Unknown, so it is counted as neither Pass nor
            // Fail.
            DefaultValue = Unknown;
        }

        /// <summary>
        ///      Initializes a new instance of the <see cref="ScreeningResultScore" /> class.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="phrase">The phrase.</param>
        private ScreeningResultScore(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        #endregion Constructors
    }
}
