using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

// ReSharper disable AccessToStaticMemberViaDerivedType
#pragma warning disable CS0618

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model {
	/// <summary>
	/// Audiogram-related Options.
	/// </summary>
	public class AudiogramOptions : OptionsBase, IAudiogramOptions {
		private const string VersionValue = "1.0";

		public const string Moniker = "AudiogramOptions";
		public const string AudiogramGraphMoniker = "AudiogramGraph";
		public const string MaskingTableMoniker = "MaskingTable";
		public const string SiiPtaMoniker = "SiiPta";
		public const string TransducerMoniker = "Transducer";
		public const string AudReferenceMoniker = "AudReference";

		/// <summary>
		/// Plain holder that gives DelegateValueChooser fixed initial values in the
		/// IAudiogramOptions shape.
		/// </summary>
		private class Initializer : IAudiogramOptions {
			public Option AudiogramGraph { get; set; }
			public Option MaskingTable { get; set; }
			public Option SiiPta { get; set; }
			public Option Transducer { get; set; }
			public Option AudReference { get; set; }
		}

		// Property names are used in the Options window bindings and in Serialization.
		public static readonly string AudiogramGraphPropertyName = GetPropertyName(x => x.AudiogramGraph);
		/// <summary>
		/// Each name comes from the property itself. Renaming a property changes the key used by
		/// bindings and serialization.
		/// </summary>
		public static readonly string MaskingTablePropertyName = GetPropertyName(x => x.MaskingTable);
		public static readonly string SiiPtaPropertyName = GetPropertyName(x => x.SiiPta);
		public static readonly string TransducerPropertyName = GetPropertyName(x => x.Transducer);
		public static readonly string AudReferencePropertyName = GetPropertyName(x => x.AudReference);

		private readonly PropertyFactory<Option> propertyFactory;

		private readonly Property<Option> audiogramGraphProperty;
		private readonly Property<Option> maskingTableProperty;
		private readonly Property<Option> siiPtaProperty;
		private readonly Property<Option> transducerProperty;
		private readonly Property<Option> audReferenceProperty;

		// For efficient iterator
		private readonly List<Option> options;

		/// <summary>
		/// Default Ctor.
		/// </summary>
		public AudiogramOptions() : this(new DelegateValueChooser<IAudiogramOptions>(new Initializer {
			AudiogramGraph = new Option(true, AudiogramGraphMoniker),
			MaskingTable = new Option(true, MaskingTableMoniker),
			SiiPta = new Option(true, SiiPtaMoniker),
			Transducer = new Option(true, TransducerMoniker),
			AudReference = new Option(true, AudReferenceMoniker)
		})) {}

		/// <summary>
		/// Copy Ctor.
		/// </summary>
		/// <param name="other"></param>
		public AudiogramOptions(AudiogramOptions other)
			: this(
				new DelegateValueChooser<IAudiogramOptions>(
					new Initializer {
						AudiogramGraph = new Option(other.AudiogramGraph), 
						MaskingTable = new Option(other.MaskingTable), 
						SiiPta = new Option(other.SiiPta),
						Transducer = new Option(other.Transducer),
						AudReference = new Option(other.AudReference)
					})) {}

		/// <summary>
		/// Deserializer Ctor
		/// </summary>
		public AudiogramOptions(IObjectSource objectSource)
			: this(new DeserializerValueChooser<IAudiogramOptions>(objectSource)) {}

		/// <summary>
		/// Private common flexible Ctor.
		/// </summary>
		private AudiogramOptions(IValueChooser<IAudiogramOptions> initialValueChooser) {
			// Must exist before any CreateProperty call. Property changes are routed to
			// OnPropertyChangedEvent through it.
			propertyFactory = new PropertyFactory<Option>(OnPropertyChangedEvent);

			// The out argument assigns the readonly field, which C# allows only inside a
			// constructor.
			propertyFactory.CreateProperty(
				AudiogramGraphPropertyName, out audiogramGraphProperty,
				initialValueChooser.ChooseSerializable(x => x.AudiogramGraph, TypeUtil.GetType(() => AudiogramGraph)));

			propertyFactory.CreateProperty(
				MaskingTablePropertyName, out maskingTableProperty,
				initialValueChooser.ChooseSerializable(x => x.MaskingTable, TypeUtil.GetType(() => MaskingTable)));

			propertyFactory.CreateProperty(
				SiiPtaPropertyName, out siiPtaProperty,
				initialValueChooser.ChooseSerializable(x => x.SiiPta, TypeUtil.GetType(() => SiiPta)));

			propertyFactory.CreateProperty(
				TransducerPropertyName, out transducerProperty,
				initialValueChooser.ChooseSerializable(x => x.Transducer, TypeUtil.GetType(() => Transducer)));

			propertyFactory.CreateProperty(
				AudReferencePropertyName, out audReferenceProperty,
				initialValueChooser.ChooseSerializable(x => x.AudReference, TypeUtil.GetType(() => AudReference)));

			// Must run after all five CreateProperty calls, because CheckMissingOptions and
			// SetOptionLabels read the property fields they assign.
			CtorHelper();

			// Built after CheckMissingOptions, so it never holds null entries. Its order is the
			// order shown on the Options window. It keeps the Option instances present at this
			// point.
			options = new List<Option> {AudiogramGraph, MaskingTable, SiiPta, Transducer, AudReference};

			// Runs last so that defaults, loaded values and any replacements made by
			// CheckMissingOptions do not count as unsaved changes right after construction.
			propertyFactory.ResetIsChanged();
		}

		/// <summary>
		/// Common code for ctor.
		/// </summary>
		private void CtorHelper() {
			// Runs before SetOptionLabels, which sets Label on each Value and would fail on a null
			// one.
			CheckMissingOptions();
			SetOptionLabels();
		}

		/// <summary>
		/// Accessor for AudiogramGraph Option. If enabled, allow 'Audiogram Graph' tab in Workspace.
		/// </summary>
		public Option AudiogramGraph {
			get { return audiogramGraphProperty.Value; }
			set { audiogramGraphProperty.Value = value; }
		}

		/// <summary>
		/// Accessor for MaskingTable option. If enabled, show Masking Table column in Audiogram Table.
		/// </summary>
		public Option MaskingTable {
			get { return maskingTableProperty.Value; }
			set { maskingTableProperty.Value = value; }
		}

		/// <summary>
		/// Accessor for SiiPta Option. If enabled, show SPEECH PTA table row in Information Table.
		/// </summary>
		public Option SiiPta {
			get { return siiPtaProperty.Value; }
			set { siiPtaProperty.Value = value; }
		}

		/// <summary>
		/// Accessor for Transducer Option. If enabled, include Transducer in Import/Export events.
		/// </summary>
		public Option Transducer {
			get { return transducerProperty.Value; }
			set { transducerProperty.Value = value; }
		}

		/// <summary>
		/// Accessor for AudReference option. If enabled, show AudReference in Import/Export events.
		/// </summary>
		public Option AudReference {
			get { return audReferenceProperty.Value; }
			set { audReferenceProperty.Value = value; }
		}

		/// <summary>
		/// Declare all Options in the order that they should appear on the Options Window.
		/// </summary>
		public override IEnumerable<Option> Options {
			get { return options; }
		}

		/// <summary>
		/// Serialize.
		/// </summary>
		public void Serialize(ISerializer serializer) {
			// The name and version are written before the property values.
			serializer.Name = Moniker;
			serializer.WriteVersion(VersionValue);
			propertyFactory.Serialize(serializer);
		}

		/// <summary>
		/// True, if any contained Option IsChanged.
		/// </summary>
		public bool IsChanged() {
			return propertyFactory.IsChanged();
		}

		/// <summary>
		/// ResetIsChanged for any contained Option IsChanged. Also used to throw away live edits.
		/// </summary>
		public void ResetIsChanged() {
			propertyFactory.ResetIsChanged();
		}

		/// <summary>
		/// IDisposable. Clean up all resources associated with this object.
		/// </summary>
		public override void Dispose() {
			base.Dispose(); // Unsubscribes from events.
			propertyFactory.Dispose(); // Unsubscribes from events.
			// Cleared after the factory is disposed, so Options yields nothing afterwards.
			options.Clear();
		}

		private static string GetPropertyName(System.Linq.Expressions.Expression<System.Func<AudiogramOptions, object>> propertyExpression) {
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		protected override void SetOptionLabels() {
			audiogramGraphProperty.Value.Label = Resources.AudiogramGraphPhrase;
			// Clears the option's change flag right after labelling, so labelling never leaves an
			// option flagged as changed.
			audiogramGraphProperty.Value.ResetIsChanged();

			maskingTableProperty.Value.Label = Resources.MaskingTablePhrase;
			maskingTableProperty.Value.ResetIsChanged();

			siiPtaProperty.Value.Label = Resources.SiiPtaPhrase;
			siiPtaProperty.Value.ResetIsChanged();

			transducerProperty.Value.Label = Resources.TransducerPhrase;
			transducerProperty.Value.ResetIsChanged();

			audReferenceProperty.Value.Label = Resources.AudReferencePhrase;
			audReferenceProperty.Value.ResetIsChanged();
		}

		protected override void SetOptionTooltips() {
		}

		/// <summary>
		/// Any option the value chooser left null gets the same enabled default that the default
		/// constructor uses.
		/// </summary>
		protected override void CheckMissingOptions() {
			if (audiogramGraphProperty.Value == null) {
				audiogramGraphProperty.Value = new Option(true, AudiogramGraphMoniker);
			}

			if (maskingTableProperty.Value == null) {
				maskingTableProperty.Value = new Option(true, MaskingTableMoniker);
			}

			if (siiPtaProperty.Value == null) {
				siiPtaProperty.Value = new Option(true, SiiPtaMoniker);
			}

			if (transducerProperty.Value == null) {
				transducerProperty.Value = new Option(true, TransducerMoniker);
			}

			if (audReferenceProperty.Value == null) {
				audReferenceProperty.Value = new Option(true, AudReferenceMoniker);
			}
		}
	}
}
