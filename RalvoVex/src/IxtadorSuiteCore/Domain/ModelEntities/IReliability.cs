/*
 * Reliability entity shape: a settable Guid identifier plus a name string.
 */
using System;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public interface IReliability
    {
        Guid EntityId { get; set; }

        string Name { get; set; }
    }
}
