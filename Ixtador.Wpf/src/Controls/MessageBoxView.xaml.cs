using System.Windows;
using System.Windows.Controls;

namespace Ixtador.Wpf.Controls
{
    /// <summary>
    /// The message box: a button stores its result (its Tag) in the view model and closes the window.
    /// </summary>
    public partial class MessageBoxView : UserControl
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as MessageBoxViewModel;
            if (viewModel != null)
            {
                viewModel.MessageBoxResult = (MessageBoxResult)((FrameworkElement)sender).Tag;
            }
            Window.GetWindow(this)?.Close();
        }
    }
}
