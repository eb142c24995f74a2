/*
 * Exposes an attached boolean RenameOnF2 that adds or removes a BeginRenameBehavior in the
 * element's Interaction behaviors, so that F2 starts renaming. The change callback keeps at most
 * one such behavior per element. It adds one when the value becomes true and none exists, and
 * removes the existing one when the value becomes false.
 */
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using JetBrains.Annotations;

namespace Ixtador.Wpf
{
    public static class ListBoxItemAttachedProperties
    {
        public static readonly DependencyProperty RenameOnF2Property =
            DependencyProperty.RegisterAttached("RenameOnF2", typeof (bool), typeof (ListBoxItemAttachedProperties),
                new PropertyMetadata(false, RenameOnF2PropertyChangedCallback));

        public static bool GetRenameOnF2([NotNull] DependencyObject obj)
        {
            return (bool) obj.GetValue(RenameOnF2Property);
        }

        public static void SetRenameOnF2([NotNull] DependencyObject obj, bool value)
        {
            obj.SetValue(RenameOnF2Property, value);
        }

        private static void RenameOnF2PropertyChangedCallback([NotNull] DependencyObject d,
            [NotNull] DependencyPropertyChangedEventArgs e)
        {
            // Other targets are ignored, since BeginRenameBehavior only attaches to a
            // FrameworkElement.
            if (!(d is FrameworkElement))
            {
                return;
            }
            var behaviors = Interaction.GetBehaviors(d);
            // SingleOrDefault throws if the collection already holds more than one
            // BeginRenameBehavior.
            var beginRenameBehavior = behaviors.SingleOrDefault(x => x is BeginRenameBehavior) as BeginRenameBehavior;
            bool newRenameOnF2Value = GetRenameOnF2(d);
            if (beginRenameBehavior != null)
            {
                if (!newRenameOnF2Value)
                {
                    behaviors.Remove(beginRenameBehavior);
                }
            }
            else if (newRenameOnF2Value)
            {
                beginRenameBehavior = new BeginRenameBehavior();
                behaviors.Add(beginRenameBehavior);
            }
        }
    }
}
