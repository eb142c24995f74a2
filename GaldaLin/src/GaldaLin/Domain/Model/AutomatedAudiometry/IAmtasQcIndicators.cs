using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IAmtasQCIndicators
    /// </summary>
    public interface IAmtasQcIndicators : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the false alarm rates.
        /// </summary>
        /// <value>
        ///     The false alarm rates.
        /// </value>
        IEnumerable<QcFalseAlarmRate> FalseAlarmRates { get; }

        /// <summary>
        ///     Gets the qc fail rates.
        /// </summary>
        /// <value>
        ///     The qc fail rates.
        /// </value>
        IEnumerable<QcFailRate> QcFailRates { get; }

        /// <summary>
        ///     Gets the average air test retest difference.
        /// </summary>
        /// <value>
        ///     The average ac test retest difference.
        /// </value>
        IEnumerable<QcRetestDiff> AverageAcTestRetestDiffs { get; }

        /// <summary>
        ///     Gets the times times trial.
        /// </summary>
        /// <value>
        ///     The times times trial.
        /// </value>
        IEnumerable<QcTimePerTrial> TimesPerTrial { get; }

        /// <summary>
        ///     Gets the response.
        /// </summary>
        /// <value>
        ///     The response.
        /// </value>
        AmtasQcResponse Response { get; }

        /// <summary>
        ///     Gets the air bone gaps.
        /// </summary>
        /// <value>
        ///     The air bone gaps.
        /// </value>
        IEnumerable<QcAirBoneGap> AirBoneGaps { get; }

        /// <summary>
        ///     Gets the bone air gaps.
        /// </summary>
        /// <value>
        ///     The bone air gaps.
        /// </value>
        IEnumerable<QcBoneAirGap> BoneAirGaps { get; }
    }
}
