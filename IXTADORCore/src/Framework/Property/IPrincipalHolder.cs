/*
 * Holds a settable principal and raises property-change notifications.
 */
using System.ComponentModel;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IPrincipalHolder<TType> : INotifyPropertyChanged
    {
        TType Principal { get; set; }
    }
}
