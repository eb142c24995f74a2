/*
 * Models a named, selectable option with a label and a tooltip, each held in a Property created by
 * one PropertyFactory. Every constructor funnels into CtorHelper, which takes initial values from
 * a value chooser: either a DelegateValueChooser over an in-memory IOption or a
 * DeserializerValueChooser over a serialized source. Property changes pass through
 * OnPropertyChangedEvent, which marks the option dirty before forwarding the event. IsChanged and
 * ResetIsChanged track both that flag and the factory's own state. Equality and hashing rest on
 * Name alone.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;


namespace ValbeLia.IxtadorCore.Framework
{
	public class Option : NotifyPropertyChanged, IOption, ISerializable, IChanged, IDisposable
	{
		protected PropertyFactory<Option>   propertyFactory;
		protected Property<bool> isSelectedProperty;
		protected Property<string> nameProperty;
		protected Property<string> labelProperty;
		protected Property<string> tooltipProperty;
		protected bool isDirty;

		public Option(string name) :
			this(true, name)
		{
		}

		public Option(bool isSelected, string name)
		{
			// Only IsSelected and Name are set here, so Label and ToolTip start as null.
			var helper = new InitializerHelper
												{
													IsSelected = isSelected,
													Name = name
												};
			CtorHelper(new DelegateValueChooser<IOption>(helper));
		}

		public Option()
		{
			CtorHelper(new DelegateValueChooser<IOption>(null));
		}

		public Option(IOption other)
		{
			CtorHelper(new DelegateValueChooser<IOption>(other.VerifyMandatoryArgument(nameof(other))));
		}

		public Option(IObjectSource objectSource)
		{
			CtorHelper(new DeserializerValueChooser<IOption>(objectSource.VerifyMandatoryArgument(nameof(objectSource))));
		}

		/// <summary>
		/// Builds the factory first, because every property is created in it and is later
		/// serialized, reset and disposed through it; each property takes its start value from
		/// initialValueChooser.Choose.
		/// </summary>
		protected void CtorHelper(IValueChooser<IOption> initialValueChooser)
		{
			propertyFactory = new PropertyFactory<Option>(new PropertyChangedEventHandler(OnPropertyChangedEvent));
			propertyFactory.CreateProperty(IsSelectedPropertyName, out isSelectedProperty, initialValueChooser.Choose(x => x.IsSelected), new PropertyChangedEventHandler(OnPropertyChangedEvent));
			propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.Choose(x => x.Name), new PropertyChangedEventHandler(OnPropertyChangedEvent));
			propertyFactory.CreateProperty(LabelPropertyName, out labelProperty, initialValueChooser.Choose(x => x.Label), new PropertyChangedEventHandler(OnPropertyChangedEvent));
			propertyFactory.CreateProperty(ToolTipPropertyName, out tooltipProperty, initialValueChooser.Choose(x => x.ToolTip), new PropertyChangedEventHandler(OnPropertyChangedEvent));
		}


		//
		//  Properties
		//
		public bool IsSelected
		{
			get { return isSelectedProperty.Value; }
			set { isSelectedProperty.Value = value; }
		}

		public string Name
		{
			get { return nameProperty.Value; }
			set { nameProperty.Value = value; }
		}

		public string Label
		{
			get { return labelProperty.Value; }
			set { labelProperty.Value = value; }
		}

		public string ToolTip
		{
			get { return tooltipProperty.Value; }
			set { tooltipProperty.Value = value; }
		}

		private void OnPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			// Set before forwarding, so a listener that calls IsChanged from the event already
			// sees true.
			isDirty = true;
			base.OnPropertyChangedEvent(sender, e);
		}

		//
		//  Helper Methods
		//
		public static readonly string IsSelectedPropertyName = GetPropertyName(x => x.IsSelected);
		public static readonly string NamePropertyName =  GetPropertyName(x => x.Name);
		public static readonly string LabelPropertyName = GetPropertyName(x => x.Label);
		public static readonly string ToolTipPropertyName =  GetPropertyName(x => x.ToolTip);

		/// <summary>
		/// Written as the serializer name by Serialize; OrderedOption declares its own.
		/// </summary>
		public const string Moniker = "Option";
		private const string VersionValue = "1.0";

		private class InitializerHelper : IOption
		{
			public bool IsSelected { get; set; }
			public string Name { get; set; }
			public string Label { get; set; }
			public string ToolTip { get; set; }
		}

		public virtual void Serialize(ISerializer serializer)
		{
			serializer.Name = Moniker;
			SerializableUtil.WriteVersion(serializer, VersionValue);
			propertyFactory.Serialize(serializer);
		}

		// IChanged
		public virtual bool IsChanged()
		{
			// True when the factory reports a change or when any property change event has fired
			// since the last ResetIsChanged.
			return propertyFactory.IsChanged() || isDirty;
		}

		public virtual void ResetIsChanged()
		{
			propertyFactory.ResetIsChanged();
			isDirty = false;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))  return true;
			var other = obj as Option;
			// Ordinal, case-sensitive name match: "Color" and "color" differ, two null names
			// match, and a subclass such as OrderedOption equals an Option with the same name.
			return other != null && String.CompareOrdinal(Name, other.Name) == 0;
		}

		public override int GetHashCode()
		{
			// Null names hash to 0, in step with Equals treating two null names as equal.
			return Name == null ? 0 : Name.GetHashCode();
		}

		private static string GetPropertyName(Expression<Func<Option, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		public virtual void Dispose()
		{
			propertyFactory.Dispose();
		}
	}
}
