/*
 * Complements BeginRenameBehavior by ending renaming on the element's data context when that
 * context implements ISupportsRename. Renaming ends when the element loses focus or when Return is
 * released over it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Ixtador.Wpf
{
    public class RenameBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.LostFocus += AssociatedObjectOnLostFocus;
            AssociatedObject.KeyUp += AssociatedObjectOnKeyUp;
        }

        /// <summary>
        /// LostFocus is routed, so focus leaving a child of the element also ends renaming.
        /// </summary>
        private void AssociatedObjectOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            var supportsRename = AssociatedObject.DataContext as ISupportsRename;

            if (supportsRename != null)
            {
                supportsRename.EndRenaming();
            }
        }

        private void AssociatedObjectOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            // Releasing Return and then losing focus calls EndRenaming twice, and the context
            // receives both calls.
            if (keyEventArgs.Key == Key.Return)
            {
                var supportsRename = AssociatedObject.DataContext as ISupportsRename;

                if (supportsRename != null)
                {
                    supportsRename.EndRenaming();
                }
            }
         
        }
    }
}
