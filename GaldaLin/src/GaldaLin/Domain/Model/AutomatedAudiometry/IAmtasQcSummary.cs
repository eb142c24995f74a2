using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IAmtasQCSummary
    /// </summary>
    public interface IAmtasQcSummary : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the total catch trails.
        /// </summary>
        /// <value>
        ///     The total catch trials.
        /// </value>
        double TotalCatchTrials { get; }

        /// <summary>
        ///     Gets the thresholds count.
        /// </summary>
        /// <value>
        ///     The thresholds count.
        /// </value>
        double Thresholds { get; }

        /// <summary>
        ///     Gets the qc fails count.
        /// </summary>
        /// <value>
        ///     The qc fails count.
        /// </value>
        double QcFails { get; }

        /// <summary>
        ///     Gets the tozes count.
        /// </summary>
        /// <value>
        ///     The trials count.
        /// </value>
        double Trials { get; }

        /// <summary>
        ///     Gets the time tz count.
        /// </summary>
        /// <value>
        ///     The time tz count.
        /// </value>
        double TzTime { get; }

        /// <summary>
        ///     Gets the test retest count.
        /// </summary>
        /// <value>
        ///     The test retest count.
        /// </value>
        double TestRetest { get; }

        /// <summary>
        ///     Gets the masker alerts count.
        /// </summary>
        /// <value>
        ///     The masker alerts count.
        /// </value>
        double MaskerAlerts { get; }
    }
}
