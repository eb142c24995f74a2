/*
 * Holds the template category that was browsed last, exposed through ITemplateBrowserSettings.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCore.Configurations
{
  public class TemplateBrowserSettings : ITemplateBrowserSettings
  {
    public TemplateCategory LastBrowsedCategory { get; set; }
  }
}
