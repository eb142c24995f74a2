/*
 * Backs a WPF editor view: it holds its view model in a dependency property, tracks a ReadOnly
 * attached property in a static field, and when the inner edit control loads it fills that
 * control's predefined-comment combo box from the view model's list. The view model must be
 * assigned before that Loaded event fires.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views
{
    /// <summary>
    /// Interaction logic for TextViewEditor.xaml
    /// </summary>
    public partial class TextViewEditor
    {
        /// <summary>
        /// Gets or sets the TextViewEditorViewModel
        /// </summary>
        public TextViewEditorViewModel TextViewEditorViewModel
        {
            get { return (TextViewEditorViewModel)GetValue(TextViewEditorViewModelProperty); }
            set { SetValue(TextViewEditorViewModelProperty, value); }
        }

        /// <summary>
        /// Identifies the TextViewEditorViewModel dependency property.
        /// </summary>
        public static readonly DependencyProperty TextViewEditorViewModelProperty = DependencyProperty.RegisterAttached("TextViewEditorViewModel", typeof(TextViewEditorViewModel), typeof(TextViewEditor));

        public static void SetReadOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(ReadOnlyProperty, value);
        }
        public static bool GetReadOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(ReadOnlyProperty);
        }
        /// <summary>
        /// Shared by every TextViewEditor, so it holds the value from whichever instance last
        /// changed ReadOnly.
        /// </summary>
        private static bool isReadOnly;
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.RegisterAttached("ReadOnly",
            typeof(bool), typeof(TextViewEditor), new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnReadOnly
            });

        private static void OnReadOnly(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            // The cast means ReadOnly may only be set on a TextViewEditor, and any other target
            // throws InvalidCastException.
            isReadOnly = GetReadOnly((TextViewEditor)dependencyObject);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="TextViewEditor"/> class.
        /// </summary>
        public TextViewEditor()
        {
            InitializeComponent();
        }

        private void XEditControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            xEditControl._cboPredefinedComment.ItemsSource = TextViewEditorViewModel.PredefinedComments;
            // An empty list leaves the selection untouched, since index 0 would not exist.
            if (TextViewEditorViewModel.PredefinedComments.Count > 0)
            {
                xEditControl._cboPredefinedComment.SelectedIndex = 0;
            }
            // Refresh makes the combo box regenerate its view of the items from the source.
            xEditControl._cboPredefinedComment.Items.Refresh();
        }
    }
}
