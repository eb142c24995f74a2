/*
 * Builds Property instances, hands each back through an out parameter, subscribes one change
 * handler to it and keeps it in a single list. Every aggregate query (changed, empty, editable,
 * equality, hash, text, serialization) walks that list in creation order. Dispose detaches the
 * shared handler, disposes any disposable property and empties the list, after which the queries
 * see no properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
	/// <summary>
	/// Creates named properties, wires each to a change handler, and answers changed, empty and
	/// editable queries across all of them.
	/// </summary>
	public class PropertyFactory<TPrincipal> : IDisposable
	{
		/// <summary>
		/// Kept in creation order, which Equals, GetHashCode, ToString and Serialize all depend on.
		/// </summary>
		private readonly List<IModelProperty> properties;
		/// <summary>
		/// Null when built with the parameterless constructor; a property created then with no
		/// specific handler gets no subscription.
		/// </summary>
		protected PropertyChangedEventHandler propertyChangedEventHandler;

		/// <summary>
		/// Chains to the parameterless constructor first, so the list exists before the shared
		/// handler is stored.
		/// </summary>
		public PropertyFactory(PropertyChangedEventHandler propertyChangedEventHandler) : this()
		{
			this.propertyChangedEventHandler = propertyChangedEventHandler.VerifyMandatoryArgument(nameof(propertyChangedEventHandler));
		}

		public PropertyFactory()
		{
			properties?.Clear();
			properties = new List<IModelProperty>();
		}

		public List<IModelProperty> Properties => properties;

		public IModelProperty CreateProperty<TValue>(string propertyName, out Property<TValue> property)
		{
			property = new Property<TValue>(propertyName);
			// The returned value is the same instance as the out property, only typed as
			// IModelProperty.
			return this.PostPropertyCreation(property, null);
		}

		public IModelProperty CreateProperty<TValue>(string propertyName, out Property<TValue> property, TValue initialValue)
		{
			property = new Property<TValue>(propertyName, initialValue);
			return this.PostPropertyCreation(property, null);
		}

		public IModelProperty CreateProperty<TValue>(string propertyName, out Property<TValue> property, IConstraint<TValue> constraint, TValue initialValue)
		{
			// The Property constructor verifies the initial value first, so a violating value
			// throws ConstraintException and nothing is subscribed or added to the list.
			property = new Property<TValue>(propertyName, constraint, initialValue);
			return this.PostPropertyCreation(property, null);
		}

		public IModelProperty CreateProperty<TValue>(string propertyName, out Property<TValue> property, TValue initialValue, PropertyChangedEventHandler specificPropertyChangedEventHandler)
		{
			property = new Property<TValue>(propertyName, initialValue);
			return this.PostPropertyCreation(property, specificPropertyChangedEventHandler);
		}

		public IModelProperty CreateProperty<TValue>(string propertyName, out Property<TValue> property, Func<string, TValue> initialValue)
		{
			// The delegate is called once with the property name to produce the starting value; a
			// null delegate throws before any property is built.
			property = new Property<TValue>(propertyName, initialValue.Invoke(propertyName));
			return this.PostPropertyCreation(property, null);
		}

		public IModelProperty CreateProperty<TValue>(string propertyName, out Property<TValue> property, IConstraint<TValue> constraint, Func<string, TValue> initialValue)
		{
			property = new Property<TValue>(propertyName, constraint, initialValue.Invoke(propertyName));
			return this.PostPropertyCreation(property, null);
		}

		public IModelProperty CreateProperty<TValue>(string propertyName, out Property<TValue> property, Func<string, TValue> initialValue, PropertyChangedEventHandler specificPropertyChangedEventHandler)
		{
			property = new Property<TValue>(propertyName, initialValue.Invoke(propertyName));
			return this.PostPropertyCreation(property, specificPropertyChangedEventHandler);
		}

		protected Property<TValue> PostPropertyCreation<TValue>(Property<TValue> property, PropertyChangedEventHandler specificPropertyChangedEventHandler)
		{
			// A specific handler replaces the shared one; the property never gets both.
			property.PropertyChanged += specificPropertyChangedEventHandler ?? propertyChangedEventHandler;
			properties.Add(property);
			return property;
		}

		public virtual bool IsChanged()
		{
			// Stops at the first changed property; a property holding IChanged elements also
			// counts changes inside them.
			return properties.Any(property => property.IsChanged());
		}

		public virtual void ResetIsChanged()
		{
			properties.ForEach(property =>
			{
				property.ResetIsChanged();
			});
		}

		public virtual bool IsChanged(string propertyName)
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				return false;
			}

			// Find returns the first match, so with duplicate names only the earliest property is
			// asked.
			var modelProperty = properties.Find(x=> x.Name == propertyName);

			// An unknown name answers false, as does a null or empty one.
			return modelProperty?.IsChanged() == true;
		}

		public virtual bool IsEmpty()
		{
			// True for an empty list of properties.
			return properties.All(modelProperty => modelProperty.IsEmpty);
		}

		public void SetAllPropertiesIsEditable(bool isEditable)
		{
			properties.ForEach(property =>
			{
				// Once false, each Property ignores Value writes until editable again, though
				// Property.Refresh still gets through.
				property.IsEditable = isEditable;
			});
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var that = obj as PropertyFactory<TPrincipal>;
			// Equal when both hold equal properties in the same order.
			return that != null && properties.SequenceEqual(that.properties);
		}

		public override int GetHashCode()
		{
			// Hashed over the same ordered elements that Equals compares with SequenceEqual, so
			// equal factories give equal hashes.
			object[] objects = properties.ToArray();
			return ObjectUtil.CalculateHashCode(objects);
		}

		public override string ToString()
		{
			return ListUtil.ToDelimitedString(properties, ",");
		}

		public void Serialize(ISerializer serializer)
		{
			if (serializer == null)
			{
				return;
			}

			// Each property writes its own name and value, in creation order.
			foreach (var p in properties)
			{
				p.Serialize(serializer);
			}
		}

		/// <summary>
		/// Removes only the shared handler; specific handlers passed at creation stay attached.
		/// </summary>
		public virtual void Dispose()
		{
			properties.ForEach(p =>
				{
					if (propertyChangedEventHandler != null)
					{
						p.PropertyChanged -= propertyChangedEventHandler;
					}

					if (p is IDisposable disposable)
					{
						disposable.Dispose();
					}
				});
			// After this IsChanged answers false and IsEmpty answers true, since the list is
			// empty.
			properties.Clear();
		}
	}
}
