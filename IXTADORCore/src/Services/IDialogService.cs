/*
 * Shows a dialog and returns a bool result.
 */
namespace ValbeLia.IxtadorCore.Services
{
    public interface IDialogService
    {
        bool ShowDialog();
    }
}
