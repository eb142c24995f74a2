using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IAudiometryClassification
    /// </summary>
    public interface IAudiometryClassification : IAudiometry
    {
        /// <summary>
        ///     Gets the amtas qc summary.
        /// </summary>
        /// <value>
        ///     The amtas qc summary.
        /// </value>
        AmtasQcSummary AmtasQcSummary { get; }

        /// <summary>
        ///     Gets the amtas qc indicators.
        /// </summary>
        /// <value>
        ///     The amtas qc indicators.
        /// </value>
        AmtasQcIndicators AmtasQcIndicators { get; }

        /// <summary>
        ///     Gets the amtas qc prediction.
        /// </summary>
        /// <value>
        ///     The amtas qc prediction.
        /// </value>
        AmtasQcPrediction AmtasQcPrediction { get; }

        /// <summary>
        ///     Gets the amtas ptas.
        /// </summary>
        /// <value>
        ///     The amtas ptas.
        /// </value>
        IEnumerable<AmtasPTA> AmtasPTAs { get; }

        /// <summary>
        ///     Gets the amtas comments.
        /// </summary>
        /// <value>
        ///     The amtas comments.
        /// </value>
        string AmtasComments { get; }

        /// <summary>
        ///     Gets the amclass audiogram classifications.
        /// </summary>
        /// <value>
        ///     The amclass audiogram classifications.
        /// </value>
        IEnumerable<AmclassAudiogramClassification> AmclassAudiogramClassifications { get; }

        /// <summary>
        ///     Gets the amtas screening.
        /// </summary>
        /// <value>
        ///     The amtas screening.
        /// </value>
        AmtasScreening AmtasScreening { get; }
    }
}
