using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Framework
{
    /// <summary>
    /// Wraps a held value with a change-notifying visibility flag; ToString can pass the held
    /// value's text through a format string.
    /// </summary>
    public class VisibilityValue<TValue> : ValueHolder<TValue>
    {
        /// <summary>
        /// Taken from a lambda rather than a literal so the notified name follows a rename of
        /// IsVisible.
        /// </summary>
        public static readonly string IsVisiblePropertyName = GetPropertyName(x => x.IsVisible);
        private readonly Property<bool> isVisibleProperty;
        private readonly string         toStringFormater;

        /// <summary>
        /// A value starts visible; the format, when given, frames its text.
        /// </summary>
        public VisibilityValue(TValue value, string toStringFormater) : base(value)
        {
            this.toStringFormater = toStringFormater;
            new PropertyFactory<VisibilityValue<TValue>>(OnPropertyChangedEvent).CreateProperty(IsVisiblePropertyName, out isVisibleProperty, true);
        }

        public bool IsVisible
        {
            get { return isVisibleProperty.Value; }
            set { isVisibleProperty.Value = value; }
        }
        private static string GetPropertyName(Expression<Func<VisibilityValue<TValue>, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }


        /// <summary>
        ///     Returns a string representation of the object by calling ToString on the object it held.
        /// </summary>
        /// <returns>
        ///     A string representation of the object that this holds.
        /// </returns>
        public override string ToString()
        {
            // With format "{0} dB" and held text "40", this gives "40 dB"; without a format the
            // held text is used unchanged.
            return toStringFormater != null ? string.Format(toStringFormater, base.ToString()) : base.ToString();
        }
    }
}
