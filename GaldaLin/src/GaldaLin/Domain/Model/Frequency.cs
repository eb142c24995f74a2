/*
 * Wraps a single double Value in a change-tracked property, so that a frequency can be created
 * empty, copied, or read back from serialized data and written out again. All three constructors
 * go through CtorHelper, which builds the PropertyFactory and its one property from a value
 * chooser that supplies the starting Value. Serialize writes the properties, the Moniker and
 * VersionValue, and reading accepts only that same version.
 */
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Domain;

namespace ValbeLia.GaldaLin.Domain.Model
{
	public sealed class Frequency : IFrequency, ISerializable, IChanged
	{
		public Frequency()
		{
			CtorHelper(new DelegateValueChooser<IFrequency>(null));
		}

		public Frequency(Frequency other)
		{
			CtorHelper(new DelegateValueChooser<IFrequency>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
		}

		public Frequency(IObjectSource objectSource)
		{
			CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
		}

		/// <summary>
		/// The factory has to exist before CreateProperty registers Value with it. Choose takes the
		/// starting Value from the chooser's source, which is the copied Frequency or the
		/// deserialized data.
		/// </summary>
		private void CtorHelper(IValueChooser<IFrequency> initialValueChooser)
		{
			propertyFactory = new PropertyFactory<Frequency>();
			propertyFactory.CreateProperty(ValuePropertyName, out valueProperty, initialValueChooser.Choose(x => x.Value));
		}

		private static IValueChooser<IFrequency> CreateValueChooser(IObjectSource objectSource)
		{
			// Any stored version other than "1.0", older or newer, throws instead of being read.
			if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
				return new DeserializerValueChooser<Frequency>(objectSource);
			throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
		}

		public double Value
		{
			get { return valueProperty.Value; }
			set { valueProperty.Value = value; }
		}

		public bool IsChanged()
		{
			return propertyFactory.IsChanged();
		}

		public bool IsChanged(string propertyName)
		{
			return propertyFactory.IsChanged(propertyName);
		}

		public void ResetIsChanged()
		{
			propertyFactory.ResetIsChanged();
		}


		public void Serialize(ISerializer serializer)
		{
			// A null serializer makes the call return without writing anything.
			if (serializer == null) return;
			propertyFactory.Serialize(serializer);
			serializer.Name = Moniker;
			SerializableUtil.WriteVersion(serializer, VersionValue);
		}

		public const string Moniker = "Frequency";
		public const string VersionValue = "1.0";

		private Property<double> valueProperty;
		private PropertyFactory<Frequency> propertyFactory;

		public static readonly string ValuePropertyName = TypeUtil.GetPropertyName<Frequency>(x => x.Value);
	}
}
