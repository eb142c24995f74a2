using System.Windows;
using ValbeLia.ObdeVo.Configurations;
using ValbeLia.ObdeVo.Interfaces;

namespace ValbeLia.ObdeVo.Configurations
{
  public class TemplateEditorSettings : ITemplateEditorSettings
  {
    /// <summary>
    /// The last position, size and state of the editor window, kept so that it can be restored.
    /// </summary>
    public int LastTop { get; set; }
    public int LastLeft { get; set; }
    public int LastHeight { get; set; }
    public int LastWidth { get; set; }
    public WindowState LastWindowState { get; set; }
  }
}
