/*
 * Describes a reflex growth test solely as a read-only sequence of ReflexThresholdTympanometry
 * results.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;

    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    public interface IReflexGrowthTympanometry : ITympanometry
    {
        IEnumerable<ReflexThresholdTympanometry> Reflexes { get; }
    }
}
