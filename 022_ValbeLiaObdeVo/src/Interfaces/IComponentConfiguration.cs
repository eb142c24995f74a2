using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Interfaces
{
    /// <summary>
    /// Groups configuration items under one header.
    /// </summary>
    public interface IComponentConfiguration : ICustomSerializable, IDisposable
    {
        List<IConfigurationItem> ConfigurationItems { get; } 
    
        String Header { get; }
    }
}
