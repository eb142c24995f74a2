using ValbeLia.ObdeVo.Configurations;
using ValbeLia.ObdeVo.Interfaces;

namespace ValbeLia.ObdeVo.Configurations
{
  public class TemplateBrowserSettings : ITemplateBrowserSettings
  {
    /// <summary>
    /// Remembers the category last shown so that the browser can reopen on it.
    /// </summary>
    public TemplateCategory LastBrowsedCategory { get; set; }
  }
}
