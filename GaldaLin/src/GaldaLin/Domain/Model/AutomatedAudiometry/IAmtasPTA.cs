using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     IAmtasPTA
    /// </summary>
    public interface IAmtasPTA : ICustomSerializable
    {
        /// <summary>
        ///     Gets the ear side.
        /// </summary>
        /// <value>
        ///     EarSide
        /// </value>
        Ear EarSide { get; }

        /// <summary>
        ///     Gets the pure tone averages.
        /// </summary>
        /// <value>
        ///     PTA
        /// </value>
        IEnumerable<PtaValue> PureToneAverages { get; }
    }
}
