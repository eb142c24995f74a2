using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    /// <summary>
    ///     Entity to store the Noise Monitoring data.
    /// </summary>
    /// <seealso cref="IAudiometry" />
    public interface INoiseMonitoring : IAudiometry
    {
        /// <summary>
        ///     Gets the ranges of noise values obtained during the test, by frequency.
        /// </summary>
        /// <value>
        ///     The average noise levels.
        /// </value>
        IEnumerable<AverageNoiseLevel> AverageNoiseLevels { get; }

        /// <summary>
        ///     Gets the list of noise limits applied during the test, by frequency.
        /// </summary>
        /// <value>
        ///     The limits.
        /// </value>
        IEnumerable<NoiseLimit> Limits { get; }

        /// <summary>
        ///     Gets the upper limit of the noise during the test.
        /// </summary>
        /// <value>
        ///     The maximum limit.
        /// </value>
        double MaxLimit { get; }

        /// <summary>
        ///     Gets the number of alerts detected during the test.
        /// </summary>
        /// <value>
        ///     The maximum count.
        /// </value>
        int MaxCount { get; }

        /// <summary>
        ///     Distraction alert.
        /// </summary>
        /// <value>
        ///     The distraction alert.
        /// </value>
        DistractionAlert DistractionAlert { get; }

        /// <summary>
        ///     Noise limits type.
        /// </summary>
        /// <value>
        ///     The type of the limit.
        /// </value>
        NoiseLimitType LimitType { get; }

        /// <summary>
        ///     Gets the threshold alerts.
        /// </summary>
        /// <value>
        ///     The threshold alerts.
        /// </value>
        IEnumerable<ThresholdAlert> ThresholdAlerts { get; }
    }
}
