using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IQCBoneAirGap
    /// </summary>
    public interface IQcBoneAirGap : ICustomSerializable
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
