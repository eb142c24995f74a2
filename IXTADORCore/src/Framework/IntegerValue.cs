/*
 * Holds one integer in a change-notifying property. The constructor builds that property through a
 * PropertyFactory wired to the inherited change handler, so setting Value notifies listeners under
 * ValuePropertyName.
 */
using System.ComponentModel;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;


namespace ValbeLia.IxtadorCore.Framework
{
	public class IntegerValue : NotifyPropertyChanged
	{
		/// <summary>
		/// Chains to the int constructor, so a new value starts at 0.
		/// </summary>
		public IntegerValue()
			: this(0)
		{
		}

		public IntegerValue(int value)
		{
			var propertyFactory = new PropertyFactory<IntegerValue>(new PropertyChangedEventHandler(OnPropertyChangedEvent));
			propertyFactory.CreateProperty(ValuePropertyName, out valueProperty, value);
		}

		public IntegerValue(IntegerValue other)
		{
		}

		private void CtorHelper(IValueChooser<IntegerValue> initalValueChooser)
		{
		}

		private class Initializer : IIntegerValue
		{
			public int Value { get; set; }
		}


		public int Value
		{
			get { return valueProperty.Value; }
			set { valueProperty.Value = value; }
		}

		private readonly Property<int> valueProperty;

		public static string ValuePropertyName = TypeUtil.GetPropertyName<IntegerValue>(x => x.Value);
	}
}
