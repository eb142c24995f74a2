using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     IQuickSinTest
    /// </summary>
    public interface IQuickSinTest
    {
        /// <summary>
        ///     List of measured values
        /// </summary>
        IEnumerable<QuickSinMeasured> Measured { get; }

        /// <summary>
        ///     Group1 values
        /// </summary>
        QuickSinGroup Group1 { get; }

        /// <summary>
        ///     Group2 values
        /// </summary>
        QuickSinGroup Group2 { get; }
    }
}
