/*
 * Attaches to an element and, when F2 is released over it, asks the element's data context to
 * begin renaming. Contexts that do not implement ISupportsRename are ignored.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Ixtador.Wpf
{
    public class BeginRenameBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyUp += AssociatedObjectOnKeyUp;
        }

        private void AssociatedObjectOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            // The check runs on key release, and only for F2.
            if (keyEventArgs.Key == Key.F2)
            {
                var supportsRename = AssociatedObject.DataContext as ISupportsRename;

                if (supportsRename != null)
                {
                    supportsRename.BeginRenaming();
                }
            }
        }
    }
}
