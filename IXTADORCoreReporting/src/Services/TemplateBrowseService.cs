/*
 * Opens the template browser as a modal dialog and returns the static Template property once the
 * dialog closes. Template is cleared first, so the result is null unless something assigns it
 * while the dialog is open.
 */
using ValbeLia.IxtadorCore.Framework;

using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.IxtadorCoreReporting.Services
{
    public class TemplateBrowseService
    {
        #region Properties
        public static Template Template { get; set; }
        #endregion

        #region Methods
        public static Template GetTemplate()
        {
            Template = null;

            TemplateBrowserWindow templateBrowserWindow = new TemplateBrowserWindow();
            templateBrowserWindow.ShowDialog();

            return Template;
        }
        #endregion
    }
}
