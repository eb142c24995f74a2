/*
 * Extends Option with an integer Position. Its CtorHelper first runs Option's to build the name,
 * selection, label and tooltip properties, then adds Position to the same factory, so
 * serialization, change tracking and disposal cover all five.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;


namespace ValbeLia.IxtadorCore.Framework
{
	public class OrderedOption : Option, IOrderedOption
	{
		protected Property<int> positionProperty;

		/// <summary>
		/// A name-only option starts selected at position 0.
		/// </summary>
		public OrderedOption(string name) :
			this(true, name, 0)
		{
		}

		public OrderedOption(bool isSelected, string name, int sortOrder)
		{
			var helper = new InitializerHelper
												{
													IsSelected = isSelected,
													Name = name,
													Position = sortOrder
												};
			CtorHelper(new DelegateValueChooser<IOrderedOption>(helper));
		}

		public OrderedOption()
		{
			CtorHelper(new DelegateValueChooser<IOrderedOption>(null));
		}

		public OrderedOption(IOrderedOption other)
		{
			CtorHelper(new DelegateValueChooser<IOrderedOption>(other.VerifyMandatoryArgument(nameof(other))));
		}

		public OrderedOption(IObjectSource objectSource)
		{
			CtorHelper(new DeserializerValueChooser<IOrderedOption>(objectSource.VerifyMandatoryArgument(nameof(objectSource))));
		}

		public void CtorHelper(IValueChooser<IOrderedOption> initialValueChooser)
		{
			base.CtorHelper(initialValueChooser);
			// The handler named here is the inherited one, not Option's private
			// OnPropertyChangedEvent, so Position changes do not set isDirty.
			propertyFactory.CreateProperty(PositionPropertyName, out positionProperty, initialValueChooser.Choose(x => x.Position), new PropertyChangedEventHandler(OnPropertyChangedEvent));
			// Clears any change state recorded while the properties were created.
			ResetIsChanged();
		}

		private class InitializerHelper : IOrderedOption
		{
			public bool IsSelected { get; set; }
			public string Name { get; set; }
			public int Position { get; set; }
			public string Label { get; set; }
			public string ToolTip { get; set; }
		}

		public int Position
		{
			get { return positionProperty.Value; }
			set { positionProperty.Value = value; }
		}

		public const string Moniker = "OrderedOption";
		private const string VersionValue = "1.0";

		public override void Serialize(ISerializer serializer)
		{
			// Writes this class's own moniker, so the output is marked as an OrderedOption rather
			// than a plain Option.
			serializer.Name = Moniker;
			SerializableUtil.WriteVersion(serializer, VersionValue);
			propertyFactory.Serialize(serializer);
		}

		/// <summary>
		/// Consults only the factory; unlike Option, this ignores the isDirty flag.
		/// </summary>
		public override bool IsChanged()
		{
			return propertyFactory.IsChanged();
		}

		public override void ResetIsChanged()
		{
			propertyFactory.ResetIsChanged();
		}

		public static readonly string PositionPropertyName = TypeUtil.GetPropertyName<OrderedOption>(x => x.Position);
	}
}
