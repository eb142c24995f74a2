using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.PredefinedComments
{
    /// <summary>
    /// Interaction logic for PredefinedCommentEditorView.xaml: the tree's selection goes to the view
    /// model's SelectedItem.
    /// </summary>
    public partial class PredefinedCommentEditorView : UserControl
    {
        public PredefinedCommentEditorView()
        {
            InitializeComponent();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is PredefinedCommentEditorViewModel viewModel && e.NewValue is CommentTreeItemViewModel item)
            {
                viewModel.SelectedItem = item;
            }
        }
    }
}
