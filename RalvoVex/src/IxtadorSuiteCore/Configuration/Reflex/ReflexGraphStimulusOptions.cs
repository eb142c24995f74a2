/*
 * Holds the stimulus choices for reflex graphs as Option values, one per stimulus, each kept in a
 * Property made by a single PropertyFactory that reports changes through OnPropertyChangedEvent.
 * All three constructors pass a value chooser to CTorHelper: built-in defaults, a copy of another
 * instance, or values read from an object source. CTorHelper creates the properties, replaces any
 * null option with a default, sets the labels from resources and then builds the fixed-order
 * options list. Serialization and change tracking are handed to the factory, so they work on every
 * property it created, while RemoveOption only edits the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex {
	/// <summary>
	/// This class keeps track of primitives that define which stimuli are
	/// used in reflex graphs.
	/// </summary>
	public class ReflexGraphStimulusOptions : OptionsBase, IReflexGraphStimulusOptions {

		/// <summary>
		/// Written by Serialize as the version of this object's serialized form.
		/// </summary>
		private const string VersionValue = "1.0";

		/// <summary>
		/// Property names are taken from lambdas rather than typed as strings, so a property rename
		/// changes its key too; each one names its Property in CTorHelper.
		/// </summary>
		public static readonly string Tone500HzPropertyName = GetPropertyName(p => p.Tone500Hz);
		public static readonly string Tone1000HzPropertyName = GetPropertyName(p => p.Tone1000Hz);
		public static readonly string Tone2000HzPropertyName = GetPropertyName(p => p.Tone2000Hz);
		public static readonly string Tone4000HzPropertyName = GetPropertyName(p => p.Tone4000Hz);
		public static readonly string Tone250HzProperty = GetPropertyName(p => p.Tone250Hz);
		public static readonly string LowBandNoisePropertyName = GetPropertyName(p => p.LowBandNoise);
		public static readonly string HighBandNoisePropertyName = GetPropertyName(p => p.HighBandNoise);
		public static readonly string BroadBandNoisePropertyName = GetPropertyName(p => p.BroadBandNoise);
		public static readonly string ClickPropertyName = GetPropertyName(p => p.Click);
		public static readonly string ExternalPropertyName = GetPropertyName(p => p.External);
		public static readonly string NonAcousticPropertyName = GetPropertyName(p => p.NonAcoustic);
		public static readonly string MultiTonePropertyName = GetPropertyName(p => p.MultiTone);
		public static readonly string NarrowBandNoisePropertyName = GetPropertyName(p => p.NarrowBandNoise);

		/// <summary>
		/// Set as the serializer's Name in Serialize; the other monikers name the default Options
		/// built in the constructor and in CheckMissingOptions.
		/// </summary>
		public const string Moniker = "ReflexGraphStimulusOptions";
		public const string Tone250HzMoniker = "Tone250Hz";
		public const string Tone500HzMoniker = "Tone500Hz";
		public const string Tone1000HzMoniker = "Tone1000Hz";
		public const string Tone2000HzMoniker = "Tone2000Hz";
		public const string Tone4000HzMoniker = "Tone4000Hz";
		public const string LowBandNoiseMoniker = "LowBandNoise";
		public const string HighBandNoiseMoniker = "HighBandNoise";
		public const string BroadBandNoiseMoniker = "BroadBandNoise";
		public const string ClickMoniker = "Click";
		public const string ExternalMoniker = "External";
		public const string NonAcousticMoniker = "NonAcoustic";
		public const string MultiToneMoniker = "MultiTone";
		public const string NarrowBandNoiseMoniker = "NarrowBandNoise";

		/// <summary>
		/// Owns every Property below and does their change tracking, serialization and disposal for
		/// this object.
		/// </summary>
		private PropertyFactory<Option> propertyFactory;
		private Property<Option> tone250HzProperty;
		private Property<Option> tone500HzProperty;
		private Property<Option> tone1000HzProperty;
		private Property<Option> tone2000HzProperty;
		private Property<Option> tone4000HzProperty;
		private Property<Option> lowBandNoiseProperty;
		private Property<Option> highBandNoiseProperty;
		private Property<Option> broadBandNoiseProperty;
		private Property<Option> clickProperty;
		private Property<Option> externalProperty;
		private Property<Option> nonAcousticProperty;
		private Property<Option> multiToneProperty;
		private Property<Option> narrowBandNoiseProperty;
		/// <summary>
		/// Built once at the end of CTorHelper; RemoveOption can shrink it and Dispose clears it.
		/// </summary>
		private List<Option> options;

		/// <summary>
		/// Plain carrier that implements the same interface, so a DelegateValueChooser can read
		/// each starting value through the same p =&gt; p.X lambdas used for deserialized input.
		/// </summary>
		private class Initializer : IReflexGraphStimulusOptions {
			/// <summary>
			/// Tone 500 Hz option.
			/// </summary>
			public Option Tone500Hz { get; set; }

			/// <summary>
			/// Tone 1000 Hz option.
			/// </summary>
			public Option Tone1000Hz { get; set; }

			/// <summary>
			/// Tone 2000 Hz option.
			/// </summary>
			public Option Tone2000Hz { get; set; }

			/// <summary>
			/// Tone 4000 Hz option.
			/// </summary>
			public Option Tone4000Hz { get; set; }

			/// <summary>
			/// Tone 250 Hz option.
			/// </summary>
			public Option Tone250Hz { get; set; }

			/// <summary>
			/// Low Band Noise option.
			/// </summary>
			public Option LowBandNoise { get; set; }

			/// <summary>
			/// High Band Noise option.
			/// </summary>
			public Option HighBandNoise { get; set; }

			/// <summary>
			/// Broad Band Noise option.
			/// </summary>
			public Option BroadBandNoise { get; set; }

			/// <summary>
			/// Click option.
			/// </summary>
			public Option Click { get; set; }
			/// <summary>
			/// External option.
			/// </summary>
			public Option External { get; set; }
			/// <summary>
			/// Non Acoustic option.
			/// </summary>
			public Option NonAcoustic { get; set; }
			/// <summary>
			/// MultiTone option.
			/// </summary>
			public Option MultiTone { get; set; }
			/// <summary>
			/// NarrowBandNoise option.
			/// </summary>
			public Option NarrowBandNoise { get; set; }
		}

		/// <summary>
		/// Every stimulus starts as a new Option built with true and its own moniker.
		/// </summary>
		public ReflexGraphStimulusOptions() {
			CTorHelper(new DelegateValueChooser<IReflexGraphStimulusOptions>(new Initializer() {
				Tone500Hz = new Option(true, Tone500HzMoniker),
				Tone1000Hz = new Option(true, Tone1000HzMoniker),
				Tone2000Hz = new Option(true, Tone2000HzMoniker),
				Tone4000Hz = new Option(true, Tone4000HzMoniker),
				Tone250Hz = new Option(true, Tone250HzMoniker),
				LowBandNoise = new Option(true, LowBandNoiseMoniker),
				HighBandNoise = new Option(true, HighBandNoiseMoniker),
				BroadBandNoise = new Option(true, BroadBandNoiseMoniker),
				Click = new Option(true, ClickMoniker),
				External = new Option(true, ExternalMoniker),
				NonAcoustic = new Option(true, NonAcousticMoniker),
				MultiTone = new Option(true, MultiToneMoniker),
				NarrowBandNoise = new Option(true, NarrowBandNoiseMoniker),
			})
			);
		}

		/// <summary>
		/// Each of other's options is wrapped in a new Option; a null other throws at the first
		/// read.
		/// </summary>
		public ReflexGraphStimulusOptions(ReflexGraphStimulusOptions other) {
			CTorHelper(
				new DelegateValueChooser<IReflexGraphStimulusOptions>(
					new Initializer() {
						Tone500Hz = new Option(other.Tone500Hz),
						Tone1000Hz = new Option(other.Tone1000Hz),
						Tone2000Hz = new Option(other.Tone2000Hz),
						Tone4000Hz = new Option(other.Tone4000Hz),
						Tone250Hz = new Option(other.Tone250Hz),
						LowBandNoise = new Option(other.LowBandNoise),
						HighBandNoise = new Option(other.HighBandNoise),
						BroadBandNoise = new Option(other.BroadBandNoise),
						Click = new Option(other.Click),
						External = new Option(other.External),
						NonAcoustic = new Option(other.NonAcoustic),
						MultiTone = new Option(other.MultiTone),
						NarrowBandNoise = new Option(other.NarrowBandNoise)
					}
				)
			);
		}

		/// <summary>
		/// Starting values come from the object source, and any property left null is replaced with
		/// a default in CheckMissingOptions.
		/// </summary>
		public ReflexGraphStimulusOptions(IObjectSource objectSource) {
			CTorHelper(new DeserializerValueChooser<IReflexGraphStimulusOptions>(objectSource));
		}

		/// <summary>
		/// Order matters: the properties must exist before CheckMissingOptions and SetOptionLabels
		/// read their Value, labels are set only after nulls are replaced, and the list is built
		/// last so it holds the final Option objects.
		/// </summary>
		private void CTorHelper(IValueChooser<IReflexGraphStimulusOptions> initialValueChooser) {
			// Every property created below raises this object's change event through the callback
			// given here.
			propertyFactory = new PropertyFactory<Option>(OnPropertyChangedEvent);
			// The chooser picks the starting value by the lambda p => p.Tone500Hz, and the type
			// from TypeUtil tells it what type is expected for this property.
			propertyFactory.CreateProperty(Tone500HzPropertyName, out tone500HzProperty,
				initialValueChooser.ChooseSerializable(p => p.Tone500Hz, TypeUtil.GetType(() => Tone500Hz)));
			propertyFactory.CreateProperty(Tone1000HzPropertyName, out tone1000HzProperty,
				initialValueChooser.ChooseSerializable(p => p.Tone1000Hz, TypeUtil.GetType(() => Tone1000Hz)));
			propertyFactory.CreateProperty(Tone2000HzPropertyName, out tone2000HzProperty,
				initialValueChooser.ChooseSerializable(p => p.Tone2000Hz, TypeUtil.GetType(() => Tone2000Hz)));
			propertyFactory.CreateProperty(Tone4000HzPropertyName, out tone4000HzProperty,
				initialValueChooser.ChooseSerializable(p => p.Tone4000Hz, TypeUtil.GetType(() => Tone4000Hz)));
			// Tone250HzProperty is the name field for this property, even though its name lacks
			// the Name suffix.
			propertyFactory.CreateProperty(Tone250HzProperty, out tone250HzProperty,
				initialValueChooser.ChooseSerializable(p => p.Tone250Hz, TypeUtil.GetType(() => Tone250Hz)));
			propertyFactory.CreateProperty(LowBandNoisePropertyName, out lowBandNoiseProperty,
				initialValueChooser.ChooseSerializable(p => p.LowBandNoise, TypeUtil.GetType(() => LowBandNoise)));
			propertyFactory.CreateProperty(HighBandNoisePropertyName, out highBandNoiseProperty,
				initialValueChooser.ChooseSerializable(p => p.HighBandNoise, TypeUtil.GetType(() => HighBandNoise)));
			propertyFactory.CreateProperty(BroadBandNoisePropertyName, out broadBandNoiseProperty,
				initialValueChooser.ChooseSerializable(p => p.BroadBandNoise,
					TypeUtil.GetType(() => BroadBandNoise)));
			propertyFactory.CreateProperty(ClickPropertyName, out clickProperty,
				initialValueChooser.ChooseSerializable(p => p.Click,
					TypeUtil.GetType(() => Click)));
			propertyFactory.CreateProperty(ExternalPropertyName, out externalProperty,
				initialValueChooser.ChooseSerializable(p => p.External,
					TypeUtil.GetType(() => External)));
			propertyFactory.CreateProperty(NonAcousticPropertyName, out nonAcousticProperty,
				initialValueChooser.ChooseSerializable(p => p.NonAcoustic,
					TypeUtil.GetType(() => NonAcoustic)));
			propertyFactory.CreateProperty(MultiTonePropertyName, out multiToneProperty,
				initialValueChooser.ChooseSerializable(p => p.MultiTone,
					TypeUtil.GetType(() => MultiTone)));
			propertyFactory.CreateProperty(NarrowBandNoisePropertyName, out narrowBandNoiseProperty,
				initialValueChooser.ChooseSerializable(p => p.NarrowBandNoise,
					TypeUtil.GetType(() => NarrowBandNoise)));
			// Must run before SetOptionLabels, which writes Label on each Value and would fail on
			// a null.
			CheckMissingOptions();
			SetOptionLabels();

			// The list holds the Option objects current at this point; assigning a new Option to a
			// property later does not change what Options returns.
			options = new List<Option>()
			{
				Tone500Hz,
				Tone1000Hz,
				Tone2000Hz,
				Tone4000Hz,
				Tone250Hz,
				LowBandNoise,
				HighBandNoise,
				BroadBandNoise,
				Click,
				External,
				NonAcoustic,
				MultiTone,
				NarrowBandNoise
			};
		}

		/// <summary>
		/// Tone 500 Hz option.
		/// </summary>
		public Option Tone500Hz {
			// Reads and writes go straight to the Property, so a set passes through the factory's
			// change handling.
			get { return tone500HzProperty.Value; }
			set { tone500HzProperty.Value = value; }
		}

		/// <summary>
		/// Tone 1000 Hz option.
		/// </summary>
		public Option Tone1000Hz {
			get { return tone1000HzProperty.Value; }
			set { tone1000HzProperty.Value = value; }
		}

		/// <summary>
		/// Tone 2000 Hz option.
		/// </summary>
		public Option Tone2000Hz {
			get { return tone2000HzProperty.Value; }
			set { tone2000HzProperty.Value = value; }
		}

		/// <summary>
		/// Tone 4000 Hz option.
		/// </summary>
		public Option Tone4000Hz {
			get { return tone4000HzProperty.Value; }
			set { tone4000HzProperty.Value = value; }
		}

		/// <summary>
		/// Tone 250 Hz option.
		/// </summary>
		public Option Tone250Hz {
			get { return tone250HzProperty.Value; }
			set { tone250HzProperty.Value = value; }
		}

		/// <summary>
		/// Low Band Noise option.
		/// </summary>
		public Option LowBandNoise {
			get { return lowBandNoiseProperty.Value; }
			set { lowBandNoiseProperty.Value = value; }
		}

		/// <summary>
		/// High Band Noise option.
		/// </summary>
		public Option HighBandNoise {
			get { return highBandNoiseProperty.Value; }
			set { highBandNoiseProperty.Value = value; }
		}

		/// <summary>
		/// Broad Band Noise option.
		/// </summary>
		public Option BroadBandNoise {
			get { return broadBandNoiseProperty.Value; }
			set { broadBandNoiseProperty.Value = value; }
		}

		/// <summary>
		/// Click option.
		/// </summary>
		public Option Click {
			get { return clickProperty.Value; }
			set { clickProperty.Value = value; }
		}

		/// <summary>
		/// External option.
		/// </summary>
		public Option External {
			get { return externalProperty.Value; }
			set { externalProperty.Value = value; }
		}

		/// <summary>
		/// NonAcoustic option.
		/// </summary>
		public Option NonAcoustic {
			get { return nonAcousticProperty.Value; }
			set { nonAcousticProperty.Value = value; }
		}

		/// <summary>
		/// MultiTone option.
		/// </summary>
		public Option MultiTone {
			get { return multiToneProperty.Value; }
			set { multiToneProperty.Value = value; }
		}
		/// <summary>
		/// NarrowBand Noise option.
		/// </summary>
		public Option NarrowBandNoise {
			get { return narrowBandNoiseProperty.Value; }
			set { narrowBandNoiseProperty.Value = value; }
		}

		/// <summary>
		/// Returns the live list, so entries taken out by RemoveOption are missing here.
		/// </summary>
		public override IEnumerable<Option> Options {
			get { return options; }
		}

		/// <summary>
		/// Name and version are written first, then the factory writes every property it created,
		/// including ones removed from the options list.
		/// </summary>
		public void Serialize(ISerializer serializer) {
			serializer.Name = Moniker;
			SerializableUtil.WriteVersion(serializer, VersionValue);

			propertyFactory.Serialize(serializer);
		}

		/// <summary>
		/// True when the factory reports a change in any of its properties.
		/// </summary>
		public bool IsChanged() {
			return propertyFactory.IsChanged();
		}

		/// <summary>
		/// Clears the factory's change state for all properties at once.
		/// </summary>
		public void ResetIsChanged() {
			propertyFactory.ResetIsChanged();
		}

		/// <summary>
		/// The base is disposed first, then the factory and its properties; the list is emptied, so
		/// Options returns nothing afterwards.
		/// </summary>
		public override void Dispose() {
			base.Dispose();
			propertyFactory.Dispose();
			options.Clear();
		}

		/// <summary>
		/// Shared by the static name fields; the lambda must select a property of this class.
		/// </summary>
		private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReflexGraphStimulusOptions, object>> propertyExpression) {
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		/// <summary>
		/// Sets Label on the existing Option objects instead of replacing them, so the Options list
		/// and the properties keep the same instances.
		/// </summary>
		protected override void SetOptionLabels() {
			tone500HzProperty.Value.Label = Properties.Resources.Tone500HzPhrase;
			tone1000HzProperty.Value.Label = Properties.Resources.Tone1000HzPhrase;
			tone2000HzProperty.Value.Label = Properties.Resources.Tone2000HzPhrase;
			tone4000HzProperty.Value.Label = Properties.Resources.Tone4000HzPhrase;
			tone250HzProperty.Value.Label = Properties.Resources.Tone250HzPhrase;
			lowBandNoiseProperty.Value.Label = Properties.Resources.LowBandNoisePhrase;
			highBandNoiseProperty.Value.Label = Properties.Resources.HighBandNoisePhrase;
			broadBandNoiseProperty.Value.Label = Properties.Resources.BroadBandNoisePhrase;
			clickProperty.Value.Label = Properties.Resources.ClickPhrase;
			externalProperty.Value.Label = Properties.Resources.ExternalPhrase;
			nonAcousticProperty.Value.Label = Properties.Resources.NonAcousticPhrase;
			multiToneProperty.Value.Label = Properties.Resources.MultiTonePhrase;
			narrowBandNoiseProperty.Value.Label = Properties.Resources.NarrowBandNoisePhrase;
		}

		/// <summary>
		/// The stimulus options show no tooltips.
		/// </summary>
		protected override void SetOptionTooltips() {
		}

		/// <summary>
		/// Any property still null after construction gets a new Option built with true and its
		/// moniker. For example, input without a NarrowBandNoise value still ends with thirteen
		/// non-null options, built the same way as the defaults.
		/// </summary>
		protected override void CheckMissingOptions() {
			if (tone500HzProperty.Value == null) {
				tone500HzProperty.Value = new Option(true, Tone500HzMoniker);
			}
			if (tone1000HzProperty.Value == null) {
				tone1000HzProperty.Value = new Option(true, Tone1000HzMoniker);
			}
			if (tone2000HzProperty.Value == null) {
				tone2000HzProperty.Value = new Option(true, Tone2000HzMoniker);
			}
			if (tone4000HzProperty.Value == null) {
				tone4000HzProperty.Value = new Option(true, Tone4000HzMoniker);
			}
			if (tone250HzProperty.Value == null) {
				tone250HzProperty.Value = new Option(true, Tone250HzMoniker);
			}
			if (lowBandNoiseProperty.Value == null) {
				lowBandNoiseProperty.Value = new Option(true, LowBandNoiseMoniker);
			}
			if (highBandNoiseProperty.Value == null) {
				highBandNoiseProperty.Value = new Option(true, HighBandNoiseMoniker);
			}
			if (broadBandNoiseProperty.Value == null) {
				broadBandNoiseProperty.Value = new Option(true, BroadBandNoiseMoniker);
			}
			if (clickProperty.Value == null) {
				clickProperty.Value = new Option(true, ClickMoniker);
			}
			if (externalProperty.Value == null) {
				externalProperty.Value = new Option(true, ExternalMoniker);
			}
			if (nonAcousticProperty.Value == null) {
				nonAcousticProperty.Value = new Option(true, NonAcousticMoniker);
			}
			if (multiToneProperty.Value == null) {
				multiToneProperty.Value = new Option(true, MultiToneMoniker);
			}
			if (narrowBandNoiseProperty.Value == null) {
				narrowBandNoiseProperty.Value = new Option(true, NarrowBandNoiseMoniker);
			}
		}

		/// <summary>
		/// Removes only the first list entry whose Name equals optionName, using object.Equals,
		/// which is a case-sensitive string comparison; an unknown name does nothing. The property
		/// itself stays, so it is still serialized and can still be read through its accessor.
		/// </summary>
		public void RemoveOption(string optionName) {
			var optionToRemove = options.FirstOrDefault(x => Equals(x.Name, optionName));
			if (optionToRemove != null) {
				options.Remove(optionToRemove);
			}
		}
	}
}
