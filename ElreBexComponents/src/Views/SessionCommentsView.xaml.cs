/*
 * Shows session comments in a rich text box. Each time the DataContext changes, a
 * SessionCommentsViewModel with non-empty Rtf is imported as the box's document. Any other
 * context, including null or empty Rtf, leaves the current document in place.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace ValbeLia.ElreBex.Views
{
    /// <summary>
    /// Interaction logic for SessionCommentsView.xaml
    /// </summary>
    public partial class SessionCommentsView : UserControl
    {
        public SessionCommentsView()
        {
            InitializeComponent();
            // Subscribing here means the handler runs on each later DataContext change, not on a
            // context that is already set.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var dataContext = DataContext as SessionCommentsViewModel;
            if (string.IsNullOrEmpty(dataContext?.Rtf))
                return;
            var rtfProvider = new RtfFormatProvider();
            _sessionRadRichTextBox.Document = rtfProvider.Import(dataContext.Rtf);
        }
    }
}
