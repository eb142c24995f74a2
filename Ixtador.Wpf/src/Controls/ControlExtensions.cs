/*
 * Appends items to a ListBox or ComboBox without clearing what is already there. Each item is
 * wrapped in a container that shows its ToString text and keeps the object itself in Tag, so
 * callers read Tag back to get it.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Ixtador.Wpf.Controls
{
    public static class ControlExtensions
    {
        /// <summary>
        /// A null items argument, or a null entry in it, throws when enumerated or when ToString is
        /// called. Selection uses reference equality, because the class constraint binds == to
        /// object identity. If selected appears twice, both wrappers are marked selected.
        /// </summary>
        public static void AppendListItems<T>(
            this ListBox listBox,
            IEnumerable<T> items,
            int? itemWidthInPx = null,
            T selected = null
        ) where T : class
        {
            foreach (var item in items)
            {
                var listItem = new ListBoxItem
                {
                    Content = item.ToString(),
                    Tag = item
                };
                if (itemWidthInPx.HasValue)
                {
                    listItem.Width = itemWidthInPx.Value;
                }
                if(selected != null)
                {
                    if(item == selected)
                    {
                        listItem.IsSelected = true;
                    }
                }
                listBox.Items.Add(listItem);
            }
        }


        /// <summary>
        /// Behaves the same as the ListBox overload, but creates ComboBoxItem wrappers.
        /// </summary>
        public static void AppendListItems<T>(
            this ComboBox listBox, 
            IEnumerable<T> items, 
            int? itemWidthInPx = null,
            T selected = null
        ) where T : class
        {
            foreach (var item in items)
            {
                var listItem = new ComboBoxItem
                {
                    Content = item.ToString(),
                    Tag = item
                };
                if (itemWidthInPx.HasValue)
                {
                    listItem.Width = itemWidthInPx.Value;
                }
                if (selected != null) 
                {
                    if (item == selected)
                    {                        
                        listItem.IsSelected = true;
                    }
                }
                listBox.Items.Add(listItem);
            }
        }

    }
}
