using System;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Interfaces
{
    /// <summary>
    /// Groups configuration items under one header.
    /// </summary>
    public interface IComponentConfiguration : IDisposable
    {
        List<IConfigurationItem> ConfigurationItems { get; } 
    
        String Header { get; }
    }
}
