/*
 * Shows clinical comments in a rich text box, loading the RTF from the view model whenever the
 * data context changes and detaching that handler on unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Documents.FormatProviders.Rtf;

namespace ValbeLia.ElreBex.Views
{
    public partial class ClinicalCommentsView : UserControl
    {
        public ClinicalCommentsView()
        {
           
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var dataContext = DataContext as ClinicalCommentsViewModel;
            // A context that is not a ClinicalCommentsViewModel, or one with no RTF, leaves the
            // current document untouched.
            if (String.IsNullOrEmpty(dataContext?.Rtf))
            {
                return;
            }
            
            var provider = new RtfFormatProvider();
            _clinicalRadRichTextBox.Document = provider.Import(dataContext.Rtf);
        }

        private void ClinicalCommentsView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataContextChanged -= OnDataContextChanged;
        }
    }
}
