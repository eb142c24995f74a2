/*
 * This Freezable holds any object in its Data dependency property, so that value can be bound to
 * and reached from other bindings.
 */
using System.Windows;

namespace ValbeLia.IxtadorSuiteCore.Views
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override to produce new instances, for example when it is
        /// cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(default(object)));


        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
