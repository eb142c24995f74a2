/*
 * Declares the remembered template browser and editor settings and a default implementation that
 * builds a fresh part of each kind per instance, so separate TemplateSettings objects never share
 * a part.
 */
using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorCore.Interfaces
{
  public interface ITemplateSettings
  {
    ITemplateBrowserSettings TemplateBrowserSettings { get; }
    ITemplateEditorSettings TemplateEditorSettings { get; }
  }
}

namespace ValbeLia.IxtadorCore.Configurations
{
  using ValbeLia.IxtadorCore.Interfaces;

  /// <summary>
  /// Both parts are created in the constructor, so neither is ever null.
  /// </summary>
  public class TemplateSettings : ITemplateSettings
  {
    public TemplateSettings()
    {
      TemplateBrowserSettings = new TemplateBrowserSettings();
      TemplateEditorSettings = new TemplateEditorSettings();
    }
    /// <summary>
    /// The private setters mean callers can change what a part holds but cannot swap the part
    /// itself.
    /// </summary>
    public ITemplateBrowserSettings TemplateBrowserSettings { get; private set; }
    public ITemplateEditorSettings TemplateEditorSettings { get; private set; }
  }
}
