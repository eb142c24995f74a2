using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IAmtasScreening
    /// </summary>
    public interface IAmtasScreening : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the screening date and time.
        /// </summary>
        /// <value>
        ///     The screening date and time.
        /// </value>
        DateTime ScreeningDateTime { get; }

        /// <summary>
        ///     Gets the version.
        /// </summary>
        /// <value>
        ///     The version.
        /// </value>
        string Version { get; }

        /// <summary>
        ///     Gets the screening level.
        /// </summary>
        /// <value>
        ///     The screening level.
        /// </value>
        int ScreeningLevel { get; }

        /// <summary>
        ///     Gets the pass criterion.
        /// </summary>
        /// <value>
        ///     The pass criterion.
        /// </value>
        int PassCriterion { get; }

        /// <summary>
        ///     Gets the predicted accuracy.
        /// </summary>
        /// <value>
        ///     The predicted accuracy.
        /// </value>
        PredictedAccuracy PredictedAccuracy { get; }

        /// <summary>
        ///     Gets the screening results.
        /// </summary>
        /// <value>
        ///     The screening results.
        /// </value>
        IEnumerable<AmtasScreeningResult> ScreeningResults { get; }
    }
}
