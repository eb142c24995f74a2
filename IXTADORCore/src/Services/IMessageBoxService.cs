/*
 * Message box whose message, title, owner window and yes/no callbacks are all write-only settings.
 * It can be shown with the default buttons, with chosen buttons, with a cancel button, or with OK
 * only.
 */
using System.Windows;

namespace ValbeLia.IxtadorCore.Services
{
    public interface IMessageBoxService : IDialogService
    {
        string Message { set; }

        /// <summary>
        /// Yes and No take parameterless callbacks and can only be set, not read back.
        /// </summary>
        System.Action Yes { set; }

        System.Action No { set; }

        Window Owner { set; }

        string Title { set; }

        bool ShowDialog();

        /// <summary>
        /// The next two overloads return a MessageBoxResult instead of a bool, which lets a caller
        /// tell cancel and OK outcomes apart.
        /// </summary>
        bool ShowDialog(MessageBoxButton buttonOption);

        MessageBoxResult ShowDialogWithCancel();

        MessageBoxResult ShowDialogWithOkOnly();
    }
}
