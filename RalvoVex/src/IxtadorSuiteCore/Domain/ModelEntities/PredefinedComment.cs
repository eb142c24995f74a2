using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// A complex data structure used to store predefined comment data.
	/// </summary>
	public partial class PredefinedComment : DomainEntity, Model.IPredefinedComment, IComparable<PredefinedComment>
	{
		/// <summary>
		/// The PredefinedComment Name Property Name.
		/// </summary>
		public static readonly string NamePropertyName = TypeUtil.GetPropertyName<PredefinedComment>(x => x.Name);

		/// <summary>
		/// The PredefinedComment Text Property Name.
		/// </summary>
		public static readonly string RtfTextPropertyName = TypeUtil.GetPropertyName<PredefinedComment>(x => x.RtfText);

		/// <summary>
		/// The Predefined Comment Element Id Name.
		/// </summary>
		public static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName<PredefinedComment>(x => x.EntityId);

		/// <summary>
		/// The PredefinedComment Type Property Name.
		/// </summary>
		public static readonly string PredefinedCommentTypePropertyName = TypeUtil.GetPropertyName<PredefinedComment>(x => x.CommentType);

		/// <summary>
		/// Maximum number of characters allowed in the predefined comment name property of a Predefined Comment.
		/// </summary>
		public static int MaxNameLength = 40;

		private Property<string> nameProperty;
		private Property<string> rtfTextProperty;
		private Property<Guid> entityIdProperty;
		private Property<PredefinedCommentType> predefinedCommentTypeProperty;
		private readonly Dictionary<string, object> initializer;
		private SuiteCorePropertyFactory<PredefinedComment> propertyFactory;

		/// <summary>
		/// Holds starting values for the properties; unset members stay Guid.Empty or null.
		/// </summary>
		private class Initializer : Model.IPredefinedComment
		{
			public Guid EntityId { get; set; }
			
			public string Name { get; set; }
			
			public string RtfText { get; set; }
			
			public PredefinedCommentType CommentType { get; set; }
		}

		/// <summary>
		/// Construct an empty PredefinedComment.
		/// </summary>
		public PredefinedComment()
		{
			initializer = new Dictionary<string, object> {{"PredefinedComment", this}};

			// CommentType starts as PredefinedCommentType.DefaultValue, which is Session; EntityId
			// stays Guid.Empty because no id is generated here.
			var initialValues = new Initializer
			{
				Name = string.Empty,
				RtfText = string.Empty,
				CommentType = PredefinedCommentType.DefaultValue,
			};

			CtorHelper(new DelegateValueChooser<Model.IPredefinedComment>(initialValues));
		}

		/// <summary>
		/// Create a new PredefinedComment with a given Name and RtfText.
		/// </summary>
		/// <param name="type">A Predefined Comment type.</param>
		/// <param name="name">The name of the predefined comment.</param>
		/// <param name="rtfText">The text of the predefined comment.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public PredefinedComment(PredefinedCommentType type, string name, string rtfText)
		{
			initializer = new Dictionary<string, object> {{"PredefinedComment", this}};

			// Plain text is converted so RtfText always holds RTF from this constructor. A fresh
			// Guid on each call keeps two comments with the same name and text distinct.
			var initialValues = new Initializer
			{
				Name = name,
				RtfText = StringUtil.IsRtfText(rtfText) ? rtfText : StringUtil.PlainTextToRtf(rtfText),
				CommentType = type,
				EntityId = Guid.NewGuid(),
			};

			CtorHelper(new DelegateValueChooser<Model.IPredefinedComment>(initialValues));
		}

		/// <summary>
		/// Create a new PredefinedComment with a given Name and RtfText.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public PredefinedComment(Model.IPredefinedComment predefinedComment)
		{
			initializer = new Dictionary<string, object> {{"PredefinedComment", this}};

			// predefinedComment must not be null. EntityId is copied, so the copy shares identity
			// with its source. RtfText is taken as-is, without the RTF conversion done above.
			var initialValues = new Initializer
			{
				Name = predefinedComment.Name,
				RtfText = predefinedComment.RtfText,
				CommentType = predefinedComment.CommentType,
				EntityId = predefinedComment.EntityId,
			};

			CtorHelper(new DelegateValueChooser<Model.IPredefinedComment>(initialValues));
		}

		/// <summary>
		/// Gets or sets the unique Predefined Comment Element Id.  
		/// </summary>
		public Guid EntityId
		{
			get { return entityIdProperty.Value; }
			// The Guid is rebuilt from its string form, which gives a value equal to the one
			// passed in.
			set { entityIdProperty.Value = new Guid(value.ToString()); }
		}

		/// <summary>
		/// Gets or sets a name for this Predefined Comment Element.
		/// </summary>
		public string Name
		{
			get { return nameProperty.Value; }
			set { nameProperty.Value = value; }
		}

		/// <summary>
		/// Predefined Comment Text.
		/// </summary>
		public string RtfText
		{
			get { return rtfTextProperty.Value; }
			set { rtfTextProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Predefined Comment Type.
		/// </summary>
		public PredefinedCommentType CommentType
		{
			get { return predefinedCommentTypeProperty.Value; }
			set { predefinedCommentTypeProperty.Value = value; }
		}

		/// <summary>
		/// Returns a flag indicating if this Predefined Comment Element has an uncommitted change.
		/// </summary>
		/// <returns>Returns a flag indicating if this Predefined Comment Element has an uncommitted change.</returns>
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
		/// Resets the has changed flag.  To this Predefined Comment Element, and all collections or child objects.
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

		#region IComparable<PredefinedComment> Members

		/// <summary>
		/// Compares the name of this object with the name of another object of the same type.
		/// </summary>
		/// <returns>
		/// A value indicating the relative order of the names.
		/// </returns>
		/// <param name="comment">An object to be compared to this object.</param>
		public int CompareTo(PredefinedComment comment)
		{
			// Culture-sensitive comparison; a null Name sorts before any string and two null Names
			// compare equal. A null comment throws NullReferenceException.
			return string.Compare(Name, comment.Name);
		}
		#endregion

		/// <summary>
		/// Dispose of any unmanaged, as well as allocated resources.
		/// </summary>
		public override void Dispose()
		{
			// The base is disposed first, then the property factory.
			base.Dispose();
			propertyFactory.Dispose();
		}
	}
}
