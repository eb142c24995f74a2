using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// Physician entity.
	/// Physician class represents physician, which is by far the most trivial possible entity. 
	/// It only has one string property with some standard methods of NotifyPropertyChanged.
	/// </summary>
	public class Physician : NotifyPropertyChanged, IPhysician, IPrincipalCollectionValue<Physician>, ICustomSerializable, ISerializable, IChanged
	{
		/// <summary>
		/// The Name Property Name.
		/// </summary>
		public static readonly string NamePropertyName = TypeUtil.GetPropertyName<Physician>(x => x.Name);

		/// <summary>
		/// The EntityId Property Name.
		/// </summary>
		public static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName<Physician>(x => x.EntityId);

		/// <summary>
		/// Serialzer moniker that identifies a Physician object
		/// </summary>
		public new const string Moniker = @"Physician";

		/// <summary>
		/// Serialzer moniker that identifies the version number.
		/// </summary>
		public const string VersionMoniker = @"Version";

		/// <summary>
		/// Version Number.
		/// </summary>
		public const string VersionValue = @"1.0";

		private Property<string> nameProperty;
		private Property<Guid> entityIdProperty;
		private PropertyFactory<Physician> propertyFactory;

		/// <summary>
		/// Plain IPhysician holder that supplies starting values; anything not set stays Guid.Empty
		/// or null.
		/// </summary>
		private class Initializer : IPhysician
		{
			public Guid EntityId { get; set; }

			public string Name { get; set; }
		}

		/// <summary>
		/// Constructor for an instance with no Name.
		/// </summary>
		public Physician()
		{
			// EntityId starts as Guid.Empty and Name as null, so ToString returns null until Name
			// is set.
			var initializer = new Initializer();
			CtorHelper(new DelegateValueChooser<IPhysician>(initializer));
		}

		/// <summary>
		/// Constructor given an IPhyscian object will create a new flat copy of this object.
		/// </summary>
		/// <param name="other">An existing IPhysican object.</param>
		public Physician(IPhysician other)
		{
			// other must not be null; its values are copied once, and later changes to other are
			// not seen here.
			var initializer = new Initializer
			{
				EntityId = other.EntityId,
				Name = other.Name,
			};
			CtorHelper(new DelegateValueChooser<IPhysician>(initializer));
		}

		/// <summary>
		/// Construct a Physician given a source of property values.
		/// </summary>
		/// <param name="objectSource">The source of property values.</param>
		public Physician(IObjectSource objectSource)
		{
			// Starting values come from objectSource instead of an Initializer.
			CtorHelper(new DeserializerValueChooser<IPhysician>(objectSource));
		}

		/// <summary>
		/// Every constructor ends here, so the three fields are always set after construction; the
		/// factory is created first because both CreateProperty calls use it.
		/// </summary>
		private void CtorHelper(IValueChooser<IPhysician> initialValueChooser)
		{
			propertyFactory = new PropertyFactory<Physician>(OnPropertyChangedEvent);

			propertyFactory.CreateProperty(EntityIdPropertyName, out entityIdProperty,
				initialValueChooser.Choose(x => x.EntityId));

			propertyFactory.CreateProperty(NamePropertyName, out nameProperty,
				initialValueChooser.Choose(x => x.Name));
		}

		/// <summary>
		/// Delegate for physician being deleted.
		/// </summary>
		public event Action<Physician> OnDelete;

		/// <summary>
		/// Gets or sets the unique physician entityId.
		/// </summary>
		public Guid EntityId
		{
			get { return entityIdProperty.Value; }
			// The Guid is rebuilt from its string form, which gives a value equal to the one
			// passed in.
			set { entityIdProperty.Value = new Guid(value.ToString()); }
		}

		///<summary>
		/// This person's name.
		///</summary>
		public string Name
		{
			get { return nameProperty.Value; }
			set { nameProperty.Value = value; }
		}

		/// <summary>
		/// Returns a flag indicating if this Physician has an uncommitted change.
		/// </summary>
		/// <returns>Returns a flag indicating if this Physician has an uncommitted change.</returns>
		public bool IsChanged()
		{
			return propertyFactory.IsChanged();
		}

		/// <summary>
		/// Returns a flag indicating whether the indicated property has an uncommitted change, or
		/// if null or empty, if any property has an uncommitted change.
		/// </summary>
		/// <param name="propertyName">The property name to check, or null or empty to check all properties.</param>
		/// <returns>Returns a flag indicating whether the indicated property has an uncommitted change, or
		/// if null or empty, if any property has an uncommitted change.</returns>
		public bool IsChanged(string propertyName)
		{
			// A null or empty propertyName checks all properties.
			return propertyFactory.IsChanged(propertyName);
		}

		/// <summary>
		/// Resets the has changed flag of this physician.
		/// </summary>
		public void ResetIsChanged()
		{
			propertyFactory.ResetIsChanged();
		}

		/// <summary>
		/// Returns a string representation of this Physician.
		/// </summary>
		/// <returns>Returns a string representation of this Physician.</returns>
		public override string ToString()
		{
			return nameProperty.Value;
		}

		#region ISerializable Members

		/// <summary>
		/// Takes whatever actions are necessary to serialize this object.
		/// </summary>
		/// <param name="serializer">An ISerializer object that handles the serialization.</param>
		public void Serialize(ISerializer serializer)
		{
			// Writes the Moniker name, then VersionValue, then the property values.
			serializer.Name = Moniker;
			SerializableUtil.WriteVersion(serializer, VersionValue);
			propertyFactory.Serialize(serializer);
		}
		#endregion
	}
}
