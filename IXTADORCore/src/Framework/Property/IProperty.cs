/*
 * A named property that combines change notification with the IChanged, IEditable and IEmpty
 * contracts.
 */
using System.ComponentModel;

using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IProperty : INotifyPropertyChanged, IChanged, IEditable, IEmpty
    {
        string Name { get; }
    }
}
