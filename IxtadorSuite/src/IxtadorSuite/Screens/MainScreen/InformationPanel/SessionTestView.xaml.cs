/*
 * Code-behind for a WPF user control whose preview key handler lets only Tab, Up and Down through
 * to its inner elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    public partial class SessionTestView : UserControl
    {
        public SessionTestView()
        {
            InitializeComponent();
        }

        private void SessionTestView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ignore all key strokes unless Tab, Up Arrow or Down Arrow key is pressed.
            if (sender is SessionTestView)
            {
                if ((e.Key != Key.Tab) && (e.Key != Key.Up) && (e.Key != Key.Down))
                {
                    // Handling the tunnelling preview event stops the key from reaching child
                    // controls, so typing a key such as A changes nothing.
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
        }
    }
}
