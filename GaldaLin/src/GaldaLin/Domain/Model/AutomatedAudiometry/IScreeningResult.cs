using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IScreeningResult
    /// </summary>
    public interface IScreeningResult : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the ear.
        /// </summary>
        /// <value>
        ///     The ear.
        /// </value>
        Ear EarSide { get; }

        /// <summary>
        ///     Gets the total.
        /// </summary>
        /// <value>
        ///     The total.
        /// </value>
        int Total { get; }

        /// <summary>
        ///     Gets the percent.
        /// </summary>
        /// <value>
        ///     The percent.
        /// </value>
        int Percent { get; }

        /// <summary>
        ///     Gets the score.
        /// </summary>
        /// <value>
        ///     The score.
        /// </value>
        string Score { get; }

        /// <summary>
        ///     Gets the screening report.
        /// </summary>
        /// <value>
        ///     The screening report.
        /// </value>
        string ScreeningReport { get; }

        /// <summary>
        ///     Gets the screening data list.
        /// </summary>
        /// <value>
        ///     The screening data list.
        /// </value>
        IEnumerable<AmtasScreeningData> ScreeningDataList { get; }
    }
}
