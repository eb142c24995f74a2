/*
 * Exposes an attached string property holding RTF text and rebuilds the attached RichTextBox's
 * content whenever that text changes. The change callback builds a new FlowDocument, parses the
 * string into it as RTF, and then replaces the control's whole Document with it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class RichTextBoxHelper : DependencyObject
    {
        #region DocumentRtf DependencyProperty

        public static readonly DependencyProperty DocumentRtfProperty = DependencyProperty.RegisterAttached(
            "DocumentRtf", typeof(string), typeof(RichTextBoxHelper),
            new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnMyPropertyChanged
            });

        public static string GetDocumentRtf(DependencyObject obj)
        {
            return (string)obj.GetValue(DocumentRtfProperty);
        }

        public static void SetDocumentRtf(DependencyObject obj, string value)
        {
            obj.SetValue(DocumentRtfProperty, value);
        }

        private static void OnMyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws InvalidCastException if the property is set on anything other than a
            // RichTextBox.
            RichTextBox richTextBox = (RichTextBox)obj;
            FlowDocument doc = new FlowDocument();
            TextRange tr = new TextRange(doc.ContentStart, doc.ContentEnd);

            string rtfStr = GetDocumentRtf(richTextBox);

            if (!string.IsNullOrEmpty(rtfStr))
            {
                try
                {
                    // The string is encoded as UTF-8 bytes for TextRange.Load. Any parse exception
                    // is swallowed, so bad RTF leaves the new document empty.
                    tr.Load(new MemoryStream(Encoding.UTF8.GetBytes(rtfStr)), DataFormats.Rtf);
                }
                catch (Exception)
                {
                }
            }

            // This runs for every change. A null or empty value therefore clears the box.
            richTextBox.Document = doc;
        }

        #endregion
    }
}
