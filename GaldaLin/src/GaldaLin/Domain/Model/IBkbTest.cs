using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     IBkbTest
    /// </summary>
    public interface IBkbTest
    {
        /// <summary>
        ///     List of measured values
        /// </summary>
        IEnumerable<BkbMeasured> Measured { get; }

        /// <summary>
        ///     AgeGroup used in the test
        /// </summary>
        AgeGroup AgeGroup { get; }

        /// <summary>
        ///     Group1 values
        /// </summary>
        BkbGroup Group1 { get; }

        /// <summary>
        ///     Group2 values
        /// </summary>
        BkbGroup Group2 { get; }
    }
}
