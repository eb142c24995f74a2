/*
 * Tree nodes for predefined comments, where a root node for each comment type holds one leaf per
 * comment in a sorted observable collection. The root constructor builds leaves from the comments,
 * sorts them by comment name and starts expanded. Leaves keep a parent reference, so expanding a
 * leaf also expands its root. AddComment adds a leaf only under a root. Dispose unhooks the
 * collection handler, disposes the children recursively and then clears them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Ixtador.Wpf;

namespace ValbeLia.IxtadorSuiteCore.Views.PredefinedComments {
	public class CommentTreeItemViewModel : ViewModel {
		public static readonly string ChildrenPropertyName = GetPropertyName(x => x.Children);
		public static readonly string IsExpandedPropertyName = GetPropertyName(x => x.IsExpanded);

		private readonly Property<SortedObservableCollection<CommentTreeItemViewModel>> childrenProperty;
		private readonly CommentTreeItemViewModel parent;
		private Property<bool> isExpandedProperty;
		private PredefinedComment comment;
		private PredefinedCommentType commentType;
		private PropertyFactory<CommentTreeItemViewModel> propertyFactory;

		/// <summary>
		/// Both public constructors chain here, so every node has its properties and its children
		/// handler set up before any child is added.
		/// </summary>
		private CommentTreeItemViewModel() {
			propertyFactory = new PropertyFactory<CommentTreeItemViewModel>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(IsExpandedPropertyName, out isExpandedProperty);
			propertyFactory.CreateProperty(ChildrenPropertyName, out childrenProperty, new SortedObservableCollection<CommentTreeItemViewModel>());
			// Any add, remove or clear on the children calls OnPropertyChanged with
			// ChildrenPropertyName.
			childrenProperty.Value.CollectionChanged += ValueOnCollectionChanged;
		}

		public CommentTreeItemViewModel(CommentTreeItemViewModel parent, PredefinedComment comment)
			: this() {
			this.parent = parent;
			this.comment = comment;
			Name = comment.Name;
			commentType = comment.CommentType;
		}

		public CommentTreeItemViewModel(PredefinedCommentType commentType, IEnumerable<PredefinedComment> comments)
			: this() {
			this.commentType = commentType;
			// A root gets its name from the enum text and has no parent, so IsParent is true for
			// it.
			Name = commentType.ToString();
			foreach (PredefinedComment c in comments) {
				Children.Add(new CommentTreeItemViewModel(this, c));
			}
			// Sorting runs once after all the adds rather than once per comment.
			SortChildren();
			isExpandedProperty.Value = true;
		}

		public bool IsExpanded {
			get {
				return isExpandedProperty.Value;
			}
			set {
				// The notification below goes to the virtual OnPropertyChanged, which does nothing
				// unless overridden.
				if (value != isExpandedProperty.Value) {
					isExpandedProperty.Value = value;
					OnPropertyChanged("IsExpanded");
				}

				// This runs even when the value did not change, and it recurses upward until it
				// reaches a node with no parent. Setting true on a leaf therefore sets its root to
				// true.
				if (isExpandedProperty.Value && parent != null) {
					parent.IsExpanded = true;
				}
			}
		}

		public SortedObservableCollection<CommentTreeItemViewModel> Children {
			get {
				return childrenProperty.Value;
			}
		}

		public CommentTreeItemViewModel Parent {
			get {
				return parent;
			}
		}

		public bool IsParent {
			get {
				return parent == null;
			}
		}

		public string CommentName {
			get {
				// Roots carry no comment, so they sort and display as an empty comment name.
				if (comment != null) {
					return comment.Name;
				}

				return string.Empty;
			}
			set {
				// Null or empty names are ignored, and Name is updated too, so the displayed text
				// follows the comment.
				if (comment != null && !string.IsNullOrEmpty(value)) {
					comment.Name = value;
					Name = comment.Name;
				}
			}
		}

		public PredefinedComment Comment {
			get {
				return comment;
			}
			set {
				// Unlike CommentName, this replaces the comment without updating Name.
				comment = value;
			}
		}

		public PredefinedCommentType CommentType {
			get {
				return commentType;
			}
		}

		private static string GetPropertyName(Expression<Func<CommentTreeItemViewModel, object>> propertyExpression) {
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		public CommentTreeItemViewModel AddComment(PredefinedComment newComment) {
			CommentTreeItemViewModel returnViewModel = null;
			// On a leaf nothing is added and null is returned, but the children are still sorted.
			if (IsParent) {
					returnViewModel = new CommentTreeItemViewModel(this, newComment);
					Children.Add(returnViewModel);
			}
			SortChildren();
			return returnViewModel;
		}

		protected virtual void OnPropertyChanged(string propertyName) {
		}

		private void ValueOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			OnPropertyChanged(ChildrenPropertyName);
		}

		public void SortChildren() {
			// With zero or one child there is nothing to order.
			if (Children.Count >= 2) {
				Children.Sort(x => x.CommentName);
			}
		}

		public override void Dispose() {
			base.Dispose();
			propertyFactory.Dispose();
			// Because the handler is unhooked first, the Clear below no longer reaches
			// ValueOnCollectionChanged.
			childrenProperty.Value.CollectionChanged -= ValueOnCollectionChanged;
			foreach (CommentTreeItemViewModel c in Children) {
				c.Dispose();
			}
			childrenProperty.Value?.Clear();
		}
	}
}
