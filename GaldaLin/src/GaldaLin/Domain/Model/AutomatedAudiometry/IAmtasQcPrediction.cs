using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IAmtasQCPrediction
    /// </summary>
    public interface IAmtasQcPrediction : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the intercept.
        /// </summary>
        /// <value>
        ///     The intercept.
        /// </value>
        double Intercept { get; }

        /// <summary>
        ///     Gets the prediction values.
        /// </summary>
        /// <value>
        ///     The prediction values.
        /// </value>
        IEnumerable<QcPredictionValue> PredictionValues { get; }

        /// <summary>
        ///     Gets the prediction status.
        /// </summary>
        /// <value>
        ///     The prediction status.
        /// </value>
        QcPredictionStatus PredictionStatus { get; }
    }
}
