using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCoreReporting.Services;
using ValbeLia.IxtadorCoreReporting.Views;
using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    /// <summary>
    /// Chooses the list item layout from a template's category; any category other than UserDefined
    /// or Locked uses the favourite layout.
    /// </summary>
    public class TemplateCategoryDataTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Returns null when the container is not a FrameworkElement or the item is not a
            // TemplateCategory, which leaves layout selection to WPF's default.
            if (container is FrameworkElement element && item != null && item is TemplateCategory)
            {
                TemplateCategory templateCategory = item as TemplateCategory;
                if (templateCategory == TemplateCategory.UserDefined)
                {
                    DataTemplate dataTemplate =
                        element.FindResource("UserDefinedTemplateDataTemplate") as DataTemplate;
                    return dataTemplate;
                }
                if (templateCategory == TemplateCategory.Locked)
                {
                    DataTemplate dataTemplate =
                        element.FindResource("LockedTemplateDataTemplate") as DataTemplate;
                    return dataTemplate;
                }
                else
                {
                    DataTemplate dataTemplate =
                        element.FindResource("FavoriteTemplateDataTemplate") as DataTemplate;
                    return dataTemplate;
                }
            }

            return null;
        }
    }
}
