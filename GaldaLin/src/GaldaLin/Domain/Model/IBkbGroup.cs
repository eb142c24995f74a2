using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     IBkbGroup
    /// </summary>
    public interface IBkbGroup : ICustomSerializable
    {
        /// <summary>
        ///     Name of the Group
        /// </summary>
        string GroupName { get; }

        /// <summary>
        ///     Gets the CalculatedValues for Calculated Tab
        /// </summary>
        BkbCalculated CalculatedValues { get; }

        /// <summary>
        ///     Gets the left ear.
        /// </summary>
        BkbEar LeftEar { get; }

        /// <summary>
        ///     Gets the right ear.
        /// </summary>
        BkbEar RightEar { get; }

        /// <summary>
        ///     Gets the both ears.
        /// </summary>
        BkbEar BothEars { get; }
    }
}
