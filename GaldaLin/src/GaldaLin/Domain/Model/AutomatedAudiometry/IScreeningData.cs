using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IScreeningData
    /// </summary>
    public interface IScreeningData : ICustomSerializableEx
    {
        /// <summary>
        ///     Gets the frequency.
        /// </summary>
        /// <value>
        ///     The frequency.
        /// </value>
        int Frequency { get; }

        /// <summary>
        ///     Gets the response.
        /// </summary>
        /// <value>
        ///     The response.
        /// </value>
        string Response { get; }
    }
}
