/*
 * Stores the template category that was browsed last.
 */
namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface ITemplateBrowserSettings
    {
        TemplateCategory LastBrowsedCategory { get; set; }
    }
}
