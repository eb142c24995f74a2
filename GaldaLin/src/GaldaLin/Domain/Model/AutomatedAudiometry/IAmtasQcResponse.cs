using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IAmtasQCResponse
    /// </summary>
    public interface IAmtasQcResponse : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the patient response time per trail.
        /// </summary>
        /// <value>
        ///     The response time per trial.
        /// </value>
        double ResponseTimePerTrial { get; }

        /// <summary>
        ///     Gets the patient response time total.
        /// </summary>
        /// <value>
        ///     The global response time.
        /// </value>
        double GlobalResponseTime { get; }

        /// <summary>
        ///     Gets the global response trails.
        /// </summary>
        /// <value>
        ///     The global response trials.
        /// </value>
        double GlobalResponseTrials { get; }
    }
}
