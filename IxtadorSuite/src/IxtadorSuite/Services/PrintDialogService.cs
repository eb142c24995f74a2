/*
 * Opens the system print dialog with all pages selected and page-range entry allowed, then returns
 * null whatever the user picks.
 */
using System.Windows.Controls;

using ValbeLia.IxtadorSuiteCore.Services;

namespace ValbeLia.IxtadorSuite.Services
{
    public class PrintDialogService : IPrintDialogService
    {
        public string ShowDialog()
        {
            var printDialog = new PrintDialog { PageRangeSelection = PageRangeSelection.AllPages, UserPageRangeEnabled = true };
            printDialog.ShowDialog();

            return null;
        }
    }
}
