/*
 * Holds the settings of a reflex graph view as change-tracked properties and offers five of them
 * to an editor as configuration items. Each constructor builds a value chooser from fixed
 * defaults, from another instance or from archived data, then passes it to CtorHelper. CtorHelper
 * creates every property through one PropertyFactory, fills any null value with its default and
 * builds the item list. Archived data at version 1.2 is read directly. Versions 1.0 and 1.1 go
 * through converter choosers whose OnCompletion turns an old row count into a GraphLayout after
 * construction. Serialize writes the moniker and version, then hands the properties to the
 * factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
	/// <summary>
	/// Every public setting is stored in a Property&lt;T&gt; owned by propertyFactory, so change
	/// tracking, notification and serialization all go through that factory.
	/// </summary>
	public class ReflexGraphConfiguration : NotifyPropertyChanged, IComponentConfiguration, IReflexGraphConfiguration

	{
		#region Fields

		/// <summary>
		/// Set as the serializer name when writing and passed to the exception the converters throw
		/// on a version mismatch.
		/// </summary>
		public const string Moniker = "ReflexGraphConfiguration";

		/// <summary>
		/// Each name is taken from a property expression and passed to CreateProperty as that
		/// property's key, so it stays equal to the property's real name.
		/// </summary>
		public static readonly string LayoutPropertyName =
			GetPropertyName( p => p.Layout );

		public static readonly string ProbeTonePropertyName =
			GetPropertyName( p => p.ProbeTone );

		public static readonly string AdmittanceStatusPropertyName =
			GetPropertyName( p => p.AdmittanceStatus );

		public static readonly string StimulusEarOptionPropertyName =
			GetPropertyName( p => p.StimulusEarOption );

		public static readonly string ReflexGraphStimulusOptionsPropertyName =
			GetPropertyName( p => p.ReflexGraphStimulusOptions );

		public static readonly string GraphLayoutPropertyName =
			GetPropertyName( p => p.GraphLayout );

		public static readonly string MlScalePropertyName =
			GetPropertyName( p => p.MlScale );

		public static readonly string TimeBasePropertyName =
			GetPropertyName( p => p.TimeBase );

		/// <summary>
		/// Written by Serialize; CreateValueChooser compares the archived version against it to
		/// choose how to read older data.
		/// </summary>
		private const string VersionValue = "1.2";


		/// <summary>
		/// These fields are assigned only by CreateProperty in CtorHelper, so every accessor below
		/// depends on CtorHelper having run first.
		/// </summary>
		private Property<Ear> layoutProperty;
		private Property<ProbeTone> probeToneProperty;
		private Property<AdmittanceStatus> admittanceStatusProperty;
		private Property<StimulusEarOption> stimulusEarOptionProperty;
		private Property<ReflexGraphStimulusOptions> reflexGraphStimulusOptionsProperty;
		private Property<GraphLayout> graphLayoutProperty;
		private Property<ReflexMlScale> mlScaleProperty;
		private Property<ReflexTimeBaseScale> timeBaseProperty;

		/// <summary>
		/// Creates, tracks and serializes every property above and is disposed in Dispose.
		/// </summary>
		private PropertyFactory<ReflexGraphConfiguration> propertyFactory;

		#endregion



		/// <summary>
		/// Constructor
		/// </summary>
		public ReflexGraphConfiguration()
		{
			// These defaults match the ones SetMissingOptionDefault applies to null values.
			var initializer = new Initializer
			{
				Layout = Ear.Right,
				ProbeTone = Enumeration<ProbeTone>.DefaultValue,
				AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue,
				StimulusEarOption = Enumeration<StimulusEarOption>.DefaultValue,
				ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions(),
				GraphLayout = GraphLayout.OneByOne,
				MlScale = Views.Reflex.ReflexMlScale.Nl16,
				TimeBase = Views.Reflex.ReflexTimeBaseScale.B15
			};

			CtorHelper( new DelegateValueChooser<IReflexGraphConfiguration>( initializer ) );
		}


		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="other"></param>
		public ReflexGraphConfiguration( ReflexGraphConfiguration other )
		{
			// ReflexGraphStimulusOptions is built as a new instance from the other's options, so
			// the two configurations do not hold the same options object; the other values are
			// assigned as they are.
			var initializer = new Initializer
			{
				Layout = other.Layout,
				ProbeTone = other.ProbeTone,
				AdmittanceStatus = other.AdmittanceStatus,
				StimulusEarOption = other.StimulusEarOption,
				ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions( other.ReflexGraphStimulusOptions ),
				GraphLayout = other.GraphLayout,
				MlScale = other.MlScale,
				TimeBase = other.TimeBase
			};

			CtorHelper( new DelegateValueChooser<IReflexGraphConfiguration>( initializer ) );
		}


		/// <summary>
		/// Constructor that reads archived values (deserialization)
		/// </summary>
		/// <param name="objectSource"></param>
		public ReflexGraphConfiguration( IObjectSource objectSource )
		{
			// A version outside 1.0, 1.1 and 1.2 throws here, before any property exists.
			var valueChooser = CreateValueChooser( objectSource );
			CtorHelper( valueChooser );
			// Runs after CtorHelper, so a converter can overwrite GraphLayout on fully created
			// properties that already carry their defaults.
			valueChooser.OnCompletion( this );
		}


		private void CtorHelper( IValueChooser<IReflexGraphConfiguration> valueChooser )
		{
			// Property changes are routed to OnPropertyChangedEvent, which raises change
			// notifications on this object.
			propertyFactory = new PropertyFactory<ReflexGraphConfiguration>( OnPropertyChangedEvent );

			propertyFactory.CreateProperty( LayoutPropertyName, out layoutProperty,
				valueChooser.Choose( p => p.Layout ) );

			propertyFactory.CreateProperty( ProbeTonePropertyName, out probeToneProperty,
				valueChooser.Choose( p => p.ProbeTone ) );

			propertyFactory.CreateProperty( AdmittanceStatusPropertyName, out admittanceStatusProperty,
				valueChooser.Choose( p => p.AdmittanceStatus ) );

			propertyFactory.CreateProperty( StimulusEarOptionPropertyName, out stimulusEarOptionProperty,
				valueChooser.Choose( p => p.StimulusEarOption ) );

			// The options object is read with ChooseSerializable, while every other setting uses
			// Choose.
			propertyFactory.CreateProperty( ReflexGraphStimulusOptionsPropertyName, out reflexGraphStimulusOptionsProperty,
				valueChooser.ChooseSerializable( p => p.ReflexGraphStimulusOptions ) );

			propertyFactory.CreateProperty( GraphLayoutPropertyName, out graphLayoutProperty,
				valueChooser.Choose( p => p.GraphLayout ) );

			propertyFactory.CreateProperty( MlScalePropertyName, out mlScaleProperty,
				valueChooser.Choose( p => p.MlScale ) );

			propertyFactory.CreateProperty( TimeBasePropertyName, out timeBaseProperty,
				valueChooser.Choose( p => p.TimeBase ) );


			// Runs only after all eight properties exist, because it reads and writes each Value.
			SetMissingOptionDefault();
			Header = Resources.ReflexGrowthGraphPropertiesPhrase;


			//Map Enumerations to Strings...
			var earLookup = new Mapper<Ear, string>( Ear.EarTuples );
			// Each mapper pairs enumeration values with display strings for its configuration
			// item.
			var probeToneLookup = new Mapper<ProbeTone, string>( ProbeTone.ProbeToneTuples );
			var stimulusEarLookup = new Mapper<StimulusEarOption, string>( Configuration.Reflex.StimulusEarOption.StimulusEarOptionTuples );


			// Only Layout, ProbeTone, StimulusEarOption, the stimulus options and GraphLayout
			// become items; AdmittanceStatus, MlScale and TimeBase get none.
			var configurationItems = new List<IConfigurationItem>
			{
				new EnumerationConfigurationItem<ReflexGraphConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase,
					Resources.LayoutToolTip,
					earLookup),

				new EnumerationConfigurationItem<ReflexGraphConfiguration, ProbeTone>(this, p => p.ProbeTone,
					Resources.ProbeTonePhrase,
					Resources.ProbeToneToolTip,
					probeToneLookup),

				new EnumerationConfigurationItem<ReflexGraphConfiguration, StimulusEarOption>(this, p => p.StimulusEarOption,
					Resources.StimulusEarPhrase,
					Resources.StimulusEarTooltip, stimulusEarLookup),

				new OptionsConfigurationItem<ReflexGraphConfiguration, ReflexGraphStimulusOptions>( this,
					ReflexGraphStimulusOptions,
					Resources.StimulusOptionsPhrase, Resources.StimulusOptionsTooltip ),

				new ListConfigurationItem<ReflexGraphConfiguration, GraphLayout>( this, p => p.GraphLayout,
					Resources.GraphLayout,
					Resources.GraphLayoutToolTip, new Mapper<GraphLayout, string>( GraphLayout.ReflexGraphLayoutTuples ) )
			};
			// Dispose walks this list, so it is non-null once any constructor returns.
			ConfigurationItems = configurationItems;
		}


		/// <summary>
		/// Assigns the default value for any option that is missing.
		/// </summary>
		private void SetMissingOptionDefault()
		{
			// Each check replaces a null value, such as a setting absent from archived data, with
			// the same default the parameterless constructor uses.
			if ( layoutProperty.Value == null )
			{
				layoutProperty.Value = Ear.Right;
			}

			if ( probeToneProperty.Value == null )
			{
				probeToneProperty.Value = Enumeration<ProbeTone>.DefaultValue;
			}

			if ( admittanceStatusProperty.Value == null )
			{
				admittanceStatusProperty.Value = Enumeration<AdmittanceStatus>.DefaultValue;
			}

			if ( stimulusEarOptionProperty.Value == null )
			{
				stimulusEarOptionProperty.Value = Enumeration<StimulusEarOption>.DefaultValue;
			}

			if ( reflexGraphStimulusOptionsProperty.Value == null )
			{
				// Goes through the public setter, which writes the same Property as the other
				// branches.
				ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions();
			}

			if ( graphLayoutProperty.Value == null )
			{
				graphLayoutProperty.Value = GraphLayout.OneByOne;
			}

			if ( mlScaleProperty.Value == null )
			{
				mlScaleProperty.Value = Views.Reflex.ReflexMlScale.Nl16;
			}

			if ( timeBaseProperty.Value == null )
			{
				timeBaseProperty.Value = Views.Reflex.ReflexTimeBaseScale.B15;
			}
		}


		#region IReflexGraphConfiguration

		/// <summary>
		/// Filled once by CtorHelper with five items.
		/// </summary>
		public List<IConfigurationItem> ConfigurationItems { get; private set; }


		public string Header { get; private set; }


		/// <summary>
		/// Each accessor forwards to its Property's Value, so a set reaches the factory's change
		/// tracking and notification.
		/// </summary>
		public Ear Layout
		{
			get => layoutProperty.Value;

			set => layoutProperty.Value = value;
		}


		public ProbeTone ProbeTone
		{
			get => probeToneProperty.Value;

			set => probeToneProperty.Value = value;
		}


		public AdmittanceStatus AdmittanceStatus
		{
			get => admittanceStatusProperty.Value;

			set => admittanceStatusProperty.Value = value;
		}


		public StimulusEarOption StimulusEarOption
		{
			get => stimulusEarOptionProperty.Value;

			set => stimulusEarOptionProperty.Value = value;
		}


		public ReflexGraphStimulusOptions ReflexGraphStimulusOptions
		{
			get => reflexGraphStimulusOptionsProperty.Value;

			set => reflexGraphStimulusOptionsProperty.Value = value;
		}


		public GraphLayout GraphLayout
		{
			get => graphLayoutProperty.Value;

			set => graphLayoutProperty.Value = value;
		}


		public ReflexMlScale MlScale
		{
			get => mlScaleProperty.Value;

			set => mlScaleProperty.Value = value;
		}


		public ReflexTimeBaseScale TimeBase
		{
			get => timeBaseProperty.Value;

			set => timeBaseProperty.Value = value;
		}
		

		/// <summary>
		/// The moniker and version are written before the properties, because CreateValueChooser
		/// reads the version first when loading.
		/// </summary>
		public void Serialize( ISerializer serializer )
		{
			serializer.Name = Moniker;
			SerializableUtil.WriteVersion( serializer, VersionValue );
			propertyFactory.Serialize( serializer );
		}

		/// <summary>
		/// True when the factory reports a change in any property it created.
		/// </summary>
		public bool IsChanged()
		{
			return propertyFactory.IsChanged();
		}

		/// <summary>
		/// Clears the factory's change state, so IsChanged reports only changes made after this
		/// call.
		/// </summary>
		public void ResetIsChanged()
		{
			propertyFactory.ResetIsChanged();
		}


		#endregion


		/// <summary>
		/// Lets the static name fields use typed selectors; value-type results pass through the
		/// object-typed expression as well.
		/// </summary>
		private static string GetPropertyName( Expression<Func<ReflexGraphConfiguration, object>> propertyExpression )
		{
			return TypeUtil.GetPropertyName( propertyExpression );
		}

		/// <summary>
		/// Example: an archived "1.1" returns a Version11ToVersion12, while "1.3" matches no branch
		/// and throws.
		/// </summary>
		private static DeserializerValueChooser<ReflexGraphConfiguration> CreateValueChooser( IObjectSource objectSource )
		{
			var archivedVersion = SerializableUtil.ReadVersion( objectSource );

			if ( archivedVersion == VersionValue )
			{
				return new DeserializerValueChooser<ReflexGraphConfiguration>( objectSource );
			}

			if ( archivedVersion == Version10ToVersion12.Version10 )
			{
				return new Version10ToVersion12( objectSource );
			}

			if ( archivedVersion == Version11ToVersion12.Version11 )
			{
				return new Version11ToVersion12( objectSource );
			}

			throw new FrameworkException( SerializableUtil.NewerDataPhrase,
				Resources.ReflexArltGraphPropertiesPhrase );
		}

		/// <summary>
		/// Reads data archived at 1.1, where the layout was stored as a row count rather than a
		/// GraphLayout.
		/// </summary>
		private class Version11ToVersion12 : DeserializerValueChooser<ReflexGraphConfiguration>
		{
			public const string Version11 = "1.1";

			private const string RowCountMoniker = "RowCount";
			private const string MlScaleMoniker = "MlScale";
			private const string TimeBaseMoniker = "TimeBase";


			private readonly string rowCountValue;
			private readonly ReflexMlScale mlScaleValue;
			private readonly ReflexTimeBaseScale timeBaseValue;

			public Version11ToVersion12( IObjectSource objectSource )
				: base( objectSource )
			{
				// Keeps the verified source in the base class field that the reads below use.
				this.objectSource = ArgumentUtil.VerifyMandatoryArgument( objectSource, nameof( objectSource ) );

				// The version is read again and checked, so this converter throws if it is given
				// data of any other version.
				if ( SerializableUtil.ReadVersion( objectSource ) != Version11 )
				{
					throw new FrameworkException( SerializableUtil.NewerDataPhrase, Moniker );
				}

				// Reads the archived RowCount, MlScale and TimeBase entries into the fields.
				this.objectSource.Choose( RowCountMoniker, out rowCountValue );
				this.objectSource.Choose( MlScaleMoniker, out mlScaleValue );
				this.objectSource.Choose( TimeBaseMoniker, out timeBaseValue );
			}

			/// <summary>
			/// Called by the deserializing constructor after CtorHelper, so the properties exist
			/// when it sets them.
			/// </summary>
			public override void OnCompletion( ReflexGraphConfiguration configuration )
			{
				// Row count "1" gives OneByOne and "2" gives TwoByOne; any other value, including
				// null or "4", gives FourByOne.
				if ( rowCountValue == "1" )
				{
					configuration.GraphLayout = GraphLayout.OneByOne;
				}
				else if ( rowCountValue == "2" )
				{
					configuration.GraphLayout = GraphLayout.TwoByOne;
				}
				else
				{
					configuration.GraphLayout = GraphLayout.FourByOne;
				}

				// Only a value still null after construction is replaced; a scale that was read is
				// kept.
				if ( configuration.MlScale == null )
				{
					configuration.MlScale = ReflexMlScale.Nl16;
				}

				if ( configuration.TimeBase == null )
				{
					configuration.TimeBase = ReflexTimeBaseScale.B15;
				}
			}
		}


		/// <summary>
		/// Reads data archived at 1.0 and converts it the same way as Version11ToVersion12,
		/// checking for "1.0" instead.
		/// </summary>
		private class Version10ToVersion12 : DeserializerValueChooser<ReflexGraphConfiguration>
		{
			public const string Version10 = "1.0";

			private const string RowCountMoniker = "RowCount";
			private const string MlScaleMoniker = "MlScale";
			private const string TimeBaseMoniker = "TimeBase";


			private readonly string rowCountValue;
			private readonly ReflexMlScale mlScaleValue;
			private readonly ReflexTimeBaseScale timeBaseValue;

			public Version10ToVersion12( IObjectSource objectSource )
				: base( objectSource )
			{
				this.objectSource = ArgumentUtil.VerifyMandatoryArgument( objectSource, nameof( objectSource ) );

				if ( SerializableUtil.ReadVersion( objectSource ) != Version10 )
				{
					throw new FrameworkException( SerializableUtil.NewerDataPhrase, Moniker );
				}

				this.objectSource.Choose( RowCountMoniker, out rowCountValue );
				this.objectSource.Choose( MlScaleMoniker, out mlScaleValue );
				this.objectSource.Choose( TimeBaseMoniker, out timeBaseValue );
			}


			public override void OnCompletion( ReflexGraphConfiguration configuration )
			{
				// The same mapping as the 1.1 converter: "1" to OneByOne, "2" to TwoByOne,
				// anything else to FourByOne.
				if ( rowCountValue == "1" )
				{
					configuration.GraphLayout = GraphLayout.OneByOne;
				}
				else if ( rowCountValue == "2" )
				{
					configuration.GraphLayout = GraphLayout.TwoByOne;
				}
				else
				{
					configuration.GraphLayout = GraphLayout.FourByOne;
				}

				if ( configuration.MlScale == null )
				{
					configuration.MlScale = Views.Reflex.ReflexMlScale.Nl16;
				}

				if ( configuration.TimeBase == null )
				{
					configuration.TimeBase = Views.Reflex.ReflexTimeBaseScale.B15;
				}
			}
		}


		/// <summary>
		/// A plain holder of values; DelegateValueChooser reads from it with the same p =&gt; p.X
		/// selectors that CtorHelper passes.
		/// </summary>
		private class Initializer : IReflexGraphConfiguration
		{
			public Ear Layout { get; set; }

			public ProbeTone ProbeTone { get; set; }

			public AdmittanceStatus AdmittanceStatus { get; set; }

			public StimulusEarOption StimulusEarOption { get; set; }

			public ReflexGraphStimulusOptions ReflexGraphStimulusOptions { get; set; }

			public GraphLayout GraphLayout { get; set; }

			public ReflexMlScale MlScale { get; set; }

			public ReflexTimeBaseScale TimeBase { get; set; }


			public void Dispose()
			{
			}

			public event PropertyChangedEventHandler PropertyChanged;
		}


		/// <summary>
		/// Disposes the factory and then each item, and empties the list.
		/// </summary>
		public void Dispose()
		{
			propertyFactory.Dispose();
			ConfigurationItems.ForEach( item => item.Dispose() );
			ConfigurationItems.Clear();
		}
	}
}
