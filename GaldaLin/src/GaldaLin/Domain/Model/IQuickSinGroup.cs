using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     IQuickSinGroup
    /// </summary>
    public interface IQuickSinGroup : ICustomSerializable
    {
        /// <summary>
        ///     Name of the Group
        /// </summary>
        string GroupName { get; }

        /// <summary>
        ///     Gets the CalculatedValues for Calculated Tab
        /// </summary>
        QuickSinCalculated CalculatedValues { get; }
    }
}
