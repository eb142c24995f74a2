/*
 * Hosts a rich text editor with a ribbon for fonts, lists, alignment, tables and predefined
 * comments, and keeps its content in step with a bindable RTF string. Loaded registers each
 * instance in a static list shared by every EditControl, makes the instance its own current
 * control and wires the editor, command and combo box events to the handlers here. Document edits
 * are exported into Rtf, and new Rtf values are imported back into the document. The
 * isSourceOfChange flag breaks that loop in both directions. Window closing or Dispose unhooks
 * events and spell checking for the controls held in the shared list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Repositories;
using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorSuiteCore.Views.PredefinedComments;
using NLog;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Controls.RichTextBoxUI.Menus;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.Proofing;
using Telerik.Windows.Documents.RichTextBoxCommands;
using ContextMenuEventArgs = Telerik.Windows.Controls.RichTextBoxUI.Menus.ContextMenuEventArgs;
using RadRichTextBox = Telerik.Windows.Controls.RadRichTextBox;
using RichTextBoxContextMenu = Telerik.Windows.Controls.RichTextBoxUI.ContextMenu;
using Unit = Telerik.Windows.Documents.Model.Unit;
using Ribbon = System.Windows.Controls.Ribbon.Ribbon;
using RibbonButton = System.Windows.Controls.Ribbon.RibbonButton;
using RibbonGroup = System.Windows.Controls.Ribbon.RibbonGroup;
using RibbonRadioButton = System.Windows.Controls.Ribbon.RibbonRadioButton;
using RibbonToggleButton = System.Windows.Controls.Ribbon.RibbonToggleButton;

namespace ValbeLia.IxtadorSuiteCore.Util
{
    public partial class EditControl : UserControl, IDisposable
    {
        #region attributes

        /// <summary>
        /// Font size in points; the constructor picks it in the size combo and the empty-value path
        /// of OnRtf uses it.
        /// </summary>
        private const double DefaultFontSize = 10;

        /// <summary>
        /// Set while this code pushes values into Rtf or the font combos, so the handlers those
        /// writes raise return at once instead of feeding the change back into the document.
        /// </summary>
        private bool isSourceOfChange;
        /// <summary>
        /// Keys currently held, filled on key down and emptied on key up; it lets the Ctrl+N check
        /// ignore auto-repeat of a key that is already down.
        /// </summary>
        private List<Key> pressedKeys = new List<Key>();

        /// <summary>
        /// Static, so it is shared by every instance: reading AllowPredefinedComment on any control
        /// returns the last value set on any control.
        /// </summary>
        private static bool allowPredefinedComment;
        private PredefinedComment selectedPredefinedComment;

        #endregion

        #region constructor

        /// <summary>
        /// Hooks Loaded, Unloaded and key up, fills the font combos and sets line spacing and spell
        /// checking; the editor, command and combo events are hooked later in Loaded.
        /// </summary>
        public EditControl()
        {
            InitializeComponent();

            // setup reused event handlers
            Loaded += MainWindow_Loaded;
            Unloaded += MainWindow_Unloaded;
            _radRichTextBox.PreviewKeyUp += RadRichTextBox_OnPreviewKeyUp;

            // The combo shows the FontSizes collection itself, so clearing that collection in
            // DisposeEditControl also empties the combo.
            _fontSize.ItemsSource = FontSizes;

            // FontSizes holds 10, so this branch runs on each construction and replaces the 5.0
            // default of CommentsFontSizeProperty with 10.
            if (FontSizes.Contains(DefaultFontSize))
            {
                _fontSize.SelectedValue = DefaultFontSize;
                CommentsFontSize = DefaultFontSize;
            }

            // use the default font family when it is installed
            if (Fonts.SystemFontFamilies.Contains(DefaultFontFamily))
            {
                _fontFamily.SelectedValue = DefaultFontFamily;
                CommentsFontFamily = DefaultFontFamily;
            }

            _cboPredefinedComment.SelectedIndex = 0;

            // Line spacing 1 with Auto type gives single spacing; the same two paragraph calls are
            // repeated after each Rtf import and focus, because an imported document brings its
            // own paragraph settings.
            _radRichTextBox.Document.LineSpacing = 1;
            _radRichTextBox.Document.LineSpacingType = LineSpacingType.Auto;
            _radRichTextBox.ChangeParagraphLineSpacing(1);
            _radRichTextBox.ChangeParagraphSpacingAfter(1);

            // Runs in the constructor, so each instance loads its own dictionary for the current
            // thread culture.
            SetSpellingDictionaryLanguage();
        }

        #endregion

        #region properties

        /// <summary>
        /// Sizes in points offered by the size combo; handlers convert them to DIPs before applying
        /// them to text.
        /// </summary>
        public ObservableCollection<double> FontSizes { get; } = new ObservableCollection<double>
        {
            3, 4, 5, 6, 6.5, 7, 7.5, 8, 8.5, 9, 9.5, 10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14, 15, 16, 17, 18, 19, 20,
            22, 24
        };

        /// <summary>
        /// Size in points used for text in an empty document; UpdateSelectedFontSize writes the
        /// size at the caret back into it.
        /// </summary>
        public double CommentsFontSize
        {
            get => (double) GetValue(CommentsFontSizeProperty);
            set => SetValue(CommentsFontSizeProperty, value);
        }

        public FontFamily CommentsFontFamily
        {
            get => (FontFamily) GetValue(CommentsFontFamilyProperty);
            set => SetValue(CommentsFontFamilyProperty, value);
        }

        public PredefinedCommentType CurrentCommentType
        {
            get => (PredefinedCommentType)GetValue(CurrentCommentTypeProperty);
            set => SetValue(CurrentCommentTypeProperty, value);
        }

        /// <summary>
        /// Whole document as RTF; DocumentOnDocumentContentChanged writes it after each edit, and
        /// OnRtf imports any value written from outside.
        /// </summary>
        public string Rtf
        {
            get => (string) GetValue(RtfProperty);
            set => SetValue(RtfProperty, value);
        }

        #endregion

        #region attached properties

        /// <summary>
        /// Two-way by default, so a binding on Rtf receives each export without needing
        /// Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty RtfProperty =
            DependencyProperty.RegisterAttached("Rtf", typeof(string), typeof(EditControl),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    PropertyChangedCallback = OnRtf
                });

        /// <summary>
        /// Only a change to true has an effect: OnIsFocused then resets paragraph spacing and moves
        /// keyboard focus into the editor.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(EditControl),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    PropertyChangedCallback = OnIsFocused
                });

        public static string GetRtf(DependencyObject obj)
        {
            return (string) obj.GetValue(RtfProperty);
        }

        public static void SetRtf(DependencyObject obj, string value)
        {
            obj.SetValue(RtfProperty, value);
        }

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        public static DependencyProperty PredefinedCommentCollectionProperty = DependencyProperty.Register(
            "PredefinedCommentCollection", typeof(List<PredefinedComment>), typeof(EditControl));

        /// <summary>
        /// Default of 5.0 points applies only until the constructor sets 10.
        /// </summary>
        public static readonly DependencyProperty CommentsFontSizeProperty =
            DependencyProperty.Register("CommentsFontSize", typeof(double), typeof(EditControl),
                new UIPropertyMetadata(5.0));

        public static readonly DependencyProperty CommentsFontFamilyProperty =
            DependencyProperty.Register("CommentsFontFamily", typeof(FontFamily), typeof(EditControl),
                new UIPropertyMetadata(new FontFamily("Verdana")));

        /// <summary>
        /// Filter for SetPredefinedComments; when it is null, all comments are loaded.
        /// </summary>
        public static readonly DependencyProperty CurrentCommentTypeProperty =
            DependencyProperty.Register("CurrentCommentType", typeof(PredefinedCommentType), typeof(EditControl),
                new UIPropertyMetadata(PredefinedCommentType.Clinical));

        #endregion

        #region custom properties
        /// <summary>
        /// Besides storing the shared flag, the setter shows or collapses this instance's
        /// predefined comment ribbon group.
        /// </summary>
        public bool AllowPredefinedComment
        {
            get => allowPredefinedComment;
            set
            {
                allowPredefinedComment = value;
                _ribbonGroupPredefinedComment.Visibility = allowPredefinedComment ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public PredefinedComment SelectedPredefinedComment { get => selectedPredefinedComment; set => selectedPredefinedComment = value; }

        /// <summary>
        /// Registry of every loaded EditControl across all windows; Window_Closed removes a single
        /// entry and Dispose cleans up and clears all entries.
        /// </summary>
        private static List<EditControl> editControlsList = new List<EditControl>();
        private static readonly FontFamily DefaultFontFamily = new FontFamily("Verdana");

        public List<PredefinedComment> PredefinedCommentCollection { get => predefinedCommentCollection; set => predefinedCommentCollection = value; }

        private List<PredefinedComment> predefinedCommentCollection;

        /// <summary>
        /// Each instance sets this to itself on its first Loaded; AssociateAllEvents hooks this
        /// control's editor, and OnRtf only re-hooks document events once it is set.
        /// </summary>
        public EditControl CurrentEditControl { get => currentEditControl; set => currentEditControl = value; }

        private EditControl currentEditControl;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private Window window;
        #endregion

        #region UI events

        /// <summary>
        /// Runs on every load, including a reload after Unloaded, so it guards against registering
        /// or subscribing twice.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept so Dispose can later remove the Closed handler from the same window.
            window = Window.GetWindow(this);

            // register for child windows closing so we dispose of child edit controls
            if (window != null)
            {
                window.Closed += Window_Closed;
            }

            if (!(sender is EditControl editControl))
            {
                // unlikely to ever happen, but since we depend on matching later for cleanup we should make sure
                return;
            }

            // We don't want to handle this message when the source
            // of the change was our code, instead of a user action.
            if (editControl.isSourceOfChange)
            {
                return;
            }

            // Adds this control to the shared list only on its first load; Equals is the reference
            // equality of UserControl, so a reload finds the existing entry.
            if (FindEditControlFromList(ref editControl) == -1)
            {
                editControlsList.Add(editControl);
            }

            // A reload of the same control finds currentEditControl equal to itself and skips
            // AssociateAllEvents, so no handler is added a second time.
            if (currentEditControl != null)
            {
                if (!currentEditControl.Equals(editControl))
                {
                    CurrentEditControl = editControl;

                    AssociateAllEvents();
                }
            }
            else
            {
                // First load: this control becomes current and its handlers are attached once.
                CurrentEditControl = editControl;

                AssociateAllEvents();

                CurrentEditControl._radRichTextBox.ChangeParagraphLineSpacing(1);
                CurrentEditControl._radRichTextBox.ChangeParagraphSpacingAfter(1);
            }

            // An empty document has no text to take a style from, so the combos and the editing
            // style are seeded from CommentsFontSize and CommentsFontFamily instead.
            if (currentEditControl._radRichTextBox.Document.IsEmpty)
            {
                // The editor measures sizes in DIPs (96 per inch) while the combo shows points (72
                // per inch); 10 pt becomes 10 × 96 / 72 ≈ 13.33 DIP.
                var unitFontSize = Unit.PointToDip(CommentsFontSize);
                currentEditControl._fontSize.SelectedValue = CommentsFontSize;
                currentEditControl._fontFamily.SelectedItem = CommentsFontFamily;

                //Set new font name and size in StyleDefinition, which explicitly specifies values for each property (will not fallback to default settings) 
                var styleDefinition = new StyleDefinition();
                styleDefinition.SetPropertyValue(Span.FontFamilyProperty, _fontFamily.SelectedItem);
                styleDefinition.SetPropertyValue(Span.FontSizeProperty, unitFontSize);

                //Make default font name and size be persistent throughout the application
                currentEditControl._radRichTextBox.ChangeSpanStyle(styleDefinition);
            }
            else
            {
                // With content present, the combos are instead set from the style at the caret.
                UpdateVisualState();
            }

            //Make entire sentence selected during first focus
            currentEditControl._radRichTextBox.Document.Selection.SelectAll();

            //Make EditControl gets focus during MainWindow launch which is the first control to get focus
            currentEditControl._radRichTextBox.Focus();
        }

        /// <summary>
        /// Linear search by reference; returns the list position or -1 when the control is not
        /// registered.
        /// </summary>
        private int FindEditControlFromList(ref EditControl editControl)
        {
            var index = -1;

            for (var i = 0; i < editControlsList.Count; i++)
            {
                if (editControlsList[i].Equals(editControl))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// When the window has a PredefinedCommentEditorViewModel as DataContext, only one
        /// registered control is cleaned up; for any other window Dispose cleans up every
        /// registered control.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // are we a child window closing (which has its own edit control)
            if (sender is Window && window.DataContext is PredefinedCommentEditorViewModel)
            {
                // it's possible for the parent window to close before the child windows, so protect against that. 
                // Parent window dispose will loop through the edit controls when it closes if we can't find it here
                var dupIndex = -1;

                // Stops at the first registered control whose DataContext is the editor view
                // model, so at most one entry is removed per close.
                var childEditControl = false;

                //Finding the index of duplicated edit control from list
                for (var j = 0; j < editControlsList.Count; j++)
                {
                    if (editControlsList[j].DataContext is PredefinedCommentEditorViewModel)
                    {
                        childEditControl = true;
                        dupIndex = j;
                        break;
                    }
                }

                // Cleans the entry up before RemoveAt, because DisposeEditControl reads it from
                // the list by index.
                if (childEditControl && dupIndex != -1)
                {
                    DisposeEditControl(dupIndex);
                    editControlsList.RemoveAt(dupIndex);
                }
            }
            else
            {
                Dispose();
            }
        }

        /// <summary>
        /// Pushes the current document into Rtf when the control leaves the tree, so the bound
        /// value holds the latest content; if the export differs from the stored value, OnRtf runs
        /// and re-imports it.
        /// </summary>
        private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            var editControl = sender as EditControl;

            if (editControl != null && _radRichTextBox != null)
            {
                var provider = new RtfFormatProvider();
                SetRtf(editControl, provider.Export(editControl._radRichTextBox.Document));
            }
        }

        /// <summary>
        /// The five ToggleStateChanged handlers keep the ribbon toggle buttons in step with the
        /// formatting at the caret or selection.
        /// </summary>
        private void ToggleBulletsCommand_ToggleStateChanged(object sender,
            StylePropertyChangedEventArgs<bool> e)
        {
            _btnBullets.IsChecked = e.NewValue;
        }

        private void ToggleNumberedCommand_ToggleStateChanged(object sender,
            StylePropertyChangedEventArgs<bool> e)
        {
            _btnNumbers.IsChecked = e.NewValue;
        }

        private void ToggleBoldCommand_ToggleStateChanged(object sender,
            StylePropertyChangedEventArgs<bool> e)
        {
            _btnBold.IsChecked = e.NewValue;
        }

        private void ToggleItalicCommand_ToggleStateChanged(object sender,
            StylePropertyChangedEventArgs<bool> e)
        {
            _btnItalic.IsChecked = e.NewValue;
        }

        private void ToggleUnderlineCommand_ToggleStateChanged(object sender,
            StylePropertyChangedEventArgs<bool> e)
        {
            _btnUnderline.IsChecked = e.NewValue;
        }

        /// <summary>
        /// Static callback for every Rtf change; it rebuilds the document from the new value unless
        /// this control's own export caused the change.
        /// </summary>
        private static void OnRtf(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var editControl = (EditControl) dependencyObject;

            if (editControl == null)
            {
                return;
            }

            // We don't want to handle this message when the source
            // of the change was our code, instead of a user action.

            if (editControl.isSourceOfChange)
            {
                return;
            }

            // Null or empty input resets the span style to the default font and stores an empty
            // RTF string; setting Rtf raises this callback again, and a non-empty value then takes
            // the import branch.
            if (string.IsNullOrEmpty(e.NewValue?.ToString()))
            {
                var styleDefinition = new StyleDefinition();
                styleDefinition.SetPropertyValue(Span.FontFamilyProperty, DefaultFontFamily);
                styleDefinition.SetPropertyValue(Span.FontSizeProperty, Unit.PointToDip(DefaultFontSize));
                editControl._radRichTextBox.ChangeSpanStyle(styleDefinition);

                editControl.Rtf = StringUtil.CreateEmptyRtf(DefaultFontFamily, DefaultFontSize);
            }
            else
            {
                // Import replaces the whole Document object, so handlers attached to the old
                // document no longer see edits until they are re-attached below.
                var provider = new RtfFormatProvider();
                try
                {
                    editControl._radRichTextBox.Document = provider.Import(e.NewValue.ToString());
                    editControl._radRichTextBox.ChangeParagraphLineSpacing(1);
                    editControl._radRichTextBox.ChangeParagraphSpacingAfter(1);

                    // Places the caret after the imported text so typing continues at the end.
                    editControl._radRichTextBox.Document.CaretPosition.MoveToLastPositionInDocument();

                    // Before the first Loaded no events are attached yet, and AssociateAllEvents
                    // hooks the document then, so re-hooking is skipped here.
                    if (editControl.currentEditControl != null)
                    {
                        editControl.AssociateDocumentEvents();
                    }
                }
                catch (Exception ex)
                {
                    // Text that the RTF provider cannot parse is logged and replaced by a blank
                    // document rather than failing the binding.
                    Logger.Error(ex.Message);
                    Logger.Error("Invalid rich text used during RtfFormatProvider.Import; using empty comment");
                    editControl._radRichTextBox.Document = new RadDocument();

                    if (editControl.currentEditControl != null)
                    {
                        editControl.AssociateDocumentEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Ignores changes to false; a change to true reapplies single spacing and focuses the
        /// editor.
        /// </summary>
        private static void OnIsFocused(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (!e.NewValue.Equals(true))
            {
                return;
            }

            {
                var editControl = (EditControl) dependencyObject;

                if (editControl == null)
                {
                    return;
                }

                editControl._radRichTextBox.ChangeParagraphLineSpacing(1);
                editControl._radRichTextBox.ChangeParagraphSpacingAfter(1);
                editControl._radRichTextBox.Focus();
            }
        }

        #endregion

        #region update handlers

        /// <summary>
        /// The selection, span style and caret handlers all funnel into UpdateVisualState, so the
        /// font combos follow the caret.
        /// </summary>
        private void RadRichTextBoxOnSelectionChanged(object sender, EventArgs eventArgs)
        {
            UpdateVisualState();
        }

        private void RadRichTextBoxOnCurrentSpanStyleChanged(object sender, EventArgs eventArgs)
        {
            UpdateVisualState();
        }

        /// <summary>
        /// Shows the font family at the caret in the family combo and stores it in
        /// CommentsFontFamily.
        /// </summary>
        private void UpdateSelectedFontFamily()
        {
            // The document is exported in full to test for emptiness; an empty document keeps the
            // family the combo already shows.
            var provider = new RtfFormatProvider();
            var rtfContent = provider.Export(_radRichTextBox.Document);

            if (RtfUtil.IsRtfEmpty(rtfContent))
            {
                return;
            }

            var fontFamily = _radRichTextBox.CurrentEditingStyle.SpanProperties.FontFamily;

            if (fontFamily == null)
            {
                return;
            }

            // Raising the flag makes FontFamily_SelectionChanged skip this programmatic change, so
            // the combo update is not applied back to the text.
            isSourceOfChange = true;
            _fontFamily.SelectedItem = fontFamily;
            CommentsFontFamily = fontFamily;
            isSourceOfChange = false;
        }

        /// <summary>
        /// Converts the caret span size back to points for the combo; 13.33 DIP gives 13.33 × 72 /
        /// 96 = 10 pt, which the combo can select.
        /// </summary>
        private void UpdateSelectedFontSize()
        {
            var fontSize = Unit.DipToPoint(_radRichTextBox.CurrentEditingStyle.SpanProperties.FontSize);
            isSourceOfChange = true;
            CommentsFontSize = fontSize;
            _fontSize.SelectedValue = fontSize;
            isSourceOfChange = false;
        }

        /// <summary>
        /// Mirrors each document edit into Rtf so a bound value always holds the current text.
        /// </summary>
        private void DocumentOnDocumentContentChanged(object sender, EventArgs eventArgs)
        {
            // We don't want to handle this message when the source
            // of the change was our code, instead of a user action.
            if (isSourceOfChange)
            {
                return;
            }

            try
            {
                // Set before Rtf is written so OnRtf returns at once and does not re-import the
                // text it was given, which would replace the document and move the caret to the
                // end.
                isSourceOfChange = true;

                var document = _radRichTextBox.Document;

                if (document == null)
                {
                    return;
                }

                // A new provider is built per change, so each edit exports the full document.
                var provider = new RtfFormatProvider();
                Rtf = provider.Export(document);
            }
            finally
            {
                isSourceOfChange = false;
            }
        }

        private void OnDocumentSelectionChanged(object sender, EventArgs eventArgs)
        {
            UpdateVisualState();
        }

        private void CaretPositionOnPositionChanged(object sender, EventArgs eventArgs)
        {
            UpdateVisualState();
        }

        /// <summary>
        /// Named as a permission but returns true when the change must be ignored: no editor yet,
        /// nothing newly selected, or a selection made by this code.
        /// </summary>
        private bool CanChangeFontFamilySelection(SelectionChangedEventArgs e)
        {
            return _radRichTextBox == null || e.AddedItems.Count <= 0 || isSourceOfChange;
        }

        #endregion

        #region UI event handlers

        /// <summary>
        /// Family is updated first, then size; each step sets and clears isSourceOfChange on its
        /// own.
        /// </summary>
        private void UpdateVisualState()
        {
            UpdateSelectedFontFamily();
            UpdateSelectedFontSize();
        }

        /// <summary>
        /// Applies a family picked by the user; selections pushed by UpdateSelectedFontFamily are
        /// filtered out by CanChangeFontFamilySelection.
        /// </summary>
        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CanChangeFontFamilySelection(e))
            {
                return;
            }

            // Only the first added item is used; a ComboBox selects one item at a time.
            var fontFamily = (FontFamily) e.AddedItems[0];

            // With no text selected, the family goes into the editing style so the next typed
            // characters use it; otherwise it is applied to the selected text.
            if (_radRichTextBox.Document.Selection.IsEmpty)
            {
                _radRichTextBox.CurrentEditingStyle.SpanProperties.FontFamily = fontFamily;
            }
            else
            {
                _radRichTextBox.ChangeFontFamily(fontFamily);
            }

            _radRichTextBox.Focus();
        }

        /// <summary>
        /// Same flow as the family handler, with the filter written inline and the size converted
        /// from points to DIPs; picking 12 gives 16 DIP.
        /// </summary>
        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0 || isSourceOfChange)
            {
                return;
            }

            var size = Convert.ToDouble(e.AddedItems[0]);

            if (_radRichTextBox.Document.Selection.IsEmpty)
            {
                var fontSize = Unit.PointToDip(size);
                _radRichTextBox.CurrentEditingStyle.SpanProperties.FontSize = fontSize;
            }
            else
            {
                var fontSize = Unit.PointToDip(size);
                _radRichTextBox.ChangeFontSize(fontSize);
            }

            _radRichTextBox.Focus();
        }

        /// <summary>
        /// Does nothing until the predefined comment combo has a selection.
        /// </summary>
        private void _btnInsertText_OnClick(object sender, RoutedEventArgs e)
        {
            if (selectedPredefinedComment == null)
            {
                return;
            }

            CreatePredefinedCommentWithPreservedFormatting();
        }

        /// <summary>
        /// Create temp rich box to uilize RadDocument objects to format text to be inserted
        /// It also copies the current document parameters to ensure alignment is correct
        /// </summary>
        private void CreatePredefinedCommentWithPreservedFormatting()
        {
            // The stored comment is RTF; it is imported into its own document and wrapped as a
            // fragment so its formatting survives the insert.
            var rtfProvider = new RtfFormatProvider();
            var predefinedDocumentFragment = new DocumentFragment(rtfProvider.Import(selectedPredefinedComment.RtfText));

            // The temporary box works on this editor's own Document, so the insert and the spacing
            // change below land in the visible text.
            var tmpRadRichTextBox = new RadRichTextBox
            {
                Document = _radRichTextBox.Document
            };
            // Inserts at this editor's caret, not at a position of the temporary box.
            tmpRadRichTextBox.InsertFragment(predefinedDocumentFragment,
                _radRichTextBox.Document.CaretPosition);

            tmpRadRichTextBox.ChangeParagraphSpacingAfter(1);
        }

        /// <summary>
        /// Called each time the combo selection changes, so the field becomes null when nothing is
        /// selected.
        /// </summary>
        private void _cboPredefinedComment_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedPredefinedComment = _cboPredefinedComment.SelectedItem as PredefinedComment;
        }

        /// <summary>
        /// A missing event or a mixed alignment with no single value is shown as left aligned; any
        /// defined value checks exactly one of the four buttons.
        /// </summary>
        private void OnTextAlignmentChanged(object sender, StylePropertyChangedEventArgs<RadTextAlignment?> e)
        {
            if (e == null || !e.NewValue.HasValue)
            {
                SetDefaultAlignmentIsChecked();
            }
            else
            {
                UpdateDefaultAlignmentIsChecked(e.NewValue.Value);
            }
        }

        private void SetDefaultAlignmentIsChecked()
        {
            _btnAlignLeft.IsChecked = true;
            _btnAlignCenter.IsChecked = false;
            _btnAlignRight.IsChecked = false;
            _btnAlignJustify.IsChecked = false;
        }

        private void UpdateDefaultAlignmentIsChecked(RadTextAlignment alignment)
        {
            _btnAlignLeft.IsChecked = alignment.Equals(RadTextAlignment.Left);
            _btnAlignCenter.IsChecked = alignment.Equals(RadTextAlignment.Center);
            _btnAlignRight.IsChecked = alignment.Equals(RadTextAlignment.Right);
            _btnAlignJustify.IsChecked = alignment.Equals(RadTextAlignment.Justify);
        }

        /// <summary>
        /// Opens a fixed-size modal dialog for table dimensions and inserts a table at the caret
        /// only when the user confirms.
        /// </summary>
        private void _btnInsertTable_OnClick(object sender, RoutedEventArgs e)
        {
            var viewModel = new InsertTableViewModel();
            var insertTableView = new InsertTable();
            var insertTable = WindowBuilder.CreateWindow(Properties.Resources.InsertTablePhrase,
                insertTableView, viewModel, null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
            insertTable.Height = 210;
            insertTable.Width = 250;

            insertTable.ResizeMode = ResizeMode.NoResize;

            var insertTableResult = insertTable.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true inserts, using the row and
            // column counts the view model holds after the dialog closes.
            if (insertTableResult.HasValue && insertTableResult == true)
            {
                _radRichTextBox.InsertTable(viewModel.RowCount, viewModel.ColumnCount);
            }
        }

        #endregion

        #region ContextMenu

        private void contextMenu_Showing(object sender, ContextMenuEventArgs e)
        {
            // Matching groups are copied into a separate list first, because Where is evaluated
            // lazily over the same collection that Clear empties next.
            var availableGroups = new List<ContextMenuGroup>();

            //Only the spell checking and clipboard groups are shown when right-clicking
            availableGroups.AddRange(e.ContextMenuGroupCollection.Where(
                menuGroup => menuGroup.Type == ContextMenuGroupType.SpellCheckingCommands ||
                             menuGroup.Type == ContextMenuGroupType.ClipboardCommands));

            e.ContextMenuGroupCollection.Clear();
            foreach (var availableGroup in availableGroups)
            {
                e.ContextMenuGroupCollection.Add(availableGroup);
            }
        }

        /// <summary>
        /// Chooses a dictionary file and culture from the two-letter code of the current thread
        /// culture; any other language turns spell checking off.
        /// </summary>
        private void SetSpellingDictionaryLanguage()
        {
            var dictionaryLocation = string.Empty;

            try
            {
                var dictionary = new RadDictionary();
                var culture = System.Globalization.CultureInfo.InvariantCulture;

                // Only the language part of the culture matters, so en-GB and en-US both load
                // en-US.tdf.
                switch (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "en": // english
                        dictionaryLocation = "en-US.tdf";
                        culture = new System.Globalization.CultureInfo("en");
                        break;
                    case "de": // german
                        dictionaryLocation = "de-DE.tdf";
                        culture = new System.Globalization.CultureInfo("de");
                        break;
                    case "es": // spanish
                        dictionaryLocation = "es-ES.tdf";
                        culture = new System.Globalization.CultureInfo("es");
                        break;
                    case "fr": // french
                        dictionaryLocation = "fr-FR.tdf";
                        culture = new System.Globalization.CultureInfo("fr");
                        break;
                    case "it": // italian
                        dictionaryLocation = "it-IT.tdf";
                        culture = new System.Globalization.CultureInfo("it");
                        break;
                    case "pt": // portuguese
                        dictionaryLocation = "pt-PT.tdf";
                        culture = new System.Globalization.CultureInfo("pt");
                        break;
                    case "ru": // russian
                        dictionaryLocation = "ru-RU.tdf";
                        culture = new System.Globalization.CultureInfo("ru");
                        break;
                    // The file name stays empty here, so no file is opened for unsupported
                    // languages.
                    default:
                        _radRichTextBox.IsSpellCheckingEnabled = false;
                        break;
                }

                if (!string.IsNullOrEmpty(dictionaryLocation))
                {
                    // Files are read from the suite dictionary folder; a missing file throws and
                    // falls to the catch, which disables spell checking.
                    var fileStream = new FileStream(
                        Path.Combine(ConfigurationUtil.IxtadorSuiteDictionaryPath, dictionaryLocation),
                        FileMode.Open, FileAccess.Read);
                    dictionary.Load(fileStream);

                    ((DocumentSpellChecker) _radRichTextBox.SpellChecker).AddDictionary(dictionary, culture);
                }
            }
            catch (Exception ex)
            {
                // Spell checking is turned off on any failure, so the editor works without a
                // dictionary.
                Logger.Error(ex.Message);
                Logger.Error(ex.StackTrace);
                Logger.Error("Error loading language specific dictionary file '" + dictionaryLocation +
                             "'; spell checking will be unavailable");
                _radRichTextBox.IsSpellCheckingEnabled = false;
            }
        }

        #endregion

        /// <summary>
        /// Reloads the list from the repository file on each call, filtered by CurrentCommentType
        /// when it is set, sorts it and binds it to the combo.
        /// </summary>
        public void SetPredefinedComments()
        {
            var predefinedCommentRepository =
                new PredefinedCommentRepository(ConfigurationUtil.PredefinedCommentRepositoryFilePath, new ValbeLia.IxtadorCore.Repositories.CryptoTextReaderWriterFactory());
            if (CurrentCommentType == null)
            {
                PredefinedCommentCollection = predefinedCommentRepository.GetPredefinedCommentList()?.ToList();
            }
            else
            {
                PredefinedCommentCollection =
                    predefinedCommentRepository.GetPredefinedCommentList(CurrentCommentType)?.ToList();
            }

            // Sort uses the default comparison of PredefinedComment; a null result from the
            // repository leaves the combo with no items.
            PredefinedCommentCollection?.Sort();
            _cboPredefinedComment.ItemsSource = PredefinedCommentCollection;

            // Selects the first comment only when the list has entries, so an empty list leaves
            // nothing selected.
            if (PredefinedCommentCollection?.Count > 0)
                _cboPredefinedComment.SelectedIndex = 0;
            // Forces the combo to redraw, because a list of the same instance assigned again is
            // not seen as a change.
            _cboPredefinedComment.Items.Refresh();
        }

        /// <summary>
        /// Subscribes this instance's handlers to the current control's editor, commands, document
        /// and combos; each line here has a matching removal in DisassociateAllEvents, and the two
        /// lists must be kept in step.
        /// </summary>
        private void AssociateAllEvents()
        {
            if (currentEditControl != null)
            {
                // Toggle commands report the formatting at the caret, which drives the IsChecked
                // state of the ribbon toggle buttons.
                currentEditControl._radRichTextBox.Commands.ToggleBulletsCommand.ToggleStateChanged +=
                    ToggleBulletsCommand_ToggleStateChanged;
                currentEditControl._radRichTextBox.Commands.ToggleNumberedCommand.ToggleStateChanged +=
                    ToggleNumberedCommand_ToggleStateChanged;
                currentEditControl._radRichTextBox.Commands.ToggleBoldCommand.ToggleStateChanged +=
                    ToggleBoldCommand_ToggleStateChanged;
                currentEditControl._radRichTextBox.Commands.ToggleItalicCommand.ToggleStateChanged +=
                    ToggleItalicCommand_ToggleStateChanged;
                currentEditControl._radRichTextBox.Commands.ToggleUnderlineCommand.ToggleStateChanged +=
                    ToggleUnderlineCommand_ToggleStateChanged;
                ((RichTextBoxContextMenu) currentEditControl._radRichTextBox.ContextMenu).Showing += contextMenu_Showing;

                currentEditControl._radRichTextBox.Commands.ChangeTextAlignmentCommand.TextAlignmentChanged +=
                    OnTextAlignmentChanged;
                // Span style and selection changes refresh the font combos through
                // UpdateVisualState.
                currentEditControl._radRichTextBox.CurrentSpanStyleChanged += RadRichTextBoxOnCurrentSpanStyleChanged;
                currentEditControl._radRichTextBox.SelectionChanged += RadRichTextBoxOnSelectionChanged;
                // These three hang off the current Document and are lost when OnRtf replaces it,
                // which is why AssociateDocumentEvents re-adds exactly them.
                currentEditControl._radRichTextBox.Document.DocumentContentChanged += DocumentOnDocumentContentChanged;
                currentEditControl._radRichTextBox.Document.Selection.SelectionChanged += OnDocumentSelectionChanged;
                currentEditControl._radRichTextBox.Document.CaretPosition.PositionChanged += CaretPositionOnPositionChanged;
                currentEditControl._fontFamily.SelectionChanged += FontFamily_SelectionChanged;
                currentEditControl._fontSize.SelectionChanged += FontSize_SelectionChanged;
            }
        }

        /// <summary>
        /// Removes what AssociateAllEvents added, using the document the control holds now.
        /// </summary>
        private void DisassociateAllEvents(ref EditControl editControl)
        {
            if (editControl != null)
            {
                editControl._radRichTextBox.Commands.ToggleBulletsCommand.ToggleStateChanged -=
                    ToggleBulletsCommand_ToggleStateChanged;
                editControl._radRichTextBox.Commands.ToggleNumberedCommand.ToggleStateChanged -=
                    ToggleNumberedCommand_ToggleStateChanged;
                editControl._radRichTextBox.Commands.ToggleBoldCommand.ToggleStateChanged -=
                    ToggleBoldCommand_ToggleStateChanged;
                editControl._radRichTextBox.Commands.ToggleItalicCommand.ToggleStateChanged -=
                    ToggleItalicCommand_ToggleStateChanged;
                editControl._radRichTextBox.Commands.ToggleUnderlineCommand.ToggleStateChanged -=
                    ToggleUnderlineCommand_ToggleStateChanged;
                ((RichTextBoxContextMenu) editControl._radRichTextBox.ContextMenu).Showing -= contextMenu_Showing;

                editControl._radRichTextBox.Commands.ChangeTextAlignmentCommand.TextAlignmentChanged -=
                    OnTextAlignmentChanged;
                editControl._radRichTextBox.CurrentSpanStyleChanged -= RadRichTextBoxOnCurrentSpanStyleChanged;
                editControl._radRichTextBox.SelectionChanged -= RadRichTextBoxOnSelectionChanged;
                editControl._radRichTextBox.Document.DocumentContentChanged -= DocumentOnDocumentContentChanged;

                editControl._radRichTextBox.Document.Selection.SelectionChanged -= OnDocumentSelectionChanged;
                editControl._radRichTextBox.Document.CaretPosition.PositionChanged -= CaretPositionOnPositionChanged;
                editControl._fontFamily.SelectionChanged -= FontFamily_SelectionChanged;
                editControl._fontSize.SelectionChanged -= FontSize_SelectionChanged;
            }
        }

        /// <summary>
        /// Cleans up every control in the shared list, not only this one, then empties the list and
        /// detaches this instance from its Loaded, Unloaded and window Closed events.
        /// </summary>
        public void Dispose()
        {
            // Uses indexes into the list while it is intact; the list is only cleared once the
            // loop ends.
            for (var i = 0; i < editControlsList.Count; i++)
            {
                DisposeEditControl(i);
            }

            editControlsList.Clear();

            Loaded -= MainWindow_Loaded;
            Unloaded -= MainWindow_Unloaded;

            if (window != null)
            {
                window.Closed -= Window_Closed;
            }
        }

        /// <summary>
        /// Indexes outside the list or null entries are ignored, so a window closing after the list
        /// was cleared does nothing here.
        /// </summary>
        private void DisposeEditControl(int index)
        {
            if (index < 0)
            {
                return;
            }

            if (index >= editControlsList.Count)
            {
                return;
            }

            var editControl = editControlsList[index];
            if (editControl == null)
            {
                return;
            }

            // Looks up the window the control is in now; a control already detached from its
            // window returns null and keeps no Closed handler to remove.
            var editControlWindow = Window.GetWindow(editControl);
            if (editControlWindow != null)
            {
                editControlWindow.Closed -= Window_Closed;
            }

            // Clearing the shared size collection also empties the size combo bound to it.
            editControl.FontSizes.Clear();

            // Disables spell checking and drops loaded dictionaries before the event handlers are
            // removed.
            editControl._radRichTextBox.IsSpellCheckingEnabled = false;
            ((DocumentSpellChecker) editControl._radRichTextBox.SpellChecker).DictionaryList?.Clear();

            DisassociateAllEvents(ref editControl);
        }

        /// <summary>
        /// Runs when the predefined comment combo takes mouse capture, as when it is clicked open,
        /// so the list is reloaded from the file each time.
        /// </summary>
        private void _cboPredefinedComment_OnGotMouseCapture(object sender, MouseEventArgs e)
        {
            SetPredefinedComments();
        }

        private void _radRichTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A key already recorded, as while it is held down, is ignored. A key leaves the list
            // on release, and the whole list is emptied when Ctrl+N is seen.
            if (pressedKeys.Contains(e.Key))
            {
                return;
            }

            // Example: LeftCtrl down adds LeftCtrl; N down adds N, both checks pass, the list is
            // emptied and the key is marked handled so the editor never receives Ctrl+N.
            pressedKeys.Add(e.Key);

            //ctrl + n
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && pressedKeys.Contains(Key.N))
            {
                // After the list is emptied, the later key up events find nothing to remove, which
                // List.Remove tolerates.
                pressedKeys.Clear();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hooked in the constructor; removing a key that is not in the list does nothing.
        /// </summary>
        private void RadRichTextBox_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            pressedKeys.Remove(e.Key);
        }

        /// <summary>
        /// Re-attaches only the three document-level handlers to a newly imported Document; the
        /// editor, command and combo handlers stay on objects that import does not replace.
        /// </summary>
        private void AssociateDocumentEvents()
        {
            _radRichTextBox.Document.DocumentContentChanged += DocumentOnDocumentContentChanged;
            _radRichTextBox.Document.Selection.SelectionChanged += OnDocumentSelectionChanged;
            _radRichTextBox.Document.CaretPosition.PositionChanged += CaretPositionOnPositionChanged;
        }
    }
}
