using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IQCFalseAlarmRate
    /// </summary>
    public interface IQcFalseAlarmRate : ICustomSerializable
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
