/*
 * A named, editable value that can check each new value against an optional constraint and tracks
 * whether it has changed since the last reset. Value-change notifications from the base are
 * renamed to the property's own name and set the changed flag. IsChanged and ResetIsChanged also
 * reach into a value that is a sequence of IChanged elements.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
	public class Property<TValue> : EditableValueHolder<TValue>, IModelProperty, IEmpty, IConstraint<TValue>
	{
		private readonly PropertyChangedEventArgs propertyNameChangedEventArgs;
		private readonly IConstraint<TValue> constraint;

		protected bool isChanged;

		public Property(string propertyName, TValue initialValue = default(TValue)) : base(propertyName, initialValue, true)
		{
			propertyNameChangedEventArgs = new PropertyChangedEventArgs(propertyName.VerifyMandatoryArgument("propertyName"));
			isChanged = false;
		}

		/// <summary>
		/// The initial value is checked before the base is built; ConstraintUtil.Verify throws
		/// ConstraintException on any reported violation and returns the value unchanged when the
		/// constraint is null.
		/// </summary>
		public Property(string propertyName, IConstraint<TValue> constraint, TValue initialValue = default(TValue))
			: this(propertyName, ConstraintUtil.Verify(constraint, initialValue))
		{
			this.constraint = constraint;
		}

		public string Name => propertyNameChangedEventArgs.PropertyName;

		public bool IsEmpty => Equals(base.Value, default(TValue));

		public override TValue Value
		{
			get => base.Value;
			set
			{
				if (!IsEditable)
				{
					return;
				}

				base.Value = ConstraintUtil.Verify(constraint, value);
			}
		}

		public bool IsChanged()
		{
			if (isChanged)
			{
				return true;
			}

			// A collection value counts as changed when any non-null element reports a change,
			// even if the collection itself was never replaced.
			if (Value is IEnumerable<IChanged> enumerable)
			{
				return enumerable
					.Where(element => element != null)
					.Any(element => element.IsChanged());
			}

			return false;
		}

		public void ResetIsChanged()
		{
			isChanged = false;

			if (!(Value is IEnumerable<IChanged> enumerable))
			{
				return;
			}

			foreach (var element in enumerable.Where(element => element != null))
			{
				element.ResetIsChanged();
			}
		}

		public override string ToString()
		{
			return Name + " = " + base.ToString();
		}

		public virtual void Serialize(ISerializer serializer)
		{
			if (serializer == null)
			{
				return;
			}

			serializer.WriteValue(Name, Value);
		}

		public void Refresh(TValue value)
		{
			// Editing is switched on only for this write and restored in finally, even when the
			// constraint throws.
			var isEditable = IsEditable;
			try
			{
				if (!isEditable)
				{
					IsEditable = true;
				}

				Value = value;
			}
			finally
			{
				if (!isEditable)
				{
					IsEditable = false;
				}
			}
		}

		public IEnumerable<Violation> Verify(TValue value)
		{
			return constraint?.Verify(value);
		}

		protected override void RaisePropertyChangedEvent(PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// E.g. a Property named "Age" turns a "Value" notification into "Age" and marks itself
			// changed.
			if (ValuePropertyName == propertyChangedEventArgs.PropertyName)
			{
				isChanged = true;
				base.RaisePropertyChangedEvent(propertyNameChangedEventArgs);
				return;
			}

			base.RaisePropertyChangedEvent(propertyChangedEventArgs);
		}
	}
}
