/*
 * Stores a single value and raises a "Value" property change whenever a different value is
 * assigned; equality and hashing follow the held value, and ToString gives a short debug
 * description.
 */
using System.Collections;
using System.ComponentModel;
using System.Xml.Linq;

namespace ValbeLia.IxtadorCore.Framework.Property
{
	public class ValueHolder<TValue> : NotifyPropertyChanged, IValueHolder<TValue>
	{
		public const string ValuePropertyName = "Value";
		private static readonly PropertyChangedEventArgs ValuePropertyChangedEventArgs = new PropertyChangedEventArgs(ValuePropertyName);

		private TValue value;
		private const string containingFormat = "A {0} containing {1} element(s).";

		public ValueHolder(TValue initialValue) : this(null, initialValue)
		{
		}

		public ValueHolder(string alias, TValue initialValue)
		{
			this.value = initialValue;
		}

		public virtual TValue Value
		{
			get => value;
			set
			{
				// object.Equals handles nulls and defers to the value's own Equals, so assigning
				// an equal value raises nothing.
				if (Equals(this.value, value))
				{
					return;
				}

				this.value = value;
				RaisePropertyChangedEvent(ValuePropertyChangedEventArgs);
			}
		}

		private static string ToDebugString(TValue value)
		{
			if (value is ICollection collection)
			{
				// E.g. a List<int> of three items gives "A List`1 containing 3 element(s).", since
				// Type.Name keeps the generic arity suffix.
				return string.Format(containingFormat, value.GetType().Name, collection.Count);
			}

			if (value is XElement element)
			{
				var xelement = element;
				return string.Format("An XElement with Name '{0}'.", xelement.Name);
			}

			return value != null ? value.ToString() : "<null>";
		}

		public override string ToString()
		{
			return ToDebugString(value);
		}

		public override int GetHashCode()
		{
			// A null value hashes to 0, so holders that are equal by Equals hash alike.
			return value != null ? value.GetHashCode() : 0;
		}

		public override bool Equals(object obj)
		{
			var that = obj as ValueHolder<TValue>;
			if (that == null)
			{
				return false;
			}

			// Any ValueHolder<TValue>, including a subclass, is equal when the held values are
			// equal.
			return (this == that) || Equals(this.value, that.value);
		}
	}
}
