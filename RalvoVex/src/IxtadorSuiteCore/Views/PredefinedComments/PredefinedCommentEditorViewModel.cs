/*
 * Backs an editor for predefined comments, shown as a tree with one parent node per comment type
 * (Clinical, then Session) whose children are the comments loaded from a repository at a
 * configured file path. Class-level routed commands for New, Rename, Copy, Delete, Edit, Save and
 * Ok/Close act on the selected tree item. Most of their CanExecute handlers allow an action only
 * in View mode with a comment (not a parent node) selected. A ManageMode value (View, New or Edit)
 * sets IsEditing, and UpdateControlProperties turns that into tree and editor enablement, editor
 * focus and the Close/Cancel label. Fonts come in two pairs: the stored predefined pair, and a
 * current pair used while editing. The stored pair is copied to the current pair when editing
 * starts, and copied back after a successful save.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.PredefinedComments
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Repositories;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Properties;
    using ValbeLia.IxtadorSuiteCore.Repositories;
    using ValbeLia.IxtadorSuiteCore.Util;

    using Ixtador.Wpf.Services;

    using NLog;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Documents.FormatProviders.Rtf;

    public class PredefinedCommentEditorViewModel : ViewModel
    {
        #region Class Fields

        /// <summary>
        /// Owner type passed to every routed command and class command binding created below.
        /// </summary>
        private static readonly Type ClassType;
        private static readonly Logger Logger;
        /// <summary>
        /// Static property-name fields are assigned in the static constructor; they feed the
        /// PropertyFactory and the change notifications it raises.
        /// </summary>
        public static readonly string CurrentRtfTextPropertyName;
        private readonly Property<string> currentRtfTextProperty;

        public static readonly string SelectedItemPropertyName;
        private readonly Property<CommentTreeItemViewModel> selectedItemProperty;

        public static readonly string CanRenamePropertyName;
        private readonly Property<bool> canRenameProperty;

        public static readonly string IsEditorEnabledPropertyName;
        private readonly Property<bool> isEditorEnabledProperty;

        /// <summary>
        /// The names from ManageModePropertyName through CloseCancelLabelPropertyName are instance
        /// fields, so they are assigned in the instance constructor before any CreateProperty call
        /// that uses them.
        /// </summary>
        public readonly string ManageModePropertyName;
        private readonly Property<ManageMode> manageModeProperty;

        public readonly string IsTextEditFocusedPropertyName;
        private readonly Property<bool> isTextEditFocusedProperty;

        public readonly string IsTreeEnabledPropertyName;
        private readonly Property<bool> isTreeEnabledProperty;

        public readonly string IsCloseEnabledPropertyName;
        private readonly Property<bool> isCloseEnabledProperty;

        public readonly string IsTreeViewFocusedPropertyName;
        private readonly Property<bool> isTreeViewFocusedProperty;

        public readonly string IsEditingPropertyName;
        private readonly Property<bool> isEditingProperty;

        public readonly string CloseCancelLabelPropertyName;
        private readonly Property<string> closeCancelLabelProperty;

        /// <summary>
        /// Stored font pair; it seeds empty RTF for new or unselected comments and changes only
        /// when a save succeeds.
        /// </summary>
        public static readonly string PredefinedCommentFontSizePropertyName;
        private readonly Property<double> predefinedCommentFontSizeProperty;

        public static readonly string PredefinedCommentFontFamilyPropertyName;
        private readonly Property<FontFamily> predefinedCommentFontFamilyProperty;

        /// <summary>
        /// Font pair used while editing; it starts equal to the stored pair and is copied back to
        /// it on save.
        /// </summary>
        public static readonly string CurrentFontSizePropertyName;
        private readonly Property<double> currentFontSizeProperty;

        public static readonly string CurrentFontFamilyPropertyName;
        private readonly Property<FontFamily> currentFontFamilyProperty;

        /// <summary>
        /// Created with their names in the static constructor and bound to handlers in the instance
        /// constructor.
        /// </summary>
        public static readonly RoutedUICommand NewCommand;
        public static readonly RoutedUICommand DeleteCommand;
        public static readonly RoutedUICommand RenameCommand;
        public static readonly RoutedUICommand OkCommand;
        public static readonly RoutedUICommand CopyCommand;
        public static readonly RoutedUICommand EditCommand;
        public static readonly RoutedUICommand SaveCommand;

        /// <summary>
        /// Holds only the parent nodes, one per comment type; the comments themselves are the
        /// Children of those nodes.
        /// </summary>
        private readonly ObservableCollection<CommentTreeItemViewModel> commentCollection;
        public static readonly string CompletionStatusPropertyName;
        /// <summary>
        /// Set to true only by OkCommandExecuted when the editor is in View mode.
        /// </summary>
        private readonly Property<bool?> completionStatusProperty;

        private readonly PredefinedCommentRepository repository;

        /// <summary>
        /// Built with OnPropertyChangedEvent so every property it creates raises change
        /// notifications; it is disposed in Dispose.
        /// </summary>
        private PropertyFactory<PredefinedCommentEditorViewModel> propertyFactory;
  
        #endregion

        #region Constructors

        /// <summary>
        /// Fills the static names and commands once per type, before any instance constructor runs.
        /// </summary>
        static PredefinedCommentEditorViewModel()
        {
            ClassType = typeof(PredefinedCommentEditorViewModel);
            Logger = LogManager.GetCurrentClassLogger();
            // The lambdas return object, so value-typed properties arrive boxed; GetPropertyName
            // still reads the member name from the expression.
            CurrentRtfTextPropertyName = GetPropertyName(x => x.CurrentRtf);
            SelectedItemPropertyName = GetPropertyName(x => x.SelectedItem);
            CanRenamePropertyName = GetPropertyName(x => x.CanRename);
            IsEditorEnabledPropertyName = GetPropertyName(x => x.IsEditorEnabled);
            PredefinedCommentFontSizePropertyName = GetPropertyName(x => x.PredefinedCommentFontSize);
            PredefinedCommentFontFamilyPropertyName = GetPropertyName(x => x.PredefinedCommentFontFamily);
            CurrentFontSizePropertyName = GetPropertyName(x => x.CurrentFontSize);
            CurrentFontFamilyPropertyName = GetPropertyName(x => x.CurrentFontFamily);
            CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
            // OkCommand is registered under the name "Close" because it closes the editor in View
            // mode and cancels otherwise.
            OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Close");
            NewCommand = GuiUtil.CreateRoutedUICommand(ClassType, "New");
            RenameCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Rename");
            CopyCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Copy");
            DeleteCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Delete");
            EditCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Edit");
            SaveCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Save");
        }

        /// <summary>
        /// The order matters: names are computed before the properties are created, and the
        /// repository exists before the tree is filled from it. Command bindings are registered
        /// before the first node is selected.
        /// </summary>
        public PredefinedCommentEditorViewModel(FontFamily predefinedCommentFontFamily, double predefinedCommentFontSize)
        {
            ManageModePropertyName = GetPropertyName(x => x.ManageMode);
            IsTextEditFocusedPropertyName = GetPropertyName(x => x.IsTextEditFocused);
            IsTreeEnabledPropertyName = GetPropertyName(x => x.IsTreeEnabled);
            IsCloseEnabledPropertyName = GetPropertyName(x => x.IsCloseEnabled);
            IsTreeViewFocusedPropertyName = GetPropertyName(x => x.IsTreeViewFocused);
            IsEditingPropertyName = GetPropertyName(x => x.IsEditing);
            CloseCancelLabelPropertyName = GetPropertyName(x => x.CloseCancelLabel);
            // The repository reads and writes the comment file through a
            // CryptoTextReaderWriterFactory, and every command below persists through it.
            repository = new PredefinedCommentRepository(ConfigurationUtil.PredefinedCommentRepositoryFilePath, new CryptoTextReaderWriterFactory());
            commentCollection = new ObservableCollection<CommentTreeItemViewModel>();
            // Clinical is added first, so it is the node that First() selects at the end of the
            // constructor.
            commentCollection.Add(new CommentTreeItemViewModel(PredefinedCommentType.Clinical, repository.GetPredefinedCommentList(PredefinedCommentType.Clinical)));
            commentCollection.Add(new CommentTreeItemViewModel(PredefinedCommentType.Session, repository.GetPredefinedCommentList(PredefinedCommentType.Session)));
            propertyFactory = new PropertyFactory<PredefinedCommentEditorViewModel>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(CurrentRtfTextPropertyName, out this.currentRtfTextProperty);
            this.propertyFactory.CreateProperty(CompletionStatusPropertyName, out this.completionStatusProperty);
            this.propertyFactory.CreateProperty(SelectedItemPropertyName, out this.selectedItemProperty);
            this.propertyFactory.CreateProperty(CanRenamePropertyName, out this.canRenameProperty);
            // Only some properties get an explicit start value; the editor starts enabled, in View
            // mode, with the tree enabled and focused and the label reading Close.
            this.propertyFactory.CreateProperty(IsEditorEnabledPropertyName, out this.isEditorEnabledProperty, true);
            this.propertyFactory.CreateProperty(ManageModePropertyName, out this.manageModeProperty, ManageMode.View);
            this.propertyFactory.CreateProperty(IsTextEditFocusedPropertyName, out this.isTextEditFocusedProperty, false);
            this.propertyFactory.CreateProperty(IsTreeEnabledPropertyName, out this.isTreeEnabledProperty, true);
            this.propertyFactory.CreateProperty(IsCloseEnabledPropertyName, out this.isCloseEnabledProperty, true);
            this.propertyFactory.CreateProperty(IsTreeViewFocusedPropertyName, out this.isTreeViewFocusedProperty, true);
            this.propertyFactory.CreateProperty(CloseCancelLabelPropertyName, out this.closeCancelLabelProperty, Resources.CloseButtonPhrase);
            this.propertyFactory.CreateProperty(IsEditingPropertyName, out this.isEditingProperty);
            this.propertyFactory.CreateProperty(PredefinedCommentFontSizePropertyName, out this.predefinedCommentFontSizeProperty, predefinedCommentFontSize);
            this.propertyFactory.CreateProperty(PredefinedCommentFontFamilyPropertyName, out this.predefinedCommentFontFamilyProperty, predefinedCommentFontFamily);
            // The current font pair starts as a copy of the constructor arguments, matching the
            // stored pair.
            this.propertyFactory.CreateProperty(CurrentFontSizePropertyName, out this.currentFontSizeProperty, predefinedCommentFontSize);
            this.propertyFactory.CreateProperty(CurrentFontFamilyPropertyName, out this.currentFontFamilyProperty, predefinedCommentFontFamily);
            // OkCommand has no CanExecute handler, so it is not gated here by mode or selection.
            RegisterClassCommandBinding(ClassType, OkCommand, OkCommandExecuted);
            RegisterClassCommandBinding(ClassType, NewCommand, NewCommandExecuted, NewCommandCanExecute);
            RegisterClassCommandBinding(ClassType, RenameCommand, RenameCommandExecuted, RenameCommandCanExecute);
            RegisterClassCommandBinding(ClassType, CopyCommand, CopyCommandExecuted, CopyCommandCanExecute);
            RegisterClassCommandBinding(ClassType, DeleteCommand, DeleteCommandExecuted, DeleteCommandCanExecute);
            RegisterClassCommandBinding(ClassType, EditCommand, EditCommandExecuted, EditCommandCanExecute);
            RegisterClassCommandBinding(ClassType, SaveCommand, SaveCommandExecuted, SaveCommandCanExecute);
            // Runs after all properties and bindings exist, marking the first parent node as
            // selected.
            commentCollection.First().IsSelected = true;
        }

        #endregion

        #region Public Properties

        public bool? CompletionStatus => completionStatusProperty.Value;

        public string CurrentRtf
        {
            get {  return this.currentRtfTextProperty.Value; }
            set { this.currentRtfTextProperty.Value = value; }
        }

        /// <summary>
        /// Selecting an item also loads its text and recomputes the dependent flags and controls.
        /// </summary>
        public CommentTreeItemViewModel SelectedItem
        {
            get { return this.selectedItemProperty.Value; }
            set
            {
                this.selectedItemProperty.Value = value;
                // A parent node has no Comment, so selecting Session, for example, shows an empty
                // RTF document built from the stored font pair and sets CanRename to false.
                CurrentRtf = (this.selectedItemProperty.Value?.Comment != null)
                    ? this.selectedItemProperty.Value.Comment.RtfText
                    : StringUtil.CreateEmptyRtf(this.predefinedCommentFontFamilyProperty.Value, this.predefinedCommentFontSizeProperty.Value);
                // CanRename is true only for a non-null comment child, never for a parent node.
                this.canRenameProperty.Value = this.selectedItemProperty.Value != null && !this.selectedItemProperty.Value.IsParent;
                UpdateControlProperties();
            }
        }

        public ObservableCollection<CommentTreeItemViewModel> CommentCollection => commentCollection;

        public List<PredefinedComment> PredefinedComments { get; set; }

        public bool CanRename => this.canRenameProperty.Value;

        public bool IsEditorEnabled
        {
            get { return this.isEditorEnabledProperty.Value; }
            set { this.isEditorEnabledProperty.Value = value; }
        }

        /// <summary>
        /// Read-only to bindings; UpdateMode is the single place that changes it, so IsEditing and
        /// the control flags stay in step.
        /// </summary>
        public ManageMode ManageMode => this.manageModeProperty.Value;

        public bool IsTextEditFocused
        {
            get { return this.isTextEditFocusedProperty.Value; }
            set { this.isTextEditFocusedProperty.Value = value; }
        }

        public bool IsTreeEnabled
        {
            get { return this.isTreeEnabledProperty.Value; }
            set { this.isTreeEnabledProperty.Value = value; }
        }

        public bool IsCloseEnabled
        {
            get { return this.isCloseEnabledProperty.Value; }
            set { this.isCloseEnabledProperty.Value = value; }
        }

        public bool IsTreeViewFocused
        {
            get { return this.isTreeViewFocusedProperty.Value; }
            set { this.isTreeViewFocusedProperty.Value = value; }
        }

        public string CloseCancelLabel => this.closeCancelLabelProperty.Value;

        /// <summary>
        /// Derived in UpdateMode: true exactly when ManageMode is New or Edit.
        /// </summary>
        public bool IsEditing => this.isEditingProperty.Value;

        public FontFamily PredefinedCommentFontFamily
        {
            get { return this.predefinedCommentFontFamilyProperty.Value; }
            set { this.predefinedCommentFontFamilyProperty.Value = value; }
        }

        public double PredefinedCommentFontSize
        {
            get { return this.predefinedCommentFontSizeProperty.Value; }
            set { this.predefinedCommentFontSizeProperty.Value = value; }
        }

        public FontFamily CurrentFontFamily
        {
            get { return this.currentFontFamilyProperty.Value; }
            set { this.currentFontFamilyProperty.Value = value; }
        }

        public double CurrentFontSize
        {
            get { return this.currentFontSizeProperty.Value; }
            set { this.currentFontSizeProperty.Value = value; }
        }
  
        #endregion

        #region Private Methods

        /// <summary>
        /// Turns a lambda such as x =&gt; x.CurrentRtf into the member name used for change
        /// notifications.
        /// </summary>
        private static string GetPropertyName(Expression<Func<PredefinedCommentEditorViewModel, object>> propertyExpression)
        {
            return propertyExpression.GetPropertyName();
        }

        #endregion

        #region Command Handlers

        #region OkCommand

        /// <summary>
        /// Acts as Cancel outside View mode and as Close in View mode. Answering No to the question
        /// keeps the user in the current mode and leaves the window open.
        /// </summary>
        private void OkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!ManageMode.Equals(ManageMode.View))
            {
                if (MessageBoxUtil.ShowQuestion(Resources.ChangesWillBeLostPhrase, MessageBoxButton.YesNo, null, Resources.ChangesWillBeLostTitle) == MessageBoxResult.Yes)
                {
                    // In New mode the comment was already saved to the repository when it was
                    // created, so cancelling has to delete it again from both the repository and
                    // the tree.
                    if (ManageMode.Equals(ManageMode.New))
                    {
                        DeleteComment();
                    }
                    else
                    {
                        // In Edit mode, cancelling discards the typed text by reloading the RTF
                        // still held by the stored comment; the repository is not touched.
                        currentRtfTextProperty.Value = SelectedItem.Comment.RtfText;
                    }
                    UpdateMode(ManageMode.View);
                }
                return;
            }
            // The return above means CompletionStatus is set only from View mode.
            this.completionStatusProperty.Value = true;
        }

        #endregion
       
        #region NewCommand
        
        /// <summary>
        /// Creates a comment under the selected node's type and switches straight into New mode for
        /// editing its text.
        /// </summary>
        private void NewCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var newComment = PromptForName();
            if (string.IsNullOrEmpty(newComment))
            {
                // An empty result means the dialog was cancelled or the name was left unchanged.
                return;
            }
            // The comment is saved to the repository immediately with empty RTF in the stored
            // font; cancelling later relies on DeleteComment to undo this.
            var comment = new PredefinedComment(SelectedItem.CommentType, newComment, StringUtil.CreateEmptyRtf(this.predefinedCommentFontFamilyProperty.Value, this.predefinedCommentFontSizeProperty.Value));
            if (this.repository.SaveNewComment(comment))
            {
                // The mode is set before selection changes, so the SelectedItem setter's
                // UpdateControlProperties already sees IsEditing as true.
                UpdateMode(ManageMode.New);
                ClearSelection();
                // UpdateCollection adds the child under the matching parent and marks it selected;
                // assigning SelectedItem then loads its empty RTF into the editor.
                SelectedItem = UpdateCollection(comment, true);
                UpdateControlProperties();
                UpdateFonts(true);
            }
        }

        /// <summary>
        /// Shows the naming dialog and returns the chosen name, or an empty string if the dialog
        /// was not confirmed or the name equals currentName. For example, renaming "A" and
        /// confirming "A" returns empty.
        /// </summary>
        private string PromptForName(string currentName = null)
        {
            string name;
            if (string.IsNullOrEmpty(currentName))
            {
                // Without a current name, the repository proposes the next free new-comment name
                // for the selected type; a null type falls back to the enumeration default.
                name = this.repository.GetNextNewName(SelectedItem.CommentType ?? Enumeration<PredefinedCommentType>.DefaultValue);
            }
            else
            {
                name = currentName;
            }
            var view = new CommentNameDialog();
            // A parent node has no Comment, so Guid.Empty is passed as the entity id.
            var entityId = (this.selectedItemProperty.Value.Comment != null) ? this.selectedItemProperty.Value.Comment.EntityId : Guid.Empty;
            var viewModel = new CommentNameViewModel(name, entityId, repository);
            var window = WindowBuilder.CreateWindow(Resources.CommentNamePhrase, view, viewModel, null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
            window.ResizeMode = ResizeMode.NoResize;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (window.ShowDialog() == true && !Equals(currentName, viewModel.CommentName))
            {
                return viewModel.CommentName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike Rename, Copy, Delete and Edit, New is allowed with a parent node selected, since
        /// it only needs the node's CommentType.
        /// </summary>
        private void NewCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedItem != null && ManageMode.Equals(ManageMode.View))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        
        #endregion

        #region RenameCommand
        
        private void RenameCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DoRename();
        }

        /// <summary>
        /// Renames the selected comment in the repository and in the tree, leaving the mode
        /// unchanged.
        /// </summary>
        private void DoRename()
        {
            var newName = PromptForName(this.selectedItemProperty.Value.CommentName);
            // This repeats the unchanged-name check from PromptForName, comparing against the
            // item's name.
            if (string.IsNullOrEmpty(newName)
                || newName.Equals(this.selectedItemProperty.Value.CommentName))
            {
                return;
            }
            UpdateName(newName);
            UpdateControlProperties();
        }

        private void RenameCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedItem != null && !SelectedItem.IsParent && ManageMode.Equals(ManageMode.View))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #region CopyCommand
        
        /// <summary>
        /// Duplicates the selected comment's RTF under a copy name chosen by the repository, saves
        /// it at once and stays in View mode.
        /// </summary>
        private void CopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var newName = this.repository.GetNextCopyName(SelectedItem.CommentType, SelectedItem.CommentName);
            var comment = new PredefinedComment(SelectedItem.CommentType, newName, SelectedItem.Comment.RtfText);
            if (this.repository.SaveNewComment(comment))
            {
                // If no child yet has the new comment's EntityId, UpdateCollection adds it under
                // the matching parent and selects it.
                UpdateCollection(comment, true);
            }
        }

        private void CopyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedItem != null && !SelectedItem.IsParent && ManageMode.Equals(ManageMode.View))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        
        #endregion

        #region DeleteCommand
        
        private void DeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only an explicit No aborts; any other answer goes on to delete.
            if (MessageBoxUtil.ShowQuestion($"{Resources.AreYouSureDeletePredefinedComment} '{SelectedItem.CommentName}'?", MessageBoxButton.YesNo, null, Resources.DeleteCommentTitle) == MessageBoxResult.No)
            {
                return;
            }
            DeleteComment();
        }

        private void DeleteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedItem != null && !SelectedItem.IsParent && ManageMode.Equals(ManageMode.View))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #region EditCommand
        
        /// <summary>
        /// Switches to Edit mode and copies the stored fonts into the current pair, so the editor
        /// starts from the stored font.
        /// </summary>
        private void EditCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedItem != null && !SelectedItem.IsParent)
            {
                UpdateMode(ManageMode.Edit);
                UpdateFonts(true);
                this.isEditorEnabledProperty.Value = true;
            }
            else
            {
                // Reached if the command is invoked without a comment selected; the editor is
                // disabled and the mode is left as it was.
                this.isEditorEnabledProperty.Value = false;
            }
        }

        private void EditCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedItem != null && !SelectedItem.IsParent && ManageMode.Equals(ManageMode.View))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #endregion 

        #region SaveCommand

        /// <summary>
        /// Saves the editor text, then returns to View mode and stores the current fonts, but only
        /// if the save succeeds.
        /// </summary>
        private void SaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dockPanel = sender as DockPanel;
            // The rich text box is found by position: the third child of the DockPanel, then the
            // third child of the EditControl's Grid content. Reordering those elements in the view
            // breaks these indexes and casts.
            var dockPanelChild = dockPanel?.Children[2];
            if (dockPanelChild != null)
            {
                var richTextBox = (RadRichTextBox)((Grid)dockPanelChild.FindChildByType<EditControl>().Content).Children[2];
                var provider = new RtfFormatProvider();
                // Exports the document shown in the rich text box so the save uses the displayed
                // text; if sender is not a DockPanel, CurrentRtf is saved as it stands.
                CurrentRtf = provider.Export(richTextBox.Document);
            }
            // On failure the mode stays New or Edit, so the user can correct the text or cancel.
            if (SaveChangedText())
            {
                UpdateMode(ManageMode.View);
                UpdateFonts(false);
            }
        }

        /// <summary>
        /// Save is available only in New or Edit mode.
        /// </summary>
        private void SaveCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsEditing)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Copies font values between the two pairs. True copies stored to current when editing
        /// starts; false copies current to stored after a save. Cancelling through
        /// OkCommandExecuted calls neither, so the stored pair is left as it was.
        /// </summary>
        private void UpdateFonts(bool updateCurrent)
        {
            if (updateCurrent)
            {
                this.currentFontFamilyProperty.Value = this.predefinedCommentFontFamilyProperty.Value;
                this.currentFontSizeProperty.Value = this.predefinedCommentFontSizeProperty.Value;
                return;
            }
            this.predefinedCommentFontFamilyProperty.Value = this.currentFontFamilyProperty.Value;
            this.predefinedCommentFontSizeProperty.Value = this.currentFontSizeProperty.Value;
        }

        private void UpdateMode(ManageMode mode)
        {
            this.manageModeProperty.Value = mode;
            // IsEditing is recomputed here on every mode change, before the control flags that
            // depend on it.
            this.isEditingProperty.Value = this.manageModeProperty.Value.EqualsOneOf(ManageMode.New, ManageMode.Edit);
            UpdateControlProperties();
        }
       
        /// <summary>
        /// Brings the tree in line with a comment and returns its item, or null if no parent
        /// matches its type. A child with the same EntityId and name is updated in place. One with
        /// the same EntityId but another name is replaced by a new item and the children are
        /// re-sorted. Otherwise the comment is added as a new child.
        /// </summary>
        private CommentTreeItemViewModel UpdateCollection(PredefinedComment comment, bool selectUpdatedItem = false)
        {
            var updated = false;
            CommentTreeItemViewModel selectedItem = null;
            CommentTreeItemViewModel parent = null;
            // SingleOrDefault throws if two parent nodes share a type; the constructor adds one
            // parent per type.
            var parentItem = commentCollection.SingleOrDefault(x => x.IsParent && x.CommentType.Equals(comment.CommentType));
            if (parentItem != null)
            {
                foreach (var child in parentItem.Children)
                {
                    if (child.Comment.EntityId == comment.EntityId)
                    {
                        // After an edit-and-save, for example, the name is unchanged, so only the
                        // Comment reference of the existing item is swapped.
                        if (child.CommentName.Equals(comment.Name))
                        {
                            child.Comment = comment;
                            selectedItem = child;
                        }
                        else
                        {
                            parentItem.Children.Remove(child);
                            var newItem = new CommentTreeItemViewModel(parentItem, comment);
                            parentItem.Children.Add(newItem);
                            selectedItem = newItem;
                        }
                        updated = true;
                        parent = parentItem;
                        // The loop must end here, because the branch above changed Children, and
                        // continuing to enumerate a modified collection throws
                        // InvalidOperationException.
                        break;
                    }
                }

            }
            if (!updated)
            {
                // Every parent with the comment's type receives it, and the last one added wins as
                // selectedItem.
                IEnumerable<CommentTreeItemViewModel> parents = from x in commentCollection
                                                                where x.IsParent
                                                                select x;
                foreach (var parentNode in parents)
                {
                    if (parentNode.CommentType.Equals(comment.CommentType))
                    {
                        selectedItem = parentNode.AddComment(comment);
                    }
                }
            }

            if (selectUpdatedItem && selectedItem != null)
            {
                selectedItem.IsSelected = true;
            }

            // Sorting happens only when an existing child was updated or replaced; items added
            // through AddComment are not sorted here.
            if (parent != null)
            {
                parent.SortChildren();
            }

            return selectedItem;
        }

        /// <summary>
        /// Removes the first child with the comment's EntityId from the parent of its type; if
        /// nothing matches, the tree is left unchanged.
        /// </summary>
        private void RemoveItemFromCollection(PredefinedComment comment)
        {
            var parentItem = commentCollection.SingleOrDefault(x => x.IsParent && x.CommentType.Equals(comment.CommentType));
            if (parentItem != null)
            {
                foreach (var child in parentItem.Children)
                {
                    if (child.Comment.EntityId == comment.EntityId)
                    {
                        parentItem.Children.Remove(child);
                        // Returning right after Remove avoids enumerating Children after it has
                        // changed.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Validates CurrentRtf, writes it into the selected comment, refreshes the tree and
        /// persists. It returns the repository's result, or false if validation fails or anything
        /// throws.
        /// </summary>
        private bool SaveChangedText()
        {
            try
            {
                if (!ValidateText())
                {
                    // Setting the flag false first when it is already true makes the following
                    // true assignment an actual change, so anything bound to IsTextEditFocused
                    // sees a new value and can move focus back to the editor.
                    if (isTextEditFocusedProperty.Value)
                    {
                        IsTextEditFocused = false;
                    }
                    IsTextEditFocused = true;
                    return false;
                }
                
                selectedItemProperty.Value.Comment.RtfText = currentRtfTextProperty.Value;
                UpdateCollection(selectedItemProperty.Value.Comment, true);
                // The selected item must be a comment child here, since a parent node's Comment
                // would be null.
                return repository.UpdateComment(selectedItemProperty.Value.Comment);
            }
            catch (Exception e)
            {
                // Exceptions, including any rethrown by ValidateText, are logged by stack trace
                // and turned into false, so SaveCommandExecuted stays in editing mode.
                Logger.Error(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Parses CurrentRtf with the Telerik RTF provider and rejects a document with no content,
        /// showing a warning.
        /// </summary>
        private bool ValidateText()
        {
            try
            {
                RtfFormatProvider provider = new RtfFormatProvider();
                var document = provider.Import(CurrentRtf);
                if (document.IsEmpty)
                {
                    MessageBoxUtil.ShowWarning(Resources.EmptyCommentWarningPhrase, null, Resources.EmptyCommentWarningTitle);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                // The exception is rethrown after logging; SaveChangedText catches it.
                throw;
            }
        }

        /// <summary>
        /// Sets the name on the selected item, persists the comment, then refreshes the tree
        /// without changing the selection.
        /// </summary>
        public void UpdateName(string newName)
        {
            selectedItemProperty.Value.CommentName = newName;
            this.repository.UpdateComment(selectedItemProperty.Value.Comment);
            UpdateCollection(selectedItemProperty.Value.Comment);
        }

        /// <summary>
        /// Only top-level parent nodes are visited; the IsSelected flags of child items are not
        /// changed here.
        /// </summary>
        public void ClearSelection()
        {
            foreach (var comment in commentCollection)
            {
                if (comment.IsSelected)
                {
                    comment.IsSelected = false;
                }
                
            }
        }

        /// <summary>
        /// Derives control state from the mode. In Edit, for example, the tree is disabled, the
        /// editor is enabled and focused, and the button reads Cancel. In View, the tree is
        /// enabled, the editor is disabled and the button reads Close. Close is left enabled in
        /// every mode.
        /// </summary>
        private void UpdateControlProperties()
        {
            this.isTreeEnabledProperty.Value = !IsEditing;
            this.isEditorEnabledProperty.Value = IsEditing;
            this.isTextEditFocusedProperty.Value = IsEditing;
            this.isCloseEnabledProperty.Value = true;
            this.closeCancelLabelProperty.Value = this.ManageMode.Equals(ManageMode.View) ? Resources.CloseButtonPhrase : Resources.CancelPhrase;
        }

        /// <summary>
        /// Removes the selected comment first from the repository and then from the tree; it
        /// expects a comment child to be selected, and both Delete and cancel-from-New use it.
        /// </summary>
        private void DeleteComment()
        {
            this.repository.DeleteComment(SelectedItem.Comment);
            RemoveItemFromCollection(SelectedItem.Comment);
        }

        /// <summary>
        /// Disposes the base view model, then the property factory that owns this view model's
        /// properties.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }

        #endregion
    }
}
