/*
 * Holds the template editor window's last position, size and window state as plain properties for
 * ITemplateEditorSettings.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCore.Configurations
{
  public class TemplateEditorSettings : ITemplateEditorSettings
  {
    public int LastTop { get; set; }
    public int LastLeft { get; set; }
    public int LastHeight { get; set; }
    public int LastWidth { get; set; }
    public WindowState LastWindowState { get; set; }
  }
}
