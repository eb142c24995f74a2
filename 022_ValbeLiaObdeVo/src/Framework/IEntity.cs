using System;

namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// Object with a stable identifier.
    /// </summary>
    public interface IEntity
    {
        Guid EntityId { get; }
    }
}
