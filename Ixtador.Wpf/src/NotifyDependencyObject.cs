using System.Windows;

namespace Ixtador.Wpf
{
    /// <summary>
    /// Dependency object whose dependency properties pass their changes on as property-changed
    /// notifications: OnNotifyPropertyChanged is the shared property-changed callback.
    /// </summary>
    public class NotifyDependencyObject : DependencyObject
    {
        /// <summary>
        /// Passes a dependency property's change to its owner when the owner is a
        /// NotifyDependencyObject; other owners are left alone.
        /// </summary>
        public static void OnNotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NotifyDependencyObject)?.OnDependencyPropertyChanged(e.Property.Name);
        }

        protected virtual void OnDependencyPropertyChanged(string propertyName)
        {
        }
    }
}
