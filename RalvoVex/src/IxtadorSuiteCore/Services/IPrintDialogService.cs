/*
 * One method that shows a dialog and returns its result as a string.
 */
namespace ValbeLia.IxtadorSuiteCore.Services
{
    public interface IPrintDialogService
    {
        string ShowDialog();
    }
}
