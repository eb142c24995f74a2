/*
 * Chooses the item template for a template category by looking up a resource key. UserDefined and
 * Locked each get their own template, and any other category falls back to the favorite template.
 * Null is returned when the item is not a TemplateCategory or the container is not a
 * FrameworkElement.
 */
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCoreReporting.Services;
using ValbeLia.IxtadorCoreReporting.Views;
using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class TemplateCategoryDataTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement element && item != null && item is TemplateCategory)
            {
                TemplateCategory templateCategory = item as TemplateCategory;
                if (templateCategory == TemplateCategory.UserDefined)
                {
                    // FindResource searches upward from the container and throws if no resource
                    // has this key. The as cast yields null if the resource is not a DataTemplate.
                    return element.FindResource("UserDefinedTemplateDataTemplate") as DataTemplate;
                }
                if (templateCategory == TemplateCategory.Locked)
                {
                    return element.FindResource("LockedTemplateDataTemplate") as DataTemplate;
                }
                else
                {
                    // Every category other than UserDefined and Locked ends up here.
                    return element.FindResource("FavoriteTemplateDataTemplate") as DataTemplate;
                }
            }

            // Returning null lets WPF fall back to its default template choice.
            return null;
        }
    }
}
