/*
 * Holds the settings for an audiogram table component (ear layout, transducer type, measurement
 * type, frequency category and an options object) as change-tracked properties that can be built
 * from defaults, copied from another instance or read from serialized data. Every constructor
 * passes through CtorHelper, which pulls initial values from a value chooser, replaces nulls with
 * defaults and builds the configuration items for the settings. When reading data, the stored
 * version selects the chooser; for versions 1.0 and 1.1 a converter then maps the old transducer
 * string onto the current transducer types once construction is done. Serialize always writes
 * version 1.2.
 */
namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	#region Namespaces

    using System;
	using System.Collections.Generic;
	using ValbeLia.GaldaLin.Domain.Model;
	using ValbeLia.IxtadorCore.Configurations;
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorCore.Framework;
	using ValbeLia.IxtadorCore.Framework.Property;
	using ValbeLia.IxtadorCore.Interfaces;
	using ValbeLia.IxtadorCore.Util;
	using ValbeLia.IxtadorSuiteCore.Properties;

    #endregion Namespaces
    
    public class AudiogramTableConfiguration : NotifyPropertyChanged, IComponentConfiguration, IAudiogramTableConfiguration
	{
		#region Fields

		/// <summary>
		/// Used as the serializer name in Serialize and as the context text in the converters'
		/// version errors.
		/// </summary>
		public const string Moniker = "AudiogramTableConfiguration";

		/// <summary>
		/// Written by Serialize and compared first in CreateValueChooser; data with any other
		/// version needs a converter class below or is rejected.
		/// </summary>
		private const string VersionValue = "1.2";

		/// <summary>
		/// Created in CtorHelper before any property; it owns all five properties, so
		/// serialization, change tracking and disposal all go through it.
		/// </summary>
		private PropertyFactory<AudiogramTableConfiguration> propertyFactory;

		private Property<Ear> layoutProperty;

		private Property<TransducerTypes> transducerTypeProperty;

		private Property<AudiogramTableTests> measurementTypeProperty;

		private Property<AudiogramTableOptions> audiogramTableOptionsProperty;

		private Property<FrequencyCategory> frequencyCategoryProperty;

		/// <summary>
		/// True when the source gave no transducer type and CtorHelper put in the AC default.
		/// </summary>
		private bool transducerTypeDefaulted;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Defaults: right ear, AC transducer, HearingLevel, a new options object and the Low
		/// frequency category.
		/// </summary>
		public AudiogramTableConfiguration()
		{
			var initializer = new Initializer { Layout = Ear.Right,
			                                    TransducerType = TransducerTypes.AC,
			                                    MeasurementType = AudiogramTableTests.HearingLevel,
			                                    AudiogramTableOptions = new AudiogramTableOptions(),
			                                    FrequencyCategory = FrequencyCategory.Low };
			CtorHelper(new DelegateValueChooser<IAudiogramTableConfiguration>(initializer));
		}
		
		/// <summary>
		/// Scalar settings are copied directly, while the options go through the
		/// AudiogramTableOptions constructor so the new instance does not hold other's options
		/// reference; a null other throws NullReferenceException on the first property read.
		/// </summary>
		public AudiogramTableConfiguration(AudiogramTableConfiguration other)
		{
			var initializer = new Initializer { Layout = other.Layout,
			                                    TransducerType = other.TransducerType,
			                                    MeasurementType = other.MeasurementType,
			                                    AudiogramTableOptions = new AudiogramTableOptions(other.AudiogramTableOptions),
			                                    FrequencyCategory = other.FrequencyCategory };
			CtorHelper(new DelegateValueChooser<IAudiogramTableConfiguration>(initializer));
		}

		public AudiogramTableConfiguration(IObjectSource objectSource)
		{
            // The chooser must be picked from the stored version before CtorHelper draws any
            // values from it.
            var valueChooser = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));
            CtorHelper(valueChooser);
            // Runs only after every property exists and null defaults are filled, so a converter
            // can read transducerTypeDefaulted and overwrite TransducerType.
            valueChooser.OnCompletion(this);
		}
		
		private void CtorHelper(IValueChooser<IAudiogramTableConfiguration> initialValueChooser)
		{
			// The factory gets OnPropertyChangedEvent as its change callback and must exist before
			// the CreateProperty calls that follow.
			propertyFactory = new PropertyFactory<AudiogramTableConfiguration>(OnPropertyChangedEvent);
            
			propertyFactory.CreateProperty<Ear>( LayoutPropertyName, out layoutProperty,
			                                                           initialValueChooser.Choose(x => x.Layout) );

            propertyFactory.CreateProperty<TransducerTypes>(TransducerTypePropertyName, out transducerTypeProperty,
			                                                     initialValueChooser.Choose(x => x.TransducerType));

            propertyFactory.CreateProperty<AudiogramTableTests>(TestTypePropertyName, out measurementTypeProperty,
                                                                     initialValueChooser.Choose(x => x.MeasurementType));

            propertyFactory.CreateProperty<FrequencyCategory>(FrequencyCategoryPropertyName, out frequencyCategoryProperty,
                                                                      initialValueChooser.Choose(x => x.FrequencyCategory));

            propertyFactory.CreateProperty<AudiogramTableOptions>(AudiogramtableOptionsPropertyName, out audiogramTableOptionsProperty,
			                                                           initialValueChooser.ChooseSerializable(x => x.AudiogramTableOptions));
			
			// These fallbacks cover a chooser that yields null for a setting, so every property
			// holds a value after CtorHelper.
			if ( layoutProperty.Value == null )
			{
				layoutProperty.Value = Ear.Right;
			}
			
			// Transducer is the only setting that records its defaulting: a version 1.0 file with
			// no new transducer value but Transducer "B71HighImpedance" gets AC here, and the flag
			// lets OnCompletion replace it with BC.
			if ( transducerTypeProperty.Value == null )
			{
				transducerTypeProperty.Value = TransducerTypes.AC;
				transducerTypeDefaulted = true;
			}
			
			if ( measurementTypeProperty.Value == null )
			{
				measurementTypeProperty.Value = AudiogramTableTests.HearingLevel;
			}

			if ( audiogramTableOptionsProperty.Value == null )
			{
				audiogramTableOptionsProperty.Value = new AudiogramTableOptions();
			}

			if ( frequencyCategoryProperty.Value == null )
			{
				frequencyCategoryProperty.Value = FrequencyCategory.DefaultValue;
			}

		    Header = Resources.AudiogramTablePropertiesPhrase;

            // Each mapper is built from a tuple table on its value type, pairing values with
            // strings for the list items.
            var testTypeMapper = new Mapper<AudiogramTableTests, string>(AudiogramTableTests.AudiogramTableTestsTuples);
            var transducerTypeMapper = new Mapper<TransducerTypes, string>( TransducerTypes.TransducerTypeTuples );
		    var frequencyCategoryMapper = new Mapper<FrequencyCategory, string>(FrequencyCategory.FrequencyCategoryTuples);

            // Items are built in the order ear, options, frequency range, test type, transducer;
            // all but the options item take a selector on this instance, while the options item
            // receives the options object present at this point.
            ConfigurationItems = new List<IConfigurationItem>
			{
                new EnumerationConfigurationItem<AudiogramTableConfiguration, Ear>(this, x => x.Layout, 
                    Resources.EarPhrase, Resources.LayoutToolTip, 
                    new Mapper<Ear, string>(Ear.EarTuples)),

                new OptionsConfigurationItem<AudiogramTableConfiguration, AudiogramTableOptions>(this, AudiogramTableOptions, 
                    Resources.AudiogramOptionsPhrase, Resources.AudiogramOptionsToolTip),

				new ListConfigurationItem<AudiogramTableConfiguration, FrequencyCategory>(this, x => x.FrequencyCategory, 
                    Resources.FrequencyRangePhrase, Resources.FrequencyRangePhrase, 
                    frequencyCategoryMapper),

				new ListConfigurationItem<AudiogramTableConfiguration, AudiogramTableTests>(this, x => x.MeasurementType, 
					Resources.TestTypePhrase, Resources.TestTypeToolTip, 
					testTypeMapper),
                
                new ListConfigurationItem<AudiogramTableConfiguration, TransducerTypes>(this, x => x.TransducerType, 
                    Resources.TransducerPhrase, Resources.TransducerTypeTooltip, 
                    transducerTypeMapper)
			};
		}
		
		#endregion Constructors

		#region Properties

		/// <summary>
		/// Names come from the property expressions, so renaming a property changes the key used
		/// for it in CreateProperty; these static fields are initialized before any constructor
		/// runs CtorHelper.
		/// </summary>
		public static readonly string LayoutPropertyName = GetPropertyName(x => x.Layout);
		public static readonly string FrequencyCategoryPropertyName = GetPropertyName(x => x.FrequencyCategory);
		public static readonly string TransducerTypePropertyName = GetPropertyName(x => x.TransducerType);

		public static readonly string TestTypePropertyName = GetPropertyName( x => x.MeasurementType );
        public static readonly string AudiogramtableOptionsPropertyName = GetPropertyName(x => x.AudiogramTableOptions);

        public List<IConfigurationItem> ConfigurationItems { get; private set; }
		
		public string Header { get; private set; }

        public TransducerTypes TransducerType
        {
            get { return transducerTypeProperty.Value; }
            set { transducerTypeProperty.Value = value; }
        }

        public AudiogramTableTests MeasurementType
		{
			get { return measurementTypeProperty.Value; }
			set { measurementTypeProperty.Value = value; }
		}

		public AudiogramTableOptions AudiogramTableOptions
		{
			get { return audiogramTableOptionsProperty.Value; }
			set { audiogramTableOptionsProperty.Value = value; }
		}

		public Ear Layout
		{
			get { return layoutProperty.Value; }
			set { layoutProperty.Value = value; }
		}
        
		public FrequencyCategory FrequencyCategory
		{
			get { return frequencyCategoryProperty.Value; }
			set { frequencyCategoryProperty.Value = value; }
		}

		#endregion Properties

		#region Methods

        /// <summary>
        /// Writes the name, then version 1.2, then every property through the factory, matching
        /// what CreateValueChooser reads back.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Reports the factory's combined change state for the five properties.
        /// </summary>
        public bool IsChanged()
        { 
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
		}
		
		/// <summary>
		/// The lambda returns object, so value-type properties are boxed in the expression;
		/// TypeUtil extracts the name from it.
		/// </summary>
		private static string GetPropertyName(System.Linq.Expressions.Expression<Func<AudiogramTableConfiguration, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}
		
		/// <summary>
		/// Compares the stored version in turn with 1.2, 1.0 and 1.1 and returns the matching
		/// chooser; the converters read the version again themselves.
		/// </summary>
		private static DeserializerValueChooser<AudiogramTableConfiguration> CreateValueChooser(IObjectSource objectSource)
		{
			var version = SerializableUtil.ReadVersion(objectSource);
			if (version == VersionValue)
			{
				return new DeserializerValueChooser<AudiogramTableConfiguration>(objectSource);
			}
			if (Version10ToVersion12.OldVersionValue == version)
            {
                return new Version10ToVersion12(objectSource);
            }
            if (Version11ToVersion12.OldVersionValue == version)
            {
                return new Version11ToVersion12(objectSource);
            }

		    // Any other version, including a null one, ends here, because none of the three
		    // comparisons matches.
		    throw new FrameworkException(SerializableUtil.NewerDataPhrase, "Audiogram Table Configuration");
		}

		/// <summary>
		/// Disposes the factory first, then each configuration item, then empties the list.
		/// </summary>
		public void Dispose()
        {
            propertyFactory.Dispose();
			ConfigurationItems.ForEach(item => item.Dispose());
			ConfigurationItems.Clear();
        }

	    /// <summary>
	    /// Plain holder for the default and copy constructors; DelegateValueChooser reads the
	    /// initial values from it.
	    /// </summary>
	    private class Initializer : IAudiogramTableConfiguration
        {
            public Ear Layout { get; set; }
            public TransducerTypes TransducerType { get; set; }
			public AudiogramTableTests MeasurementType { get; set; }
			public AudiogramTableOptions AudiogramTableOptions { get; set; }
			public FrequencyCategory FrequencyCategory { get; set; }
		}
        
        /// <summary>
        /// Reads version 1.0 data through the base chooser and, after construction, converts the
        /// stored Transducer string.
        /// </summary>
        private class Version10ToVersion12 : DeserializerValueChooser<AudiogramTableConfiguration>
        {
            public new const string OldVersionValue = "1.0";

            private const string TransducerMoniker = "Transducer";
            private const string OldSpeakerTransducerString = "FreeFieldPower";
            private const string OldInsertsTransducerString = "EAR3AHighImpedance";
            private const string OldBoneTransducerString = "B71HighImpedance";
            /// <summary>
            /// The out assignment from Choose in the constructor replaces this empty value;
            /// OnCompletion checks for a null result.
            /// </summary>
            private string transducerString = string.Empty;

            public Version10ToVersion12(IObjectSource objectSource) : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                // The version is read and checked again here, so the class throws for anything but
                // 1.0, a null version included.
                var version = SerializableUtil.ReadVersion(this.objectSource);
                if ((null == version) || (version != OldVersionValue))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, AudiogramTableConfiguration.Moniker);
                }
                
                this.objectSource.Choose(TransducerMoniker, out transducerString);
            }

            public override void OnCompletion(AudiogramTableConfiguration configuration)
            {
                // Converts only when the loaded transducer is null or was filled with the AC
                // default, so a transducer value stored in the data is kept.
                if ((null == configuration.TransducerType || configuration.transducerTypeDefaulted) && transducerString != null)
                {
                    // Both the literal 1.0 strings and the OldTransducerTypes monikers are
                    // accepted; for example "FreeFieldPower" becomes Speakers and
                    // "EAR3AHighImpedance" becomes AC.
                    if (transducerString.Equals(OldSpeakerTransducerString) || transducerString.Equals(OldTransducerTypes.Speaker.Moniker))
                    {
                        configuration.TransducerType = TransducerTypes.Speakers;
                    }
                    else if (transducerString.Equals(OldInsertsTransducerString) || 
                             transducerString.Equals(OldTransducerTypes.Inserts.Moniker) || 
                             transducerString.Equals(OldTransducerTypes.Headphones.Moniker) ||
                             transducerString.Equals(OldTransducerTypes.HighHzHeadphones.Moniker))
                    {
                        configuration.TransducerType = TransducerTypes.AC;
                    }
                    else if (transducerString.Equals(OldBoneTransducerString) || transducerString.Equals(OldTransducerTypes.Bone.Moniker))
                    {
                        configuration.TransducerType = TransducerTypes.BC;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same as the 1.0 converter, except that it accepts only the OldTransducerTypes monikers,
        /// not the three literal strings.
        /// </summary>
        private class Version11ToVersion12 : DeserializerValueChooser<AudiogramTableConfiguration>
        {
            public new const string OldVersionValue = "1.1";

            private const string TransducerMoniker = "Transducer";
            private string transducerString = string.Empty;

            public Version11ToVersion12(IObjectSource objectSource) : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                var version = SerializableUtil.ReadVersion(this.objectSource);
                // Rejects any version other than 1.1, null included.
                if ((null == version) || (version != OldVersionValue))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, AudiogramTableConfiguration.Moniker);
                }

                this.objectSource.Choose(TransducerMoniker, out transducerString);
            }

            public override void OnCompletion(AudiogramTableConfiguration configuration)
            {
                // The same guard as for 1.0: only a null or defaulted transducer is changed, and a
                // null string changes nothing.
                if ((null == configuration.TransducerType || configuration.transducerTypeDefaulted) && transducerString != null)
                {
                    if (transducerString.Equals(OldTransducerTypes.Speaker.Moniker))
                    {
                        configuration.TransducerType = TransducerTypes.Speakers;
                    }
                    else if (transducerString.Equals(OldTransducerTypes.Inserts.Moniker) ||
                             transducerString.Equals(OldTransducerTypes.Headphones.Moniker) ||
                             transducerString.Equals(OldTransducerTypes.HighHzHeadphones.Moniker))
                    {
                        configuration.TransducerType = TransducerTypes.AC;
                    }
                    else if (transducerString.Equals(OldTransducerTypes.Bone.Moniker))
                    {
                        configuration.TransducerType = TransducerTypes.BC;
                    }
                }
            }
        }
        #endregion Methods
	}
}
