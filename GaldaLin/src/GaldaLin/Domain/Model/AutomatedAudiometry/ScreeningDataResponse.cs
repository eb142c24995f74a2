#region Using

using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

#endregion

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     The response to an automated hearing screening metric.
    /// </summary>
    /// <example>Y or N.</example>
    public sealed class ScreeningDataResponse : Enumeration<ScreeningDataResponse>
    {
        #region Static Fields

        /// <summary>
        ///     Unknown value for the data collected
        /// </summary>
        public static readonly ScreeningDataResponse Unknown;

        /// <summary>
        ///      the "yes" status.
        /// </summary>
        public static readonly ScreeningDataResponse Yes;

        /// <summary>
        ///      the "no" status.
        /// </summary>
        public static readonly ScreeningDataResponse No;

        #endregion Static Fields

        #region Constructors

        /// <summary>
        ///     Initializes static members of the <see cref="ScreeningDataResponse" /> class.
        /// </summary>
        static ScreeningDataResponse()
        {
            Unknown = new ScreeningDataResponse("Unknown", Resources.UnknownPhrase);
            // The monikers are the short forms "Y" and "N", not full words, so stored or compared
            // values must use these letters.
            Yes = new ScreeningDataResponse("Y", Resources.ShortYes);
            No = new ScreeningDataResponse("N", Resources.ShortNo);
            // A response that was never set reads as Unknown rather than as Yes or No.
            DefaultValue = Unknown;
        }

        /// <summary>
        ///      Initializes a new instance of the <see cref="ScreeningDataResponse" /> class.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="phrase">The phrase.</param>
        private ScreeningDataResponse(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        #endregion Constructors
    }
}
