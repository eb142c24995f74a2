using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    /// <summary>
    ///     Interaction logic for OaeVariableGraphListView.xaml
    /// </summary>
    public partial class OaeVariableGraphListView
    {
        public OaeVariableGraphListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When the UserControl is resized, recalculate the ViewHeight and ViewWidth of thumbnail graphs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GraphListBox_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // If DataContext is unset or of another type, the cast yields null and the new size is
            // ignored.
            var viewmodel = DataContext as OaeVariableGraphListViewModel;
            if (viewmodel != null)
            {
                // The cast truncates toward zero, so a height of 240.7 becomes 240.
                viewmodel.ViewHeight = (int)e.NewSize.Height;
                viewmodel.ViewWidth = (int)e.NewSize.Width ;
            }
        }
    }
}
