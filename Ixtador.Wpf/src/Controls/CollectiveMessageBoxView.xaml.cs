using System.Windows;
using System.Windows.Controls;

namespace Ixtador.Wpf.Controls
{
    /// <summary>
    /// The gathered warnings, one a line; OK closes the window (which its owner only hides).
    /// </summary>
    public partial class CollectiveMessageBoxView : UserControl
    {
        public CollectiveMessageBoxView()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.Close();
        }
    }
}
