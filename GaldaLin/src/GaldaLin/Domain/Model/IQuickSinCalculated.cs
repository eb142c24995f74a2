using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     IQUickSinCalculated
    /// </summary>
    public interface IQuickSinCalculated : ICustomSerializable
    {
        /// <summary>
        ///     Gets the right ear.
        /// </summary>
        QuickSinEar RightEar { get; }

        /// <summary>
        ///     Gets the both ears.
        /// </summary>
        QuickSinEar BothEars { get; }

        /// <summary>
        ///     Gets the left ear.
        /// </summary>
        QuickSinEar LeftEar { get; }
    }
}
