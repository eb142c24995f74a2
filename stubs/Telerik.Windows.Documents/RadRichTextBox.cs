// Stand-in for Telerik UI for WPF's rich text box (Telerik.Windows.Controls.RadRichTextBox with its
// commands, not served here): a WPF RichTextBox that shows a RadDocument and edits it with WPF's own
// editing commands, with the members that the project's code and XAML use. A document can be given to
// a second box (as the code does to insert text); only the first box shows it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.Proofing;
using Telerik.Windows.Documents.RichTextBoxCommands;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadRichTextBox : RichTextBox
    {
        private RadDocument document;
        private bool synchronizing;

        public RadRichTextBox()
        {
            Commands = new RichTextBoxCommandSet(this);
            SpellChecker = new DocumentSpellChecker(this);
            CurrentEditingStyle = new EditingStyle(this);
            base.ContextMenu = new RichTextBoxUI.ContextMenu(this);
            IsSpellCheckingEnabled = true;
            Document = new RadDocument();
        }

        /// <summary>Raised when the caret or selection moves, as the formatting there may differ.</summary>
        public event EventHandler CurrentSpanStyleChanged;

        public new RadDocument Document
        {
            get { return document; }
            set
            {
                if (document != null)
                {
                    document.Selection.SelectionChanged -= OnDocumentSelectionChanged;
                    if (document.Host == this)
                    {
                        document.Host = null;
                        base.Document = new FlowDocument();
                    }
                }
                document = value ?? new RadDocument();
                document.Selection.SelectionChanged += OnDocumentSelectionChanged;
                if (document.Host == null)
                {
                    document.Host = this;
                    base.Document = document.FlowDocument;
                }
            }
        }

        public RichTextBoxCommandSet Commands { get; }

        public ISpellChecker SpellChecker { get; }

        public EditingStyle CurrentEditingStyle { get; }

        /// <summary>
        /// This stub turns on WPF's built-in spell checking of the box. Telerik's rich text box
        /// checks spelling with its own dictionary-based checker instead.
        /// </summary>
        public bool IsSpellCheckingEnabled
        {
            get { return SpellCheck.GetIsEnabled(this); }
            set { SpellCheck.SetIsEnabled(this, value); }
        }

        private bool ShowsDocument => document.Host == this;

        public void ChangeFontFamily(FontFamily fontFamily)
        {
            ApplyToSelection(TextElement.FontFamilyProperty, fontFamily);
        }

        public void ChangeFontSize(double fontSize)
        {
            ApplyToSelection(TextElement.FontSizeProperty, fontSize);
        }

        public void ChangeSpanStyle(StyleDefinition style)
        {
            foreach (var value in style.Values)
            {
                ApplyToSelection(value.Key, value.Value);
            }
        }

        /// <summary>Lines of the selected paragraphs get <paramref name="lineSpacing"/> times their natural height.</summary>
        public void ChangeParagraphLineSpacing(double lineSpacing)
        {
            foreach (var paragraph in SelectedParagraphs())
            {
                paragraph.LineHeight = lineSpacing == 1 ? double.NaN : lineSpacing * paragraph.FontFamily.LineSpacing * paragraph.FontSize;
            }
            document.OnContentChanged();
        }

        public void ChangeParagraphSpacingAfter(double spacingAfter)
        {
            foreach (var paragraph in SelectedParagraphs())
            {
                var margin = paragraph.Margin;
                paragraph.Margin = new Thickness(margin.Left, margin.Top, margin.Right, spacingAfter);
            }
            document.OnContentChanged();
        }

        /// <summary>Inserts an empty table of <paramref name="rows"/> by <paramref name="columns"/> after the caret's paragraph.</summary>
        public void InsertTable(int rows, int columns)
        {
            var table = new Table { BorderBrush = Brushes.Black, BorderThickness = new Thickness(0.5) };
            var group = new TableRowGroup();
            for (var r = 0; r < rows; r++)
            {
                var row = new TableRow();
                for (var c = 0; c < columns; c++)
                {
                    row.Cells.Add(new TableCell(new Paragraph()) { BorderBrush = Brushes.Black, BorderThickness = new Thickness(0.5) });
                }
                group.Rows.Add(row);
            }
            table.RowGroups.Add(group);
            var paragraph = document.CaretPosition.Pointer.Paragraph;
            if (paragraph != null)
            {
                paragraph.SiblingBlocks.InsertAfter(paragraph, table);
            }
            else
            {
                document.FlowDocument.Blocks.Add(table);
            }
            document.OnContentChanged();
        }

        public void InsertFragment(DocumentFragment fragment, DocumentPosition position)
        {
            document.InsertFragment(fragment, position.Pointer);
        }

        /// <summary>
        /// Deletes the selection; with nothing selected, the character before the caret
        /// (<paramref name="deletePrevious"/>) or after it.
        /// </summary>
        public void Delete(bool deletePrevious)
        {
            var selection = document.Selection;
            var start = selection.Start;
            var end = selection.End;
            if (selection.IsEmpty)
            {
                var caret = document.CaretPosition.Pointer;
                var other = caret.GetNextInsertionPosition(deletePrevious ? LogicalDirection.Backward : LogicalDirection.Forward);
                if (other == null)
                {
                    return;
                }
                start = deletePrevious ? other : caret;
                end = deletePrevious ? caret : other;
            }
            new TextRange(start, end).Text = string.Empty;
            document.OnContentChanged();
        }

        internal object GetSelectionValue(DependencyProperty property)
        {
            return ShowsDocument
                ? Selection.GetPropertyValue(property)
                : new TextRange(document.Selection.Start, document.Selection.End).GetPropertyValue(property);
        }

        internal void ApplyToSelection(DependencyProperty property, object value)
        {
            if (ShowsDocument)
            {
                Selection.ApplyPropertyValue(property, value);
            }
            else
            {
                new TextRange(document.Selection.Start, document.Selection.End).ApplyPropertyValue(property, value);
            }
            document.OnContentChanged();
        }

        internal IEnumerable<Paragraph> SelectedParagraphs()
        {
            var start = document.Selection.Start.Paragraph ?? document.CaretPosition.Pointer.Paragraph;
            var end = document.Selection.End.Paragraph ?? start;
            if (start == null)
            {
                return Enumerable.Empty<Paragraph>();
            }
            var paragraphs = new List<Paragraph>();
            for (var block = (Block)start; block != null; block = block.NextBlock)
            {
                if (block is Paragraph paragraph)
                {
                    paragraphs.Add(paragraph);
                }
                if (block == end)
                {
                    break;
                }
            }
            return paragraphs;
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (ShowsDocument && !synchronizing)
            {
                synchronizing = true;
                document.Selection.Select(Selection.Start, Selection.End);
                document.CaretPosition.Pointer = CaretPosition;
                synchronizing = false;
            }
            Commands.UpdateStates();
            CurrentSpanStyleChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (ShowsDocument)
            {
                document.OnContentChanged();
            }
        }

        private void OnDocumentSelectionChanged(object sender, EventArgs e)
        {
            if (ShowsDocument && !synchronizing)
            {
                synchronizing = true;
                Selection.Select(document.Selection.Start, document.Selection.End);
                synchronizing = false;
            }
        }
    }

    /// <summary>The formatting that typing at the caret would use.</summary>
    public class EditingStyle
    {
        internal EditingStyle(RadRichTextBox owner)
        {
            SpanProperties = new SpanProperties(owner);
        }

        public SpanProperties SpanProperties { get; }
    }

    public class SpanProperties
    {
        private readonly RadRichTextBox owner;

        internal SpanProperties(RadRichTextBox owner)
        {
            this.owner = owner;
        }

        public FontFamily FontFamily
        {
            get { return owner.GetSelectionValue(TextElement.FontFamilyProperty) as FontFamily; }
            set { owner.ApplyToSelection(TextElement.FontFamilyProperty, value); }
        }

        /// <summary>The size in device-independent units; 0 when the selection mixes sizes.</summary>
        public double FontSize
        {
            get { return owner.GetSelectionValue(TextElement.FontSizeProperty) is double size ? size : 0; }
            set { owner.ApplyToSelection(TextElement.FontSizeProperty, value); }
        }
    }
}

namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    /// <summary>A command of a rich text box that runs an action on it.</summary>
    public class RichTextBoxCommand : ICommand
    {
        private readonly Action<object> execute;

        internal RichTextBoxCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// CanExecute is always true in this stub, so a bound button never disables itself.
        /// Telerik's rich text box commands can report false, for example while the box is
        /// read-only.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    /// <summary>A command that turns a formatting on or off and tells when its state at the caret changes.</summary>
    public class ToggleCommand : RichTextBoxCommand
    {
        private readonly Func<bool> state;
        private bool? lastState;

        internal ToggleCommand(Action<object> execute, Func<bool> state) : base(execute)
        {
            this.state = state;
        }

        public event EventHandler<StylePropertyChangedEventArgs<bool>> ToggleStateChanged;

        internal void UpdateState()
        {
            var current = state();
            if (current != lastState)
            {
                lastState = current;
                ToggleStateChanged?.Invoke(this, new StylePropertyChangedEventArgs<bool>(current));
            }
        }
    }

    /// <summary>Sets the alignment of the selected paragraphs (parameter: a RadTextAlignment or its name).</summary>
    public class TextAlignmentCommand : RichTextBoxCommand
    {
        private readonly Func<RadTextAlignment?> state;
        private RadTextAlignment? lastState;
        private bool notified;

        internal TextAlignmentCommand(Action<object> execute, Func<RadTextAlignment?> state) : base(execute)
        {
            this.state = state;
        }

        public event EventHandler<StylePropertyChangedEventArgs<RadTextAlignment?>> TextAlignmentChanged;

        internal void UpdateState()
        {
            var current = state();
            if (!notified || current != lastState)
            {
                notified = true;
                lastState = current;
                TextAlignmentChanged?.Invoke(this, new StylePropertyChangedEventArgs<RadTextAlignment?>(current));
            }
        }
    }

    /// <summary>The commands of one rich text box, for its toolbar.</summary>
    public class RichTextBoxCommandSet
    {
        private readonly Telerik.Windows.Controls.RadRichTextBox box;

        internal RichTextBoxCommandSet(Telerik.Windows.Controls.RadRichTextBox box)
        {
            this.box = box;
            PasteCommand = Routed(ApplicationCommands.Paste);
            CutCommand = Routed(ApplicationCommands.Cut);
            CopyCommand = Routed(ApplicationCommands.Copy);
            DeleteCommand = Routed(EditingCommands.Delete);
            UndoCommand = Routed(ApplicationCommands.Undo);
            RedoCommand = Routed(ApplicationCommands.Redo);
            SelectAllCommand = Routed(ApplicationCommands.SelectAll);
            ToggleBoldCommand = new ToggleCommand(p => EditingCommands.ToggleBold.Execute(p, box),
                () => Equals(box.GetSelectionValue(TextElement.FontWeightProperty), FontWeights.Bold));
            ToggleItalicCommand = new ToggleCommand(p => EditingCommands.ToggleItalic.Execute(p, box),
                () => Equals(box.GetSelectionValue(TextElement.FontStyleProperty), FontStyles.Italic));
            ToggleUnderlineCommand = new ToggleCommand(p => EditingCommands.ToggleUnderline.Execute(p, box),
                () => box.GetSelectionValue(Inline.TextDecorationsProperty) is TextDecorationCollection d && d.Count > 0);
            ToggleBulletsCommand = new ToggleCommand(p => EditingCommands.ToggleBullets.Execute(p, box),
                () => ListMarker() == TextMarkerStyle.Disc);
            ToggleNumberedCommand = new ToggleCommand(p => EditingCommands.ToggleNumbering.Execute(p, box),
                () => ListMarker() == TextMarkerStyle.Decimal);
            ChangeTextAlignmentCommand = new TextAlignmentCommand(SetAlignment, Alignment);
            ToggleSpellCheckingCommand = new RichTextBoxCommand(p => box.IsSpellCheckingEnabled = !box.IsSpellCheckingEnabled);
            ShowSpellCheckingDialogCommand = new RichTextBoxCommand(p => SelectNextSpellingError());
        }

        public ICommand PasteCommand { get; }

        public ICommand CutCommand { get; }

        public ICommand CopyCommand { get; }

        public ICommand DeleteCommand { get; }

        public ICommand UndoCommand { get; }

        public ICommand RedoCommand { get; }

        public ICommand SelectAllCommand { get; }

        public ToggleCommand ToggleBoldCommand { get; }

        public ToggleCommand ToggleItalicCommand { get; }

        public ToggleCommand ToggleUnderlineCommand { get; }

        public ToggleCommand ToggleBulletsCommand { get; }

        public ToggleCommand ToggleNumberedCommand { get; }

        public TextAlignmentCommand ChangeTextAlignmentCommand { get; }

        public ICommand ToggleSpellCheckingCommand { get; }

        /// <summary>Selects the next spelling error after the caret (there is no dialog here).</summary>
        public ICommand ShowSpellCheckingDialogCommand { get; }

        internal void UpdateStates()
        {
            ToggleBoldCommand.UpdateState();
            ToggleItalicCommand.UpdateState();
            ToggleUnderlineCommand.UpdateState();
            ToggleBulletsCommand.UpdateState();
            ToggleNumberedCommand.UpdateState();
            ChangeTextAlignmentCommand.UpdateState();
        }

        private RichTextBoxCommand Routed(RoutedCommand command)
        {
            return new RichTextBoxCommand(p => command.Execute(p, box));
        }

        private TextMarkerStyle? ListMarker()
        {
            return (box.SelectedParagraphs().FirstOrDefault()?.Parent as ListItem)?.List?.MarkerStyle;
        }

        private RadTextAlignment? Alignment()
        {
            switch (box.SelectedParagraphs().FirstOrDefault()?.TextAlignment)
            {
                case TextAlignment.Left:
                    return RadTextAlignment.Left;
                case TextAlignment.Center:
                    return RadTextAlignment.Center;
                case TextAlignment.Right:
                    return RadTextAlignment.Right;
                case TextAlignment.Justify:
                    return RadTextAlignment.Justify;
                default:
                    return null;
            }
        }

        private void SetAlignment(object parameter)
        {
            var alignment = parameter is RadTextAlignment value ? value : (RadTextAlignment)Enum.Parse(typeof(RadTextAlignment), Convert.ToString(parameter));
            var textAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), alignment.ToString());
            foreach (var paragraph in box.SelectedParagraphs())
            {
                paragraph.TextAlignment = textAlignment;
            }
            ChangeTextAlignmentCommand.UpdateState();
        }

        private void SelectNextSpellingError()
        {
            var error = box.GetNextSpellingErrorPosition(box.CaretPosition, LogicalDirection.Forward);
            var range = error == null ? null : box.GetSpellingErrorRange(error);
            if (range != null)
            {
                box.Selection.Select(range.Start, range.End);
                box.Focus();
            }
        }
    }
}
