/*
 * Declares a session detail with comments that is also notifying, serializable, change-tracked,
 * kind-comparable and disposable.
 */
using System;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface ISessionInfo : INotifyPropertyChanged, ISerializable, IChanged, IKind, IDisposable
    {
        string Comments { get; set; }
    }
}
