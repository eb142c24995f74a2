/*
 * Holds four display switches for an audiogram table, each an Option kept in a Property created by
 * one shared PropertyFactory. The three public constructors differ only in where the starting
 * values come from: built-in defaults, another instance, or an IObjectSource being deserialized.
 * Each of them hands a value chooser to the private constructor. That constructor creates the
 * properties, replaces any null value with its default, assigns the resource labels, and then
 * fixes the list that Options returns. Serialization, change tracking and disposal all go through
 * the shared factory.
 */
namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	using System.Collections.Generic;
	using IxtadorCore.Framework;
	using IxtadorCore.Framework.Property;
	using IxtadorCore.Util;
	using IxtadorSuiteCore.Properties;

	public class AudiogramTableOptions : OptionsBase, IAudiogramTableOptions, ISerializable, IChanged
	{
		/// <summary>
		/// Defaults are transducer and measurement type shown, masking column and frequency range
		/// hidden; these are the same fallbacks CheckMissingOptions applies.
		/// </summary>
		public AudiogramTableOptions()
			: this(new DelegateValueChooser<IAudiogramTableOptions>(new Initializer {
				ShowTransducer = new Option(true, ShowTransducerPropertyName),
				ShowMeasurementType = new Option(true, ShowMeasurementTypePropertyName),
				ShowMaskingColumn = new Option(false, ShowMaskingColumnPropertyName),
				ShowFrequencyRange = new Option(false, ShowFrequencyRangePropertyName),
			}))
		{
		}

		/// <summary>
		/// Reads the four current options of other and passes each into a new Option; unlike the
		/// default constructor, no property name is passed here.
		/// </summary>
		public AudiogramTableOptions( AudiogramTableOptions other )
			: this(
				new DelegateValueChooser<IAudiogramTableOptions>(
					new Initializer
					{
						ShowTransducer = new Option(other.ShowTransducer),
						ShowMeasurementType = new Option(other.ShowMeasurementType),
						ShowMaskingColumn = new Option(other.ShowMaskingColumn),
						ShowFrequencyRange = new Option(other.ShowFrequencyRange),
					}))
		{
		}

		/// <summary>
		/// Starting values come from the serialized source; any option that reaches the constructor
		/// as null is later replaced with its default by CheckMissingOptions.
		/// </summary>
		public AudiogramTableOptions(IObjectSource objectSource)
			: this(new DeserializerValueChooser<IAudiogramTableOptions>(objectSource))
		{
		}

		private AudiogramTableOptions(IValueChooser<IAudiogramTableOptions> initialValueChooser)
		{
			propertyFactory = new PropertyFactory<Option>();

			// Each call registers one named property with the factory and takes its starting value
			// from the chooser through the matching interface getter; the TypeUtil.GetType lambda
			// supplies the declared Option type.
			propertyFactory.CreateProperty(
				ShowTransducerPropertyName,
				out showTransducerProperty,
				initialValueChooser.ChooseSerializable( x => x.ShowTransducer, TypeUtil.GetType( () => ShowTransducer ) ) );
			propertyFactory.CreateProperty(
				ShowMeasurementTypePropertyName,
				out showMeasurementTypeProperty,
				initialValueChooser.ChooseSerializable( x => x.ShowMeasurementType, TypeUtil.GetType( () => ShowMeasurementType ) ) );
			propertyFactory.CreateProperty(
				ShowMaskingColumnPropertyName,
				out showMaskingColumnProperty,
				initialValueChooser.ChooseSerializable( x => x.ShowMaskingColumn, TypeUtil.GetType( () => ShowMaskingColumn ) ) );
			propertyFactory.CreateProperty(
				ShowFrequencyRangePropertyName,
				out showFrequencyRangeProperty,
				initialValueChooser.ChooseSerializable( x => x.ShowFrequencyRange, TypeUtil.GetType( () => ShowFrequencyRange ) ) );

			// Must run after all four properties exist and before the list is built, so that the
			// list holds the non-null options CheckMissingOptions may have put in.
			CtorHelper();

			// This order, not the declaration order, is the order Options yields: frequency range,
			// measurement type, transducer, masking column. The list keeps the Option instances
			// present at this point; assigning a new Option through a setter later does not change
			// it.
			options = new List<Option>
			{
				ShowFrequencyRange,
				ShowMeasurementType,
				ShowTransducer,
				ShowMaskingColumn
			};
		}

		private void CtorHelper()
		{
			// Null checks come first because SetOptionLabels writes to Value.Label and would throw
			// on a null value.
			CheckMissingOptions();
			SetOptionLabels();
		}

		public Option ShowTransducer
		{
			get { return showTransducerProperty.Value; }
			set { showTransducerProperty.Value = value; }
		}

		public Option ShowMeasurementType
		{
			get { return showMeasurementTypeProperty.Value; }
			set { showMeasurementTypeProperty.Value = value; }
		}

		public Option ShowMaskingColumn
		{
			get { return showMaskingColumnProperty.Value; }
			set { showMaskingColumnProperty.Value = value; }
		}

		public Option ShowFrequencyRange
		{
			get { return showFrequencyRangeProperty.Value; }
			set { showFrequencyRangeProperty.Value = value; }
		}

		public override IEnumerable<Option> Options
		{
			get { return options; }
		}

		/// <summary>
		/// Writes the moniker as the serializer name and the version string before the factory
		/// writes the properties.
		/// </summary>
		public void Serialize( ISerializer serializer )
		{
			serializer.Name = Moniker;
			serializer.WriteVersion( VersionValue );
			propertyFactory.Serialize( serializer );
		}

		/// <summary>
		/// Delegates wholly to the factory; ResetIsChanged clears the same state through it.
		/// </summary>
		public bool IsChanged()
		{
			return propertyFactory.IsChanged();
		}

		public void ResetIsChanged()
		{
			propertyFactory.ResetIsChanged();
		}

		private static string GetPropertyName( System.Linq.Expressions.Expression<System.Func<AudiogramTableOptions, object>> propertyExpression )
		{
			return TypeUtil.GetPropertyName( propertyExpression );
		}

		#region OptionsBase<IAudiogramTableOptions> Implementation

		protected override void SetOptionLabels()
		{
			showTransducerProperty.Value.Label = Resources.ShowTransducerPhrase;
			showMeasurementTypeProperty.Value.Label = Resources.ShowMeasurmentTypePhrase;
			showMaskingColumnProperty.Value.Label = Resources.ShowMaskingColumnPhrase;
			showFrequencyRangeProperty.Value.Label = Resources.ShowFrequencyRangePhrase;
		}

		protected override void SetOptionTooltips()
		{
		}

		/// <summary>
		/// Only null values are replaced, so an existing option keeps its state. For example, a
		/// source without ShowMaskingColumn ends up with a hidden masking column.
		/// </summary>
		protected override void CheckMissingOptions()
		{
			if (showTransducerProperty.Value == null)
			{
				showTransducerProperty.Value = new Option(true, ShowTransducerPropertyName);
			}

			if (showMeasurementTypeProperty.Value == null)
			{
				showMeasurementTypeProperty.Value = new Option(true, ShowMeasurementTypePropertyName);
			}

			if (showMaskingColumnProperty.Value == null)
			{
				showMaskingColumnProperty.Value = new Option(false, ShowMaskingColumnPropertyName);
			}

			if (showFrequencyRangeProperty.Value == null)
			{
				showFrequencyRangeProperty.Value = new Option(false, ShowFrequencyRangePropertyName);
			}
		}

		/// <summary>
		/// Disposes the base, then the factory, then empties the list, so Options yields nothing
		/// after disposal.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			propertyFactory.Dispose();
			options.Clear();
		}

		#endregion OptionsBase<IAudiogramTableOptions> Implementation

		private readonly PropertyFactory<Option> propertyFactory;

		public const string Moniker = "AudiogramTableOptions";

		#region Properties
		private readonly Property<Option> showTransducerProperty;
		private readonly Property<Option> showMeasurementTypeProperty;
		private readonly Property<Option> showMaskingColumnProperty;
		private readonly Property<Option> showFrequencyRangeProperty;

		/// <summary>
		/// Names are read from property expressions, so they follow a rename of the property; the
		/// constructors and CheckMissingOptions pass them when creating default Options.
		/// </summary>
		public static readonly string ShowTransducerPropertyName = GetPropertyName( x => x.ShowTransducer );
		public static readonly string ShowMeasurementTypePropertyName = GetPropertyName( x => x.ShowMeasurementType );
		public static readonly string ShowMaskingColumnPropertyName = GetPropertyName( x => x.ShowMaskingColumn );
		public static readonly string ShowFrequencyRangePropertyName = GetPropertyName( x => x.ShowFrequencyRange );
		private const string VersionValue = "1.0";
		#endregion Properties

		private readonly List<Option> options;

		/// <summary>
		/// Carries the four values for the default and copy constructors; the DelegateValueChooser
		/// reads from it.
		/// </summary>
		private class Initializer : IAudiogramTableOptions
		{
			public Option ShowTransducer { get; set; }
			public Option ShowMeasurementType { get; set; }
			public Option ShowMaskingColumn { get; set; }
			public Option ShowFrequencyRange { get; set; }
		}
	}
}
