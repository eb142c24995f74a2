/*
 * Holds one change-tracked Comments value for a session, kept in a PropertyFactory that reports
 * edits through OnPropertyChangedEvent. Each constructor picks where the starting value comes from
 * (a chooser built with no source, another SessionInfo to copy from, or an object source to
 * deserialize from) and hands it to CtorHelper, which registers the property under
 * CommentsPropertyName. Change tracking, equality, hashing, serialization, state snapshots and
 * disposal all go straight to that one factory, so two instances are equal exactly when their
 * factories compare equal.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    public abstract class SessionInfo : NotifyPropertyChanged, ISessionInfo
    {
        /// <summary>
        /// Taken from the lambda once per type, so the registered name follows the Comments
        /// property if it is renamed.
        /// </summary>
        public static readonly string CommentsPropertyName = GetPropertyName(x => x.Comments);

        private PropertyFactory<SessionInfo> propertyFactory;
        private Property<string> commentsProperty;

        public abstract bool IsSameKind(IKind other);

        protected SessionInfo() { CtorHelper(new DelegateValueChooser<SessionInfo>(null)); }

        protected SessionInfo(SessionInfo other)
        {
            CtorHelper(new DelegateValueChooser<SessionInfo>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        protected SessionInfo(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<SessionInfo>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<SessionInfo> initialValueChooser)
        {
            // The factory has to exist before CreateProperty runs, because the property is made by
            // and registered with it.
            propertyFactory = new PropertyFactory<SessionInfo>(OnPropertyChangedEvent);
            // The chooser reads Comments from its source through the lambda, and that value seeds
            // the new property.
            propertyFactory.CreateProperty(CommentsPropertyName, out commentsProperty, initialValueChooser.Choose(x => x.Comments));
        }

        public string Comments
        {
            get { return commentsProperty.Value; }
            set { commentsProperty.Value = value; }
        }

        private static string GetPropertyName(Expression<Func<SessionInfo, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public bool IsChanged() { return propertyFactory.IsChanged(); }
        public bool IsChanged(string propertyName) { return propertyFactory.IsChanged(propertyName); }
        public void ResetIsChanged() { propertyFactory.ResetIsChanged(); }

        public virtual void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored rather than treated as an error.
            if (serializer == null) return;
            propertyFactory.Serialize(serializer);
        }
        public override bool Equals(object obj)
        {
            // Reference identity skips the factory comparison. Null or any object that is not a
            // SessionInfo gives false.
            if (this == obj) return true;
            var that = obj as SessionInfo;
            return that != null && propertyFactory.Equals(that.propertyFactory);
        }

        /// <summary>
        /// Hashing uses the same factory state that Equals compares.
        /// </summary>
        public override int GetHashCode() { return propertyFactory.GetHashCode(); }

        public virtual string CreateStateSnapshot()
        {
            return propertyFactory.ToString();
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
        }
    }
}
