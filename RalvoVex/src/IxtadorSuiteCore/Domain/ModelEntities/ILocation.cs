/*
 * Location entity shape: a settable Guid identifier plus a name string.
 */
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using System;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public interface ILocation
    {
        Guid EntityId { get; set; }

        string Name { get; set; }
    }
}
