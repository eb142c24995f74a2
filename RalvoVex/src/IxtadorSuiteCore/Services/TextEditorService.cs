/*
 * Shows Text in a modal editor window and keeps the edit only when the dialog is confirmed.
 * ShowDialog builds the view model, view and window, and runs the window. It copies the view
 * model's text back only on a true result, and the view model is disposed on exit.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorSuiteCore.Properties;
using System.Windows;

namespace ValbeLia.IxtadorSuiteCore.Services
{
    public class TextEditorService : IDialogService
    {
        public TextEditorService(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public bool ShowDialog()
        {
            using (var vm = new TextViewEditorViewModel(Text, null))
            {
                var view = new TextViewEditor { TextViewEditorViewModel = vm };

                var editWindow = WindowBuilder.CreateWindow(Resources.EditTextPhrase, view, vm);
                // The window has a fixed 850 by 500 size.
                editWindow.Width = 850;
                editWindow.Height = 500;

                // The buttons are hidden once the window handle exists.
                editWindow.SourceInitialized += (x, y) => WindowBuilder.HideMinimizeAndMaximizeButtons(editWindow);
                editWindow.Closed += (s, eventArgs) => editWindow = null;

                var result = editWindow.ShowDialog();

                // ShowDialog returns bool?, and a null or false result leaves Text unchanged.
                if (result != null && result.Value)
                {
                    Text = vm.Text;
                }

                return (result != null && result.Value);
            }
        }
    }
}
