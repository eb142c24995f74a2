/*
 * Code-behind for a WPF view that loads its markup and swallows key presses whose sender is the
 * view itself.
 */
using System.Windows.Input;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand
{
    public partial class MainWideBandTympanometryView
    {
        public MainWideBandTympanometryView()
        {
            InitializeComponent();
        }

        private void MainWideBandTympanometryView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is MainWideBandTympanometryView)
            {
                // Handling the preview event stops the matching KeyDown reaching ordinary
                // handlers.
                e.Handled = true;
            }
        }
    }
}
