/*
 * A disposable configuration entry whose item type can be read and set.
 */
using System;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IConfigurationItem : IDisposable
    {
        Type ItemType { get; set; }
    }
}
