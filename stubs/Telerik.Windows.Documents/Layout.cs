// Stand-in for Telerik UI for WPF's document layout and positions (namespaces Telerik.Windows.Documents
// and Telerik.Windows.Documents.Layout, not served here). The layout is plain: each paragraph's text is
// broken into lines at spaces to fit the width, measuring words with WPF's FormattedText; a span box is
// the part of one run that stands on one line. Positions step from span box to span box.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Layout
{
    /// <summary>The part of one span (run of text) that stands on one line.</summary>
    public class SpanLayoutBox
    {
        internal SpanLayoutBox(TextPointer start, PointF location, SizeF size)
        {
            Start = start;
            Location = location;
            DesiredTextSize = size;
        }

        internal TextPointer Start { get; }

        /// <summary>The top-left corner of the box, Y being the top of its line.</summary>
        internal PointF Location { get; }

        /// <summary>The width of the text and the height of its line.</summary>
        public SizeF DesiredTextSize { get; }
    }

    /// <summary>The span boxes of a document, in reading order.</summary>
    internal sealed class DocumentLayout
    {
        private DocumentLayout(List<SpanLayoutBox> boxes)
        {
            Boxes = boxes;
        }

        public List<SpanLayoutBox> Boxes { get; }

        public static DocumentLayout Build(FlowDocument document, double width)
        {
            var boxes = new List<SpanLayoutBox>();
            var top = 0.0;
            foreach (var paragraph in Paragraphs(document.Blocks))
            {
                top += Margin(paragraph.Margin.Top);
                top = LayOut(paragraph, width > 0 ? width : double.PositiveInfinity, top, boxes);
                top += Margin(paragraph.Margin.Bottom);
            }
            return new DocumentLayout(boxes);
        }

        private static double Margin(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        private static IEnumerable<Paragraph> Paragraphs(IEnumerable<Block> blocks)
        {
            foreach (var block in blocks)
            {
                if (block is Paragraph paragraph)
                {
                    yield return paragraph;
                }
                else if (block is Section section)
                {
                    foreach (var inner in Paragraphs(section.Blocks))
                    {
                        yield return inner;
                    }
                }
                else if (block is List list)
                {
                    foreach (var inner in Paragraphs(list.ListItems.SelectMany(item => item.Blocks)))
                    {
                        yield return inner;
                    }
                }
                else if (block is Table table)
                {
                    var cells = table.RowGroups.SelectMany(g => g.Rows).SelectMany(r => r.Cells);
                    foreach (var inner in Paragraphs(cells.SelectMany(c => c.Blocks)))
                    {
                        yield return inner;
                    }
                }
            }
        }

        private static IEnumerable<Run> Runs(IEnumerable<Inline> inlines)
        {
            foreach (var inline in inlines)
            {
                if (inline is Run run)
                {
                    yield return run;
                }
                else if (inline is System.Windows.Documents.Span span)
                {
                    foreach (var inner in Runs(span.Inlines))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>Breaks the paragraph into lines below <paramref name="top"/>; returns the bottom of its last line.</summary>
        private static double LayOut(Paragraph paragraph, double width, double top, List<SpanLayoutBox> boxes)
        {
            var line = new List<Tuple<TextPointer, double, double, double>>(); // start, x, width, height
            var x = 0.0;
            foreach (var run in Runs(paragraph.Inlines))
            {
                var typeface = new Typeface(run.FontFamily, run.FontStyle, run.FontWeight, run.FontStretch);
                var lineHeight = run.FontFamily.LineSpacing * run.FontSize;
                var text = run.Text;
                var boxStart = 0;
                var boxX = x;
                var offset = 0;
                while (offset < text.Length)
                {
                    var next = text.IndexOf(' ', offset);
                    var end = next < 0 ? text.Length : next + 1;
                    var wordWidth = new FormattedText(text.Substring(offset, end - offset), CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight, typeface, run.FontSize, Brushes.Black).WidthIncludingTrailingWhitespace;
                    if (x > 0 && x + wordWidth > width)
                    {
                        if (offset > boxStart)
                        {
                            line.Add(Tuple.Create(run.ContentStart.GetPositionAtOffset(boxStart), boxX, x - boxX, lineHeight));
                        }
                        top = EndLine(line, top, boxes);
                        x = 0;
                        boxStart = offset;
                        boxX = 0;
                    }
                    x += wordWidth;
                    offset = end;
                }
                line.Add(Tuple.Create(run.ContentStart.GetPositionAtOffset(boxStart), boxX, x - boxX, lineHeight));
            }
            if (line.Count == 0)
            {
                line.Add(Tuple.Create(paragraph.ContentStart, 0.0, 0.0, paragraph.FontFamily.LineSpacing * paragraph.FontSize));
            }
            return EndLine(line, top, boxes);
        }

        private static double EndLine(List<Tuple<TextPointer, double, double, double>> line, double top, List<SpanLayoutBox> boxes)
        {
            var height = line.Max(b => b.Item4);
            foreach (var box in line)
            {
                boxes.Add(new SpanLayoutBox(box.Item1, new PointF((float)box.Item2, (float)top), new SizeF((float)box.Item3, (float)height)));
            }
            line.Clear();
            return top + height;
        }
    }
}

namespace Telerik.Windows.Documents
{
    /// <summary>A place in a document: at the start of a span box, or at the end of the document.</summary>
    public class DocumentPosition
    {
        private readonly RadDocument document;
        private TextPointer pointer;

        public DocumentPosition(RadDocument document)
        {
            this.document = document;
            pointer = document.FlowDocument.ContentStart;
        }

        public event EventHandler PositionChanged;

        internal TextPointer Pointer
        {
            get { return pointer; }
            set
            {
                pointer = value;
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The top-left corner of the span box at this position (the last one at the end).</summary>
        public PointF Location
        {
            get
            {
                var box = GetCurrentSpanBox();
                return box == null ? PointF.Empty : box.Location;
            }
        }

        /// <summary>The span box at this position: the last one that starts at or before it.</summary>
        public SpanLayoutBox GetCurrentSpanBox()
        {
            var index = CurrentIndex();
            return index < 0 ? null : document.Layout.Boxes[index];
        }

        public void MoveToFirstPositionInDocument()
        {
            var boxes = document.Layout.Boxes;
            Pointer = boxes.Count > 0 ? boxes[0].Start : document.FlowDocument.ContentStart;
        }

        public void MoveToLastPositionInDocument()
        {
            Pointer = document.FlowDocument.ContentEnd.GetInsertionPosition(LogicalDirection.Backward);
        }

        /// <summary>Moves to the next span box; false at the last one.</summary>
        public bool MoveToNextInline()
        {
            var boxes = document.Layout.Boxes;
            var index = CurrentIndex();
            if (index + 1 >= boxes.Count)
            {
                return false;
            }
            Pointer = boxes[index + 1].Start;
            return true;
        }

        /// <summary>Moves to the previous span box; false at the first one.</summary>
        public bool MoveToPreviousInline()
        {
            var boxes = document.Layout.Boxes;
            var index = CurrentIndex();
            if (index <= 0)
            {
                return false;
            }
            Pointer = boxes[index - 1].Start;
            return true;
        }

        private int CurrentIndex()
        {
            var boxes = document.Layout.Boxes;
            var index = -1;
            for (var i = 0; i < boxes.Count && boxes[i].Start.CompareTo(pointer) <= 0; i++)
            {
                index = i;
            }
            return index < 0 && boxes.Count > 0 ? 0 : index;
        }
    }

    /// <summary>The selected range of a document.</summary>
    public class DocumentSelection
    {
        private readonly RadDocument document;

        internal DocumentSelection(RadDocument document)
        {
            this.document = document;
            Start = End = document.FlowDocument.ContentStart;
        }

        public event EventHandler SelectionChanged;

        internal TextPointer Start { get; private set; }

        internal TextPointer End { get; private set; }

        public bool IsEmpty => Start.CompareTo(End) == 0;

        /// <summary>Starts a new selection at <paramref name="position"/>.</summary>
        public void SetSelectionStart(DocumentPosition position)
        {
            Select(position.Pointer, position.Pointer);
        }

        /// <summary>Extends the selection to <paramref name="position"/>.</summary>
        public void AddSelectionEnd(DocumentPosition position)
        {
            Select(Start, position.Pointer);
        }

        public void SelectAll()
        {
            Select(document.FlowDocument.ContentStart, document.FlowDocument.ContentEnd);
        }

        internal void Select(TextPointer start, TextPointer end)
        {
            if (start.CompareTo(end) > 0)
            {
                var swap = start;
                start = end;
                end = swap;
            }
            Start = start;
            End = end;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
