/*
 * Stores the editor window's last position, size and window state as settable values.
 */
using System.Windows;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface ITemplateEditorSettings
    {
        int LastTop { get; set; }
        int LastLeft { get; set; }
        int LastHeight { get; set; }
        int LastWidth { get; set; }
        WindowState LastWindowState { get; set; }
    }
}
