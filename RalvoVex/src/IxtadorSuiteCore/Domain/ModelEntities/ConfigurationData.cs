using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// A complex data structure used to store ConfigurationData entity data.
	/// </summary>
	public partial class ConfigurationData : DomainEntity, IConfigurationData, IComparable<ConfigurationData>
	{
		/// <summary>
		/// The ConfigurationData Name Property Name.
		/// </summary>
		public static readonly string NamePropertyName = TypeUtil.GetPropertyName<ConfigurationData>(x => x.Name);

		/// <summary>
		/// The ConfigurationData Text Property Name.
		/// </summary>
		public static readonly string RtfTextPropertyName = TypeUtil.GetPropertyName<ConfigurationData>(x => x.RtfText);

		/// <summary>
		/// The Configuration Data Entity Id Name.
		/// </summary>
		public static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName<ConfigurationData>(x => x.EntityId);

		/// <summary>
		/// Maximum number of characters allowed in the configuration data name property of a Configuration Data.
		/// </summary>
		public static int MaxNameLength = 40;

		private Property<string> nameProperty;
		private Property<string> rtfTextProperty;
		private Property<Guid> entityIdProperty;
		private readonly Dictionary<string, object> initializer;
		private SuiteCorePropertyFactory<ConfigurationData> propertyFactory;

		/// <summary>
		/// Holds starting values for the properties; EntityId stays Guid.Empty unless a constructor
		/// sets it.
		/// </summary>
		private class Initializer : IConfigurationData
		{
			public Guid EntityId { get; set; }
			
			public string Name { get; set; }
			
			public string RtfText { get; set; }
		}

		/// <summary>
		/// Construct an empty ConfigurationData.
		/// </summary>
		public ConfigurationData()
		{
			initializer = new Dictionary<string, object> { { "Physician", this } };

			// Name and RtfText start as empty strings rather than null; no new EntityId is
			// generated, so it stays Guid.Empty.
			var initialValues = new Initializer
			{
				Name = string.Empty,
				RtfText = string.Empty,
			};

			CtorHelper(new DelegateValueChooser<IConfigurationData>(initialValues));
		}

		/// <summary>
		/// Create a new ConfigurationData with a given Name and RtfText.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ConfigurationData(IConfigurationData predefinedComment)
		{
			initializer = new Dictionary<string, object> { { "Physician", this } };

			// predefinedComment must not be null; EntityId is copied, so the new object shares
			// identity with its source.
			var initialValues = new Initializer
			{
				Name = predefinedComment.Name,
				RtfText = predefinedComment.RtfText,
				EntityId = predefinedComment.EntityId,
			};

			CtorHelper(new DelegateValueChooser<IConfigurationData>(initialValues));
		}

		/// <summary>
		/// Gets or sets the unique Configuration Data Element Id.  
		/// </summary>
		public Guid EntityId
		{
			get { return entityIdProperty.Value; }
			// The Guid is rebuilt from its string form, which gives a value equal to the one
			// passed in.
			set { entityIdProperty.Value = new Guid(value.ToString()); }
		}

		/// <summary>
		/// Gets or sets a name for this Configuration Data Element.
		/// </summary>
		public string Name
		{
			get { return nameProperty.Value; }
			set { nameProperty.Value = value; }
		}

		/// <summary>
		/// Configuration Data Text.
		/// </summary>
		public string RtfText
		{
			get { return rtfTextProperty.Value; }
			set { rtfTextProperty.Value = value; }
		}

		/// <summary>
		/// Returns a flag indicating if this Configuration Data Element has an uncommitted change.
		/// </summary>
		/// <returns>Returns a flag indicating if this Configuration Data Element has an uncommitted change.</returns>
		public override bool IsChanged()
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
		public override bool IsChanged(string propertyName)
		{
			// A null or empty propertyName checks all properties.
			return propertyFactory.IsChanged(propertyName);
		}

		/// <summary>
		/// Resets the has changed flag.  To this Configuration Data Element, and all collections or child objects.
		/// </summary>
		public override void ResetIsChanged()
		{
			propertyFactory.ResetIsChanged();
		}

#region ISerializable Members

		/// <summary>
		/// Takes whatever actions are necessary to serialize this object.
		/// </summary>
		/// <param name="serializer">An ISerializer object that handles the serialization.</param>
		public override void Serialize(ISerializer serializer)
		{
			// The base data is written before this object's property values.
			base.Serialize(serializer);
			propertyFactory.Serialize(serializer);
		}
#endregion

#region IComparable<ConfigurationData> Members

		/// <summary>
		/// Compares the name of this object with the name of another object of the same type.
		/// </summary>
		/// <returns>
		/// A value indicating the relative order of the names.
		/// </returns>
		/// <param name="comment">An object to be compared to this object.</param>
		public int CompareTo(ConfigurationData comment)
		{
			// Culture-sensitive comparison; a null Name sorts before any string and two null Names
			// compare equal. For example "Alpha" against "beta" gives a negative result. A null
			// comment throws NullReferenceException.
			return string.Compare(Name, comment.Name);
		}
#endregion
	}
}
