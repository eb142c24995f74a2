/*
 * A hearing test entity holding one Stenger value through a property factory that handles its
 * emptiness, change tracking, equality, hashing and serialization. All three constructors go
 * through CtorHelper, which takes the initial value from a null instance, from another instance
 * being copied, or from a deserialized object source whose version must match exactly. Most
 * overrides combine the base Audiometry result with the factory's result, so inherited state and
 * this type's property are treated together.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
	public partial class StengerTest : Audiometry, IStengerTest
	{
		#region Fields

		/// <summary>
		/// Taken from the expression so the key stays in step with the Stenger property.
		/// </summary>
		public static readonly string StengerPropertyName = GetPropertyName(x => x.Stenger);

		public const string Moniker = "Stenger";
		/// <summary>
		/// Written on serialize and required verbatim on read.
		/// </summary>
		private const string VersionValue = "1.1";

		private PropertyFactory<StengerTest> propertyFactory;
		private Property<Stenger> stengerProperty;

		#endregion Fields
		#region Constructors

		public StengerTest()
		{
			CtorHelper(new DelegateValueChooser<StengerTest>((StengerTest)null));
		}

		public StengerTest(StengerTest other) : base(other)
		{
			CtorHelper(new DelegateValueChooser<StengerTest>(other.VerifyMandatoryArgument("other")));
		}

		public StengerTest(IObjectSource objectSource) : base(objectSource)
		{
			CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")));
		}

		/// <summary>
		/// Every constructor must call this, since every other member relies on the factory and
		/// property it creates; passing OnPropertyChangedEvent makes changes to Stenger raise
		/// change notifications.
		/// </summary>
		private void CtorHelper(IValueChooser<StengerTest> initialValueChooser)
		{
			propertyFactory = new PropertyFactory<StengerTest>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(StengerPropertyName, out stengerProperty, initialValueChooser.Choose(x => x.Stenger));
		}

		#endregion Constructors
		#region Properties

		public Stenger Stenger
		{
			get { return stengerProperty.Value; }
			set { stengerProperty.Value = value; }
		}

		public override bool IsEmpty
		{
			get { return propertyFactory.IsEmpty(); }
		}

		/// <summary>
		/// Gets the type of hearing test.
		/// </summary>
		/// <value>The type of the test.</value>
		public override TestType TestType
		{
			get { return TestType.Stenger; }
		}

		#endregion Properties
		#region Methods

		private static string GetPropertyName(Expression<Func<StengerTest, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		private static DeserializerValueChooser<StengerTest> CreateValueChooser(IObjectSource objectSource)
		{
			// The version is read before the chooser is built, so a mismatched source fails before
			// any value is taken.
			string version = objectSource.ReadVersion();

			// Exact string comparison: any value other than "1.1", not only a newer one, throws.
			if (version != VersionValue)
			{
				throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.StengerTestPhrase);
			}

			return new DeserializerValueChooser<StengerTest>(objectSource);
		}

		/// <summary>
		/// True for every StengerTest regardless of its values.
		/// </summary>
		public override bool IsSameKind(IKind other)
		{
			return other is StengerTest;
		}

		public override string TestDescription
		{
			get { return Resources.StengerTestPhrase; }
		}

		public override ITest Clone()
		{
			return new StengerTest(this);
		}

		public override void Serialize(ISerializer serializer)
		{
			if (serializer == null) { return; }

			// Base fields come first, then this property, then the name and version.
			base.Serialize(serializer);
			propertyFactory.Serialize(serializer);
			serializer.Name = Moniker;
			serializer.WriteVersion(VersionValue);
		}

		public override bool Equals(object obj)
		{
			if (this == obj) { return true; }

			StengerTest other = obj as StengerTest;

			// Requires the same type, equal base state and equal property values.
			return other != null && base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
		}

		public override string ToString()
		{
			return string.Format(@"{0}: Id = {1}", typeof(StengerTest).Name, EntityId);
		}

		public override string CreateStateSnapshot()
		{
			return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
		}

		public override int GetHashCode()
		{
			return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
		}

		public override bool IsChanged()
		{
			// Changed if either the inherited state or the Stenger property changed.
			return base.IsChanged() || propertyFactory.IsChanged();
		}

		public override bool IsChanged(string propertyName)
		{
			return base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
		}

		public override void ResetIsChanged()
		{
			base.ResetIsChanged();
			// Both layers are reset so neither reports old changes.
			propertyFactory.ResetIsChanged();
		}

		public override void Dispose()
		{
			base.Dispose();
			// The factory is disposed after the base.
			propertyFactory.Dispose();
		}

		#endregion Methods
	}
}
