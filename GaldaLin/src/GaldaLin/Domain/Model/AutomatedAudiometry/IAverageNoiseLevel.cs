using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///      averager noie level
    /// </summary>
    public interface IAverageNoiseLevel : ICustomSerializableEx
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
        ///     Gets the measured.
        /// </summary>
        /// <value>
        ///     The measured.
        /// </value>
        double Measured { get; }
    }
}
