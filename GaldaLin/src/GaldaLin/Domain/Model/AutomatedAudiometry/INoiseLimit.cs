using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     AMTAS noise limit
    /// </summary>
    public interface INoiseLimit : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the frequency.
        /// </summary>
        /// <value>
        ///     The frequency.
        /// </value>
        int Frequency { get; }

        /// <summary>
        ///     Gets the limit.
        /// </summary>
        /// <value>
        ///     The limit.
        /// </value>
        double Limit { get; }

        /// <summary>
        ///     Gets the alert count.
        /// </summary>
        /// <value>
        ///     The alert count.
        /// </value>
        int AlertCount { get; }

        /// <summary>
        ///     Gets the alert percent.
        /// </summary>
        /// <value>
        ///     The alert percent.
        /// </value>
        double AlertPercent { get; }

        /// <summary>
        ///     Gets the type of the limit.
        /// </summary>
        /// <value>
        ///     The type of the limit.
        /// </value>
        NoiseLimitType LimitType { get; }
    }
}
