/*
 * A view model for a dialog that edits comment text. It holds the text, font settings, a comment
 * type and a list of predefined comments read from a file-backed repository, and it reports how
 * the dialog closed through a nullable completion status. The constructor binds the Ok and Cancel
 * commands, creates change-notifying properties through a property factory, sets the comment type
 * and then loads the predefined comments. Ok stores the rich text box document as RTF in Text
 * before setting the status to true, and Cancel sets it to false. Reloading swaps in a new list
 * only when the repository content differs, and the old items are disposed.
 */
namespace ValbeLia.IxtadorSuiteCore.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Controls;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Repositories;
    using ValbeLia.IxtadorSuiteCore.Util;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Documents.FormatProviders.Rtf;
    using Telerik.Windows.Documents.Model;
    using ValbeLia.IxtadorCore.Repositories;

    /// <summary>
    /// TextViewEditorViewModel - ViewModel for TextEditor
    /// </summary>
    public class TextViewEditorViewModel : ViewModel
    {
        /// <summary>
        /// CompletionStatusPropertyName
        /// </summary>
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

        /// <summary>
        /// CompletionStatus Property
        /// </summary>
        private readonly Property<bool?> completionStatusProperty;

        /// <summary>
        /// TextPropertyName
        /// </summary>
        public static readonly string TextPropertyName = TypeUtil.GetPropertyName<TextViewEditorViewModel>(x => x.Text);

        /// <summary>
        /// Text Property
        /// </summary>
        private readonly Property<string> textProperty;

        /// <summary>
        /// SelectedCommentPropertyName
        /// </summary>
        public static readonly string SelectedCommentPropertyName = GetPropertyName(x => x.SelectedComment);

        /// <summary>
        /// SelectedComment Property
        /// </summary>
        private readonly Property<PredefinedComment> selectedCommentProperty;

        /// <summary>
        /// FontSizePropertyName
        /// </summary>
        public static readonly string FontSizePropertyName = GetPropertyName(x => x.CommentsFontSize);

        /// <summary>
        /// FontSize Property
        /// </summary>
        private readonly Property<double> fontSizeProperty;

        /// <summary>
        /// FontFamilyPropertyName
        /// </summary>
        public static readonly string FontFamilyPropertyName = GetPropertyName(x => x.CommentsFontFamily);

        /// <summary>
        /// FontFamily Property
        /// </summary>
        private readonly Property<FontFamily> fontFamilyProperty;
        
        /// <summary>
        /// CommentTypePropertyName
        /// </summary>
        public static readonly string CommentTypePropertyName = GetPropertyName(x => x.CommentType);

        /// <summary>
        /// CommentType Property
        /// </summary>
        private readonly Property<PredefinedCommentType> commentTypeProperty;

        // Class type used for routed events.
        private static readonly Type ClassType = typeof(TextViewEditorViewModel);

        // Command routed to the class.
        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
        public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");

        /// <summary>
        /// Null until LoadPredefinedComments first runs; its items are disposed when the list is
        /// replaced and in Dispose.
        /// </summary>
        private List<PredefinedComment> predefinedComments;

        /// <summary>
        /// Stays null when no type is given; LoadPredefinedComments uses it to choose between the
        /// unfiltered and the type-filtered repository call.
        /// </summary>
        private readonly PredefinedCommentType currentCommentType;

        /// <summary>
        /// PropertyFactory
        /// </summary>
        private PropertyFactory<TextViewEditorViewModel> propertyFactory;

        /// <summary>
        /// TextViewEditorViewModel
        /// </summary>
        public TextViewEditorViewModel() : this(null, null)
        {
        }

        /// <summary>
        /// TextViewEditorViewModel
        /// </summary>
        /// <param name="type"></param>
        public TextViewEditorViewModel(PredefinedCommentType type) : this(null, type)
        {
        }

        /// <summary>
        /// TextViewEditorViewModel
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="type">type</param>
        public TextViewEditorViewModel(string text, PredefinedCommentType type)
        {
            // Registers handlers for the Ok and Cancel routed commands against this class type.
            RegisterClassCommandBinding(ClassType, CancelCommand, this.CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, this.OkExecuted);
            // The factory is given OnPropertyChangedEvent, so each property created below raises
            // change notifications through this view model.
            propertyFactory = new PropertyFactory<TextViewEditorViewModel>(this.OnPropertyChangedEvent);
            propertyFactory.CreateProperty<bool?>(CompletionStatusPropertyName, out completionStatusProperty);
            // Text starts as the constructor's text, which is null for the parameterless and
            // type-only constructors.
            propertyFactory.CreateProperty<string>(TextPropertyName, out textProperty, text);
            propertyFactory.CreateProperty<PredefinedComment>(SelectedCommentPropertyName, out selectedCommentProperty);
            // Defaults are a font size of 10 and the Verdana family.
            propertyFactory.CreateProperty(FontSizePropertyName, out fontSizeProperty, 10.0);
            propertyFactory.CreateProperty(FontFamilyPropertyName, out fontFamilyProperty, new FontFamily("Verdana"));
            textProperty.Value = text;
            // The CommentType property has to exist before the type checks below, because the
            // CommentType setter writes through commentTypeProperty.
            propertyFactory.CreateProperty<PredefinedCommentType>(CommentTypePropertyName, out commentTypeProperty);
            // A null type leaves CommentType unset and currentCommentType null, so every comment
            // is loaded. Only Clinical and Session are copied into CommentType, but any non-null
            // type still becomes currentCommentType and filters the load.
            if (type != null)
            {
                if (type.Equals(PredefinedCommentType.Clinical))
                {
                    CommentType = PredefinedCommentType.Clinical;
                }

                if (type.Equals(PredefinedCommentType.Session))
                {
                    CommentType = PredefinedCommentType.Session;
                }

                currentCommentType = type;
            }

            // Loading comes last because it reads currentCommentType and assigns SelectedComment,
            // and both must already be set up.
            LoadPredefinedComments();
        }

        /// <summary>
        /// Gets CompletionStatus.
        /// </summary>
        public bool? CompletionStatus
        {
            // Read-only. Only the command handlers change it: null while the dialog is open, false
            // after Cancel and true after Ok.
            get { return completionStatusProperty.Value; }
        }

        /// <summary>
        /// Gets or sets Text.
        /// </summary>
        public string Text
        {
            get { return textProperty.Value; }
            set { textProperty.Value = value; }
        }

        /// <summary>
        /// Gets or set of the property CommentsFontSize, which stores the font size of session and clinical comments 
        /// for the application instance.
        /// </summary>
        public double CommentsFontSize
        {
            get { return fontSizeProperty.Value; }
            set { fontSizeProperty.Value = value; }
        }

        /// <summary>
        /// Gets or Sets of the property CommentsFontFamily, which stores the font family of session and clinical comments 
        /// for the application instance.
        /// </summary>
        public FontFamily CommentsFontFamily
        {
            get { return fontFamilyProperty.Value; }
            set { fontFamilyProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the load predefined.
        /// </summary>
        public List<PredefinedComment> PredefinedComments
        {
            get { return predefinedComments; }
            set { predefinedComments = value; }
        }

        /// <summary>
        /// Gets or sets PredefinedComment.
        /// </summary>
        public PredefinedComment SelectedComment
        {
            get { return selectedCommentProperty.Value; }
            set { selectedCommentProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets CommentType.
        /// </summary>
        public PredefinedCommentType CommentType
        {
            get { return commentTypeProperty.Value; }
            set { commentTypeProperty.Value = value; }
        }

        /// <summary>
        /// The get property name.
        /// </summary>
        /// <param name="propertyExpression">
        /// The property expression.
        /// </param>
        /// <returns>
        /// The System.String.
        /// </returns>
        private static string GetPropertyName(Expression<Func<TextViewEditorViewModel, object>> propertyExpression)
        {
            // Wraps TypeUtil.GetPropertyName with this class as the lambda's input type, so the
            // static name fields can be written as x => x.Text.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// CancelExecuted
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Text is left as it was, and the CompletionStatus change notification is raised
            // explicitly after the value is set.
            completionStatusProperty.Value = false;
            this.RaisePropertyChangedEvent(CompletionStatusPropertyName);
        }

        /// <summary>
        /// OkExecuted
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Text is read back only when the sender is a Grid; otherwise Text keeps its earlier
            // value and the status still becomes true.
            if (sender is Grid grid)
            {
                // Expects the grid's first child to be an EditControl whose content is a Grid with
                // the RadRichTextBox as its third child; any other layout throws a cast or index
                // exception here.
                RadRichTextBox richText = (RadRichTextBox)((Grid)((EditControl)grid.Children[0]).Content).Children[2];
                // Text receives the whole document as an RTF string, not plain text.
                string text = new RtfFormatProvider().Export(richText.Document);
                Text = text;
            }

            completionStatusProperty.Value = true;
            this.RaisePropertyChangedEvent(CompletionStatusPropertyName);
        }

        public void LoadPredefinedComments()
        {
            // A new repository is built on every load, reading from the configured file path
            // through a crypto text reader/writer factory.
            PredefinedCommentRepository repo = new PredefinedCommentRepository(ConfigurationUtil.PredefinedCommentRepositoryFilePath, new CryptoTextReaderWriterFactory());
            List<PredefinedComment> pCommentsList;
            // The null-conditional ToList keeps a null repository result as null, and the
            // comparison below treats that as a change.
            if (currentCommentType == null)
            {
                pCommentsList = repo.GetPredefinedCommentList()?.ToList();
            }
            else
            {
                pCommentsList = repo.GetPredefinedCommentList(currentCommentType)?.ToList();
            }

            // When the fetched list matches the current one, the existing items are kept and only
            // the sort and selection below run.
            if (NeedToUpdatePredefinedComments(pCommentsList))
            {
                // The old items are disposed before their list is dropped.
                PredefinedComments?.ForEach(c => c.Dispose());
                PredefinedComments?.Clear();
                PredefinedComments = null;
                // A null or empty fetch becomes an empty list, so PredefinedComments is never null
                // after this block and the Count check below cannot fail on null.
                if (pCommentsList != null && (pCommentsList.Count > 0))
                {
                    PredefinedComments = new List<PredefinedComment>(pCommentsList);
                }
                else
                {
                    PredefinedComments = new List<PredefinedComment>();
                }
            }

            // Sorting uses PredefinedComment's own ordering and the first item becomes the
            // selection. With an empty list, SelectedComment keeps its previous value.
            if (this.PredefinedComments.Count > 0)
            {
                this.PredefinedComments.Sort();
                this.SelectedComment = this.PredefinedComments[0];
            }
        }

        /// <summary>
        /// Returns true when the fetched list differs from the current one in size or in any item's
        /// type, name or RTF text.
        /// </summary>
        private bool NeedToUpdatePredefinedComments(List<PredefinedComment> pCommentsList)
        {
            bool retValue = false;
            // The first load always counts as a change.
            if (PredefinedComments == null)
            {
                return true;
            }

            // With a null fetch, Count is null and never equals the current count. For example, a
            // current count of 3 against a null fetch returns true.
            if (pCommentsList?.Count != predefinedComments.Count)
            {
                return true;
            }

            // Both lists are sorted in place so that items pair up by position; this also reorders
            // the current list itself. For example, two lists with the same names where one
            // RtfText differs return true at that index.
            pCommentsList.Sort();
            predefinedComments.Sort();
            for (int count = 0; count < pCommentsList.Count; count++)
            {
                if (!pCommentsList[count].CommentType.Equals(predefinedComments[count].CommentType) ||
                    !pCommentsList[count].Name.Equals(predefinedComments[count].Name) ||
                    !pCommentsList[count].RtfText.Equals(predefinedComments[count].RtfText))
                {
                    retValue = true;
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            // The base class is disposed first, then the property factory, then each predefined
            // comment. The list is non-null here because the constructor always loads it.
            base.Dispose();
            this.propertyFactory.Dispose();
            this.predefinedComments.ForEach(c => c.Dispose());
            this.predefinedComments.Clear();
        }
    }
}
