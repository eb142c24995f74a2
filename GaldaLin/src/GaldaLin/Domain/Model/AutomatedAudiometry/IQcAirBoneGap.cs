using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IQCAirBoneGap
    /// </summary>
    public interface IQcAirBoneGap : ICustomSerializable
    {
        /// <summary>
        ///     Gets the value.
        /// </summary>
        /// <value>
        ///     The value.
        /// </value>
        double Value { get; }
    }
}
