/*
 * Groups the browser settings and the editor settings for templates.
 */
namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface ITemplateSettings
    {
        ITemplateBrowserSettings TemplateBrowserSettings { get; }
        ITemplateEditorSettings TemplateEditorSettings { get; }
    }
}
