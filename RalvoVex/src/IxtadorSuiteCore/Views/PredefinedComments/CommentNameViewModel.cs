/*
 * View model for a dialog that edits the name of a predefined comment, reporting the outcome
 * through CompletionStatus. The static constructor builds the property-name keys and the routed Ok
 * and Cancel commands, and each instance creates its backing properties under those keys and binds
 * both commands. Cancel sets CompletionStatus to false. Ok sets it to true only once the name
 * passes a length check and a repository duplicate check. A failed check shows a warning and
 * leaves the status as it was.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Repositories;
using Ixtador.Wpf.Services;

namespace ValbeLia.IxtadorSuiteCore.Views.PredefinedComments {
	public class CommentNameViewModel : ViewModel {
		private static readonly Type ClassType;
		public static readonly string CommentNamePropertyName;
		public static readonly string CompletionStatusPropertyName;

		public static readonly RoutedUICommand OkCommand;
		public static readonly RoutedUICommand CancelCommand;
		private readonly Property<string> commentNameProperty;
		private readonly Property<bool?> completionStatusProperty;
		private readonly PredefinedCommentRepository repository;
		private readonly Guid commentId; 
		private PropertyFactory<CommentNameViewModel> propertyFactory;

		static CommentNameViewModel() {
			ClassType = typeof(CommentNameViewModel);
			// The names come from lambdas once per type, so a property rename stays in step with
			// the keys that the constructor passes to CreateProperty.
			CommentNamePropertyName = GetPropertyName(x => x.CommentName);
			CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

			OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
			CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
		}

		public CommentNameViewModel(string commentName, Guid commentId, PredefinedCommentRepository repository) {
			this.repository = repository;
			this.commentId = commentId;
			propertyFactory = new PropertyFactory<CommentNameViewModel>(OnPropertyChangedEvent);
			// The name property starts from the given name, while the completion status gets no
			// initial value.
			propertyFactory.CreateProperty(CommentNamePropertyName, out commentNameProperty, commentName);
			propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

			// Both can-execute handlers always allow their command, so the checks live in the
			// executed handlers instead.
			RegisterClassCommandBinding(ClassType, OkCommand, OkCommandExecuted, OkCommandCanExecute);
			RegisterClassCommandBinding(ClassType, CancelCommand, CancelCommandExecuted, CancelCommandCanExecute);
		}

		private void CancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}

		private void CancelCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
			completionStatusProperty.Value = false;
		}

		private void OkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}

		private void OkCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
			// The length check runs first, so a name longer than MaxNameLength only gets the
			// too-long warning and the repository is never queried.
			if (commentNameProperty.Value.Length > PredefinedComment.MaxNameLength) {
				MessageBoxUtil.ShowWarning(Resources.PredefinedCommentNameTooLong, null, Resources.InvalidNameCaption);
			}
			else if (repository.DuplicateNameExists(commentNameProperty.Value, commentId)) {
				MessageBoxUtil.ShowWarning(Resources.DuplicateCommentNamePhrase, null, Resources.DuplicateNameTitle);
			}
			else {
				completionStatusProperty.Value = true;
			}
		}
		public string CommentName {
			get {
				return commentNameProperty.Value;
			}
			set {
				commentNameProperty.Value = value;
			}
		}

		/// <summary>
		/// There is no setter, so only the two command handlers change this value.
		/// </summary>
		public bool? CompletionStatus {
			get {
				return completionStatusProperty.Value;
			}
		}

		private static string GetPropertyName(Expression<Func<CommentNameViewModel, object>> propertyExpression) {
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		public override void Dispose() {
			base.Dispose();
			// The factory is disposed after the base, and it holds OnPropertyChangedEvent as its
			// change callback.
			propertyFactory.Dispose();
		}
	}
}
