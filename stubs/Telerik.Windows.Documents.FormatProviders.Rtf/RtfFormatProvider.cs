// Stand-in for Telerik UI for WPF's RTF format provider (namespace
// Telerik.Windows.Documents.FormatProviders.Rtf, not served here). RTF is read and written by WPF's own
// RTF converter, so the conversion is real; the XAML's RtfDataProvider keeps a box and an RTF string
// in step.
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Rtf
{
    public class RtfFormatProvider
    {
        public RadDocument Import(string rtf)
        {
            var document = new FlowDocument();
            using (var stream = new MemoryStream(Encoding.Default.GetBytes(rtf ?? string.Empty)))
            {
                new TextRange(document.ContentStart, document.ContentEnd).Load(stream, DataFormats.Rtf);
            }
            return new RadDocument(document);
        }

        public string Export(RadDocument document)
        {
            using (var stream = new MemoryStream())
            {
                new TextRange(document.FlowDocument.ContentStart, document.FlowDocument.ContentEnd).Save(stream, DataFormats.Rtf);
                return Encoding.Default.GetString(stream.ToArray());
            }
        }
    }

    /// <summary>Shows Rtf in RichTextBox, and writes the box's text back to Rtf after each change.</summary>
    public class RtfDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty =
            DependencyProperty.Register("RichTextBox", typeof(RadRichTextBox), typeof(RtfDataProvider),
                new PropertyMetadata(null, (d, e) => ((RtfDataProvider)d).OnRichTextBoxChanged((RadRichTextBox)e.OldValue, (RadRichTextBox)e.NewValue)));

        public static readonly DependencyProperty RtfProperty =
            DependencyProperty.Register("Rtf", typeof(string), typeof(RtfDataProvider),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RtfDataProvider)d).ShowRtf()));

        private readonly RtfFormatProvider provider = new RtfFormatProvider();
        private bool writing;

        public RadRichTextBox RichTextBox
        {
            get { return (RadRichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        public string Rtf
        {
            get { return (string)GetValue(RtfProperty); }
            set { SetValue(RtfProperty, value); }
        }

        private void OnRichTextBoxChanged(RadRichTextBox oldBox, RadRichTextBox newBox)
        {
            if (oldBox != null)
            {
                oldBox.TextChanged -= OnTextChanged;
            }
            if (newBox != null)
            {
                newBox.TextChanged += OnTextChanged;
            }
            ShowRtf();
        }

        private void ShowRtf()
        {
            if (!writing && RichTextBox != null && Rtf != null)
            {
                RichTextBox.Document = provider.Import(Rtf);
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            writing = true;
            Rtf = provider.Export(RichTextBox.Document);
            writing = false;
        }
    }
}
