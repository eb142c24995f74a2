using System.ComponentModel;

namespace Ixtador.Wpf.Model
{
    public abstract class NotifyPropertyChangedBase
        : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void PostPropertyChanged(string propertyName)
        {
            // The local copy means an unsubscribe on another thread between the check and the call
            // cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Equal values return false and raise nothing. Unlike the dirty-tracking base class, no
        /// flag is set here.
        /// </summary>
        protected bool SetPropertyValue<T>(ref T property, T newValue, string propertyName)
        {
            // check if new value is the same as the old value
            if (Equals(property, newValue))
            {
                return false;
            }

            // update the property value
            property = newValue;

            // post a notification that this property has changed
            PostPropertyChanged(propertyName);

            return true;
        }
    } // class NotifyPropertyChangedBase
} // namespace Ixtador.Wpf.Model
