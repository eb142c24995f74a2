using System.Windows.Input;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorSuiteCore;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class ReportTemplateViewModel
    {
        /// <summary>
        /// Shows the report made from the template with the live data; a second request while one
        /// is being made is ignored.
        /// </summary>
        private void ViewReportExecuted(object obj)
        {
            if (viewReportInProgress || reportManager == null)
            {
                return;
            }

            viewReportInProgress = true;
            Mouse.SetCursor(Cursors.Wait);
            try
            {
                if (ReportingFactory.Instance.DataProvider.IsDesignTime)
                {
                    ReportingFactory.Instance.DataProvider.IsDesignTime = false;
                }

                reportManager.TemplateService.ViewTemplate(reportManager.TemplateManager.GetTemplateFromInfo(TemplateInfo));
                reportActionType = ReportActionTypes.View;
            }
            finally
            {
                viewReportInProgress = false;
                Mouse.SetCursor(Cursors.None);
            }
        }
    }
}
