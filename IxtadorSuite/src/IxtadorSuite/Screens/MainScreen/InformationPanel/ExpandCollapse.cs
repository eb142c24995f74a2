/*
 * Registers an attached bool property named "Expanded" that elements can set and read through the
 * static accessors.
 */
using System.Windows;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    public class ExpandCollapse
    {
        /// <summary>
        /// Defaults to true, so an element counts as expanded until a value is set on it.
        /// </summary>
        public static DependencyProperty ExpandCollapseProperty = DependencyProperty.RegisterAttached("Expanded", typeof(bool), typeof(ExpandCollapse), new PropertyMetadata(true));

        public static void SetExpanded(DependencyObject obj, bool value)
        {
            obj.SetValue(ExpandCollapseProperty, value);
        }

        public static bool GetExpanded(DependencyObject obj)
        {
            return (bool)obj.GetValue(ExpandCollapseProperty);
        }
    }
}
