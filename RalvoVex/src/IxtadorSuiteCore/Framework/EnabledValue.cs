using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Framework
{
    /// <summary>
    /// Wraps a held value with change-notifying enabled and visible flags.
    /// </summary>
    public class EnabledValue<TValue> : IxtadorCore.Framework.Property.ValueHolder<TValue>, IEnabled
    {
        public static readonly string IsEnabledPropertyName   = GetPropertyName(x => x.IsEnabled);
        /// <summary>
        /// Derived from lambdas so the names raised in change events follow property renames,
        /// spelling included.
        /// </summary>
        public static readonly string IsVisibilePropertyName = GetPropertyName(x => x.IsVisibile);
        private readonly       Property<bool> isEnabledProperty;
        private readonly       Property<bool> isVisibileProperty;
        private readonly       string         toStringFormater;

        /// <summary>
        /// A value starts enabled and visible; the format, when given, frames its text.
        /// </summary>
        public EnabledValue(TValue value, string toStringFormater) : base(value)
        {
            this.toStringFormater = toStringFormater;
            var factory = new PropertyFactory<EnabledValue<TValue>>(OnPropertyChangedEvent);
            factory.CreateProperty(IsEnabledPropertyName, out isEnabledProperty, true);
            factory.CreateProperty(IsVisibilePropertyName, out isVisibileProperty, true);
        }

        public bool IsEnabled
        {
            get { return isEnabledProperty.Value; }
            set { isEnabledProperty.Value = value; }
        }

        public bool IsVisibile
        {
            get { return isVisibileProperty.Value; }
            set { isVisibileProperty.Value = value; }
        }

        /// <summary>
        /// Exposes the formatted text as a property so it can be bound.
        /// </summary>
        public string Name
        {
            get { return ToString(); }
        }

        private static string GetPropertyName(Expression<Func<EnabledValue<TValue>, object>> propertyExpression)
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
            // With format "{0} Hz" and held text "500", this gives "500 Hz"; without a format the
            // held text is used unchanged.
            return toStringFormater != null ? string.Format(toStringFormater, base.ToString()) : base.ToString();
        }
    }
}
