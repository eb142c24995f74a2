using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// Designed to be the base class of objects that implement the <see cref="INotifyPropertyChanged"/> interface.
    /// </summary>
    /// <seealso cref="PropertyChanged"/>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <inheritdoc cref="INotifyPropertyChanged.PropertyChanged"/>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property changed event delegate.
        /// </summary>
        protected event Action<string> MyPropertyChanged;

        /// <summary>
        /// Set the <paramref name="storage"/> property to <paramref name="value"/>.
        /// </summary>
        /// <typeparam name="T">The generic type of the property.</typeparam>
        /// <param name="storage">The backing store for value of the property.</param>
        /// <param name="value">The desired value of the property.</param>
        /// <param name="propertyName">Collected from the <paramref name="storage"/>.</param>
        /// <returns>Return <see langword="true"/> when the property value changed, <see langword="false"/> otherwise.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // This uses the default comparer: value equality for types that implement IEquatable,
            // reference equality otherwise. An equal value leaves storage alone and raises
            // nothing.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            // The value is stored before raising, so handlers read the new value.
            storage = value;
            RaisePropertyChangedEvent(propertyName);
            return true;
        }

        /// <summary>
        /// The same, with the property named by an expression such as <c>() => Ear</c>.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, System.Linq.Expressions.Expression<Func<T>> property)
        {
            return SetProperty(ref storage, value, ValbeLia.IxtadorCore.Util.TypeUtil.GetName(property));
        }

        /// <summary>
        /// An event handler for events that are secondarily observable from an object.
        /// </summary>
        /// <param name="source">The object from which additional events are being raised.</param>
        /// <param name="propertyChangedEventArgs">Contains the name of the property changed.</param>
        protected void OnPropertyChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Another object's event is re-raised with this object as the sender and the same
            // property name.
            RaisePropertyChangedEvent(propertyChangedEventArgs);
        }

        /// <summary>
        /// Call this method to forward a <see cref="PropertyChangedEventArgs"/> - initialized with the supplied property name - to listeners.
        /// <seealso cref="PropertyChanged"/>
        /// </summary>
        /// <param name="propertyName">The property name of the <see cref="PropertyChangedEventArgs"/> to be raised.</param>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            // This overload is not virtual and skips the virtual one. Overrides of
            // RaisePropertyChangedEvent never see events raised by name.
            RaisePropertyChangedEventImpl(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Call this method to forward a <see cref="PropertyChangedEventArgs"/> - supplied by this caller - to listeners.
        /// <seealso cref="PropertyChanged"/>
        /// </summary>
        /// <param name="propertyChangedEventArgs">The event arguments to be raised.</param>
        protected virtual void RaisePropertyChangedEvent(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            RaisePropertyChangedEventImpl(propertyChangedEventArgs);
        }

        private void RaisePropertyChangedEventImpl(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // MyPropertyChanged runs before PropertyChanged. If one of its handlers throws,
            // PropertyChanged is not raised.
            MyPropertyChanged?.Invoke(propertyChangedEventArgs.PropertyName);
            PropertyChanged?.Invoke(this, propertyChangedEventArgs);
        }
    }
}
