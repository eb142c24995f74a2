/*
 * Holds the free-text comment for a report component and tracks whether it has been edited since
 * it was created or last reset.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class CommentsViewModel: ReportComponentViewModel
    {
        private PropertyFactory<CommentsViewModel> propertyFactory;
        private readonly Property<string> commentsProperty;

        public CommentsViewModel()
        {
            propertyFactory = new PropertyFactory<CommentsViewModel>();
            propertyFactory.CreateProperty(CommentsPropertyName, out commentsProperty);
            // Resetting right after creation marks the empty starting value as unchanged, so
            // IsChanged reports only later edits.
            propertyFactory.ResetIsChanged();
        }

        public string Comments
        {
            get => commentsProperty.Value;
            set => commentsProperty.Value = value;
        }

        private static string GetPropertyName(Expression<Func<CommentsViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// This static initializer runs before any instance is built, even though it appears after
        /// the constructor.
        /// </summary>
        private static readonly string CommentsPropertyName = GetPropertyName(x => x.Comments);
       
        public override bool IsChanged()
        {
           return commentsProperty.IsChanged();
        }

        public void ResetIsChanged()
        {
            commentsProperty.ResetIsChanged();
        }

        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            // Clears the comment text once the factory has been disposed.
            commentsProperty.Value = null;
        }
    }
}
