/*
 * Provides an attached nullable bool Close that closes the element's window once the value
 * changes. True or false is written to DialogResult, which closes a dialog with that result, while
 * null closes the window directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtador.Wpf
{
    public static class WindowCloseBehaviour
    {
        public static readonly DependencyProperty CloseProperty =
            DependencyProperty.RegisterAttached("Close", typeof (bool?), typeof (WindowCloseBehaviour),
                new UIPropertyMetadata(null, OnClose));

        public static void SetClose(DependencyObject target, bool? value)
        {
            target.SetValue(CloseProperty, value);
        }

        public static bool? GetClose(DependencyObject target)
        {
            return (bool?) target.GetValue(CloseProperty);
        }

        private static void OnClose(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The element may be the window itself or anything inside one. An element in no window
            // does nothing.
            var window = sender is Window ? sender as Window : Window.GetWindow(sender);
            if (window == null)
            {
                return;
            }
            // The callback only fires on a change, so setting the same value again does nothing.
            if (e.NewValue is bool)
            {
                try
                {
                    window.DialogResult = (bool) e.NewValue;
                }
                catch
                {
                    // Setting DialogResult throws when the window was not shown with ShowDialog,
                    // so the window is closed plainly instead.
                    window.Close();
                }
            }
            else
            {
                window.Close();
            }
        }
    }
}
