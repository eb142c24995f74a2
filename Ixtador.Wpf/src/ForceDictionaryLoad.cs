/*
 * Defines an element with one boolean dependency property. Each change is passed first to
 * NotifyDependencyObject.OnNotifyPropertyChanged and then to the instance. The static callback in
 * the metadata runs on every change and dispatches to the protected virtual overload, which raises
 * DummyValueChanged and can be overridden.
 */
using System.Windows;
using JetBrains.Annotations;

namespace Ixtador.Wpf
{
    public class ForceDictionaryLoad : FrameworkElement
    {
        public static readonly DependencyProperty DummyValueProperty 
            = DependencyProperty.Register(nameof(DummyValue), typeof(bool), typeof(ForceDictionaryLoad),
                new PropertyMetadata(false, OnDummyValueChanged));

        public event ChangeEventHandler<bool> DummyValueChanged;
        public bool DummyValue
        {
            get { return (bool) GetValue(DummyValueProperty); }
            set { SetValue(DummyValueProperty, value); }
        }

        protected virtual void OnDummyValueChanged([NotNull] DependencyPropertyChangedEventArgs e)
        {
            DummyValueChanged?.Invoke(this, e);
        }

        public static void OnDummyValueChanged([NotNull] DependencyObject d, [NotNull] DependencyPropertyChangedEventArgs e)
        {
            NotifyDependencyObject.OnNotifyPropertyChanged(d, e);
            // The instance hook is skipped when d is not a ForceDictionaryLoad.
            var f = d as ForceDictionaryLoad;
            f?.OnDummyValueChanged(e);
        }
    }
}
