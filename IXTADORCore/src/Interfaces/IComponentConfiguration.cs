using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Interfaces
{
    /// <summary>
    /// Groups configuration items under one header. A report component saves it with its template,
    /// written as a typed element, and tracks its changes.
    /// </summary>
    public interface IComponentConfiguration : ICustomSerializable, IChanged, IDisposable
    {
        List<IConfigurationItem> ConfigurationItems { get; } 
    
        String Header { get; }
    }
}
