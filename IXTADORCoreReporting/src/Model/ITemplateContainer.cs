/*
 * Describes a container by WPF position, width, height and stacking order, with an observable
 * collection of TemplateComponent items.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    public interface ITemplateContainer
    {
        Point Position { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double ZIndex { get; set; }
        ObservableCollection<TemplateComponent> TemplateComponents { get; set; }
    }
}
