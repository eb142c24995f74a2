/*
 * Declares an entity identified by a read-only Guid.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework
{
    public interface IEntity
    {
        Guid EntityId { get; }
    }
}
