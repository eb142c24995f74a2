// Stand-in for Telerik UI for WPF's document model (namespaces Telerik.Windows.Documents.Model and
// .Model.Styles, not served here), with the members that the project's code uses. A RadDocument keeps
// its content in a WPF FlowDocument, so editing, fragments and the RTF provider use WPF's own text
// engine; Measure/Arrange lay the text out in lines (see DocumentLayout) for DocumentPosition.
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Documents;
using System.Runtime.CompilerServices;
using Telerik.Windows.Documents.Layout;

[assembly: InternalsVisibleTo("Telerik.Windows.Documents.FormatProviders.Rtf")]

namespace Telerik.Windows.Documents.Model
{
    public enum LineSpacingType
    {
        Auto
    }

    public enum RadTextAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    /// <summary>A size in device-independent units.</summary>
    public struct SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public SizeF(Size size) : this((float)size.Width, (float)size.Height)
        {
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }

    public struct PointF
    {
        public static readonly PointF Empty = new PointF();

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public struct RectangleF
    {
        public RectangleF(PointF location, SizeF size)
        {
            Location = location;
            Size = size;
        }

        public PointF Location { get; set; }

        public SizeF Size { get; set; }
    }

    /// <summary>Conversions between points (1/72 inch) and device-independent units (1/96 inch).</summary>
    public static class Unit
    {
        public static double PointToDip(double points)
        {
            return points * 96.0 / 72.0;
        }

        public static double DipToPoint(double dips)
        {
            return dips * 72.0 / 96.0;
        }
    }

    /// <summary>The style properties of text spans, each standing for a WPF text property.</summary>
    public static class Span
    {
        public static readonly StylePropertyDefinition FontFamilyProperty = new StylePropertyDefinition(TextElement.FontFamilyProperty);

        public static readonly StylePropertyDefinition FontSizeProperty = new StylePropertyDefinition(TextElement.FontSizeProperty);
    }

    public class StylePropertyDefinition
    {
        public StylePropertyDefinition(DependencyProperty property)
        {
            Property = property;
        }

        internal DependencyProperty Property { get; }
    }

    /// <summary>A document: its content, caret, selection and line layout.</summary>
    public class RadDocument
    {
        private DocumentLayout layout;
        private Size layoutSize;

        public RadDocument() : this(new FlowDocument(new Paragraph()))
        {
        }

        internal RadDocument(FlowDocument flowDocument)
        {
            FlowDocument = flowDocument;
            CaretPosition = new DocumentPosition(this);
            Selection = new DocumentSelection(this);
        }

        /// <summary>Raised after each change of the content.</summary>
        public event EventHandler DocumentContentChanged;

        /// <summary>The rich text box that shows this document, if any.</summary>
        internal Telerik.Windows.Controls.RadRichTextBox Host { get; set; }

        /// <summary>The WPF document that holds the content.</summary>
        internal FlowDocument FlowDocument { get; }

        public DocumentPosition CaretPosition { get; }

        public DocumentSelection Selection { get; }

        public bool IsEmpty => new TextRange(FlowDocument.ContentStart, FlowDocument.ContentEnd).Text.Trim().Length == 0;

        public double LineSpacing { get; set; } = 1;

        public LineSpacingType LineSpacingType { get; set; }

        public Size SectionDefaultPageSize { get; set; }

        /// <summary>Lays the text out in lines of the given width.</summary>
        public void Measure(SizeF availableSize)
        {
            layoutSize = new Size(availableSize.Width, availableSize.Height);
            layout = null;
        }

        public void Arrange(RectangleF finalRect)
        {
            layoutSize = new Size(finalRect.Size.Width, finalRect.Size.Height);
            layout = DocumentLayout.Build(FlowDocument, layoutSize.Width);
        }

        /// <summary>The line layout, made again after the content changed.</summary>
        internal DocumentLayout Layout => layout ?? (layout = DocumentLayout.Build(FlowDocument, layoutSize.Width));

        internal void OnContentChanged()
        {
            layout = null;
            DocumentContentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Inserts <paramref name="fragment"/> at <paramref name="position"/>, keeping its formatting.</summary>
        internal void InsertFragment(DocumentFragment fragment, TextPointer position)
        {
            using (var stream = new MemoryStream(fragment.Content))
            {
                new TextRange(position, position).Load(stream, DataFormats.XamlPackage);
            }
            OnContentChanged();
        }
    }

    /// <summary>A copy of a document's content that can be inserted into another.</summary>
    public class DocumentFragment
    {
        public DocumentFragment(RadDocument document)
        {
            using (var stream = new MemoryStream())
            {
                new TextRange(document.FlowDocument.ContentStart, document.FlowDocument.ContentEnd).Save(stream, DataFormats.XamlPackage);
                Content = stream.ToArray();
            }
        }

        internal byte[] Content { get; }
    }

    /// <summary>Edits a document at its caret.</summary>
    public class RadDocumentEditor
    {
        public RadDocumentEditor(RadDocument document)
        {
            Document = document;
        }

        public RadDocument Document { get; }

        /// <summary>Inserts <paramref name="text"/> and a paragraph break; the caret follows them.</summary>
        public void InsertLine(string text)
        {
            var caret = Document.CaretPosition.Pointer.GetInsertionPosition(LogicalDirection.Forward);
            caret.InsertTextInRun(text);
            var afterText = caret.GetPositionAtOffset(text.Length, LogicalDirection.Forward) ?? caret;
            Document.CaretPosition.Pointer = afterText.InsertParagraphBreak();
            Document.OnContentChanged();
        }

        public void InsertFragment(DocumentFragment fragment)
        {
            Document.InsertFragment(fragment, Document.CaretPosition.Pointer);
        }
    }
}

namespace Telerik.Windows.Documents.Model.Styles
{
    /// <summary>Values of style properties, applied together to a selection.</summary>
    public class StyleDefinition
    {
        internal System.Collections.Generic.Dictionary<DependencyProperty, object> Values { get; } =
            new System.Collections.Generic.Dictionary<DependencyProperty, object>();

        public void SetPropertyValue(Telerik.Windows.Documents.Model.StylePropertyDefinition property, object value)
        {
            Values[property.Property] = value;
        }
    }

    public class StylePropertyChangedEventArgs<T> : EventArgs
    {
        public StylePropertyChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; }
    }
}
