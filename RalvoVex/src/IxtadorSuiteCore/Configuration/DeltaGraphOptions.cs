/*
 * Manages four on/off display options for a delta graph as change-tracked properties and exposes
 * them as one list through Options. Every public constructor funnels into the value-chooser
 * constructor, supplying defaults, copies built from another instance, or values read from an
 * object source. Once the four properties exist, null values are replaced with defaults and
 * resource labels are applied, and only then is the options list built. Property changes are
 * re-raised by name through RaisePropertyChangedEvent. Dispose releases the base, the factory and
 * each listed option.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	public class DeltaGraphOptions : OptionsBase
	{
		private const string VersionValue = "1.0";

		public const string Moniker = "DeltaGraphOptions";
		public const string DeltaGraphMoniker = "DeltaGraph";
		public const string DeltaGraphDegreesMoniker = "DeltaGraphDegrees";
		public const string DeltaInformationMoniker = "DeltaInformation";
		public const string DeltaReferenceMoniker = "DeltaReference";

		private readonly PropertyFactory<Option> propertyFactory;

		public static readonly String DeltaGraphPropertyName = GetPropertyName(
			p => p.DeltaGraph);

		public static readonly String DeltaGraphDegreesPropertyName = GetPropertyName(
			p => p.DeltaGraphDegrees);

		public static readonly String DeltaInformationPropertyName = GetPropertyName(
			p => p.DeltaInformation);

		public static readonly String DeltaReferencePropertyName = GetPropertyName(
			p => p.DeltaReference);

		private readonly Property<Option> deltaGraphProperty;
		private readonly Property<Option> deltaGraphDegreesProperty;
		private readonly Property<Option> deltaInformationProperty;
		private readonly Property<Option> deltaReferenceProperty;

		/// <summary>
		/// Holds the four Option objects as they stand at the end of construction. Replacing a
		/// property later through a protected setter does not update this list.
		/// </summary>
		private readonly List<Option> options;

		private class Initializer : IDeltaGraphOptions
		{
			public Option DeltaGraph { get; set; }
			public Option DeltaGraphDegrees { get; set; }
			public Option DeltaInformation { get; set; }
			public Option DeltaReference { get; set; }
		}

		/// <summary>
		/// Defaults: DeltaGraph, DeltaInformation and DeltaReference start enabled, and
		/// DeltaGraphDegrees starts disabled. Each default is tagged with its moniker constant.
		/// </summary>
		public DeltaGraphOptions() : this(new DelegateValueChooser<IDeltaGraphOptions>(
			new Initializer
			{
				DeltaGraph = new Option(true, DeltaGraphMoniker),
				DeltaGraphDegrees = new Option(false, DeltaGraphDegreesMoniker),
				DeltaInformation = new Option(true, DeltaInformationMoniker),
				DeltaReference = new Option(true, DeltaReferenceMoniker),
			}))
		{
		}


		/// <summary>
		/// Builds a new Option from each of other's options rather than reusing other's instances.
		/// </summary>
		public DeltaGraphOptions(DeltaGraphOptions other) :
			this(new DelegateValueChooser<IDeltaGraphOptions>(
				new Initializer
				{
					DeltaGraph = new Option(other.DeltaGraph),
					DeltaGraphDegrees = new Option(other.DeltaGraphDegrees),
					DeltaInformation = new Option(other.DeltaInformation),
					DeltaReference = new Option(other.DeltaReference),
				}))
		{ }

		public DeltaGraphOptions(IObjectSource objectSource)
			: this(new DeserializerValueChooser<IDeltaGraphOptions>(objectSource))
		{
		}

		/// <summary>
		/// Each property's initial value is chosen by the same lambda the Initializer exposes. The
		/// property's declared type, taken from TypeUtil.GetType, is passed along with it.
		/// </summary>
		public DeltaGraphOptions(IValueChooser<IDeltaGraphOptions> initialValueChooser)
		{
			this.propertyFactory =
				new PropertyFactory<Option>(
					(s, args) => this.RaisePropertyChangedEvent(args.PropertyName));

			this.propertyFactory.CreateProperty(
				DeltaGraphPropertyName,
				out this.deltaGraphProperty,
				initialValueChooser.ChooseSerializable(
					p => p.DeltaGraph,
					TypeUtil.GetType(() => this.DeltaGraph)));

			this.propertyFactory.CreateProperty(
				DeltaGraphDegreesPropertyName,
				out this.deltaGraphDegreesProperty,
				initialValueChooser.ChooseSerializable(
					p => p.DeltaGraphDegrees,
					TypeUtil.GetType(() => this.DeltaGraphDegrees)));

			this.propertyFactory.CreateProperty(
				DeltaInformationPropertyName,
				out this.deltaInformationProperty,
				initialValueChooser.ChooseSerializable(
					p => p.DeltaInformation,
					TypeUtil.GetType(() => this.DeltaInformation)));

			this.propertyFactory.CreateProperty(
				DeltaReferencePropertyName,
				out this.deltaReferenceProperty,
				initialValueChooser.ChooseSerializable(
					p => p.DeltaReference,
					TypeUtil.GetType(() => this.DeltaReference)));


			// This must follow property creation, because it reads and writes the property values.
			this.CtorHelper();

			// Built after CtorHelper, so each entry is the non-null, labelled option.
			this.options = new List<Option>
				{
					this.DeltaGraph,
					this.DeltaGraphDegrees,
					this.DeltaInformation,
					this.DeltaReference
				};
		}

		private void CtorHelper()
		{
			this.CheckMissingOptions();

			this.SetOptionLabels();
		}

		public Option DeltaGraph
		{
			get
			{
				return this.deltaGraphProperty.Value;
			}
			// Protected setters let only this class and subclasses replace an option; any change
			// still passes through the tracked property.
			protected set
			{
				this.deltaGraphProperty.Value = value;
			}
		}

		public Option DeltaGraphDegrees
		{
			get
			{
				return this.deltaGraphDegreesProperty.Value;
			}
			protected set
			{
				this.deltaGraphDegreesProperty.Value = value;
			}
		}

		public Option DeltaInformation
		{
			get
			{
				return this.deltaInformationProperty.Value;
			}
			protected set
			{
				this.deltaInformationProperty.Value = value;
			}
		}

		public Option DeltaReference
		{
			get
			{
				return this.deltaReferenceProperty.Value;
			}
			protected set
			{
				this.deltaReferenceProperty.Value = value;
			}
		}

		public override IEnumerable<Option> Options
		{
			get
			{
				return this.options;
			}
		}

		private static String GetPropertyName(Expression<Func<DeltaGraphOptions, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		/// <summary>
		/// Sets the label on each current option value, so the value must already be non-null;
		/// CheckMissingOptions guarantees this when called first.
		/// </summary>
		protected override void SetOptionLabels()
		{
			this.deltaGraphProperty.Value.Label = Resources.DeltaGraphPhrase;
			this.deltaGraphDegreesProperty.Value.Label = Resources.DeltaGraphDegreesPhrase;
			this.deltaInformationProperty.Value.Label = Resources.DeltaInformationPhrase;
			this.deltaReferenceProperty.Value.Label = Resources.TympReferencePhrase;
		}

		protected override void SetOptionTooltips()
		{
		}

		/// <summary>
		/// Falls back to the same enabled and disabled defaults as the parameterless constructor,
		/// one property at a time. This covers a chooser that supplied no value for an option.
		/// </summary>
		protected override void CheckMissingOptions()
		{
			if (this.deltaGraphProperty.Value == null)
			{
				this.deltaGraphProperty.Value = new Option(true, DeltaGraphMoniker);
			}

			if (this.deltaGraphDegreesProperty.Value == null)
			{
				this.deltaGraphDegreesProperty.Value = new Option(false, DeltaGraphDegreesMoniker);
			}

			if (this.deltaInformationProperty.Value == null)
			{
				this.deltaInformationProperty.Value = new Option(true, DeltaInformationMoniker);
			}

			if (this.deltaReferenceProperty.Value == null)
			{
				this.deltaReferenceProperty.Value = new Option(true, DeltaReferenceMoniker);
			}
		}

		/// <summary>
		/// Runs the base disposal first, then the factory, then each listed option. Clearing the
		/// list afterwards leaves it empty.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			this.propertyFactory.Dispose();

			this.options.ForEach(o => o.Dispose());
			this.options.Clear();
		}
	}
}
