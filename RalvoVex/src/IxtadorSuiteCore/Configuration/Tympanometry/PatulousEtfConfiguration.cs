/*
 * Holds the patulous ETF settings (ear, probe tone and graph layout) as properties created by a
 * PropertyFactory and exposes them to a settings UI as configuration items. The three constructors
 * differ only in the value chooser they build: one over fixed defaults, one over a copy of another
 * configuration, one over a deserialization object source. All three funnel into CtorHelper, which
 * creates the properties from the chooser, replaces null values with defaults, sets the header and
 * builds the items. Serialization, changed detection and disposal all go through the single
 * property factory created there.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
	public class PatulousEtfConfiguration: NotifyPropertyChanged, IPatulousEtfConfiguration, IComponentConfiguration
	{
        /// <summary>
        /// Names are taken from property expressions and used as the factory keys for the three
        /// properties.
        /// </summary>
        public static readonly string EarPropertyName = TypeUtil.GetPropertyName((PatulousEtfConfiguration p) => p.Ear);
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName((PatulousEtfConfiguration p) => p.ProbeTone);
        public static readonly string GraphLayoutPropertyName = TypeUtil.GetPropertyName((PatulousEtfConfiguration p) => p.GraphLayout);

        /// <summary>
        /// Version string for serialization
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Moniker for serialization
        /// </summary>
        public const string Moniker = "PatulousEtfConfiguration";

        /// <summary>
        /// Created in CtorHelper, which also fills the three Property fields below through it.
        /// </summary>
        private PropertyFactory<PatulousEtfConfiguration> propertyFactory;

        private Property<Ear> earProperty;
        private Property<ProbeTone> probeToneProperty;
        private Property<GraphLayout> graphLayoutProperty;


        /// <summary>
        /// Construct a PatulousEtfConfiguration object with default (predefined) values.
        /// </summary>
        public PatulousEtfConfiguration()
        {
            
            // These defaults (Right, Hz226, OneByOne) match the null fallbacks applied in
            // CtorHelper.
            var initializer = new Initializer {
                Ear = Ear.Right,
                ProbeTone = ProbeTone.Hz226,
                GraphLayout = GraphLayout.OneByOne
            };
		
            CtorHelper(new DelegateValueChooser<IPatulousEtfConfiguration>(initializer));
        }

        /// <summary>
        /// Carries values into DelegateValueChooser; it implements the interface only for that
        /// purpose.
        /// </summary>
        private class Initializer : IPatulousEtfConfiguration
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public Ear Ear { get; set; }
            public ProbeTone ProbeTone { get; set; }
            public GraphLayout GraphLayout { get; set; }
        }

        /// <summary>
        /// CTor from another IPatulousEtfConfiguration
        /// </summary>
        /// <param name="other"></param>
        public PatulousEtfConfiguration(IPatulousEtfConfiguration other)
        {
            // The other configuration's values are read directly, so other must not be null.
            var initializer = new Initializer {
                Ear = other.Ear,
                ProbeTone = other.ProbeTone,
                GraphLayout = other.GraphLayout
            };
		
            CtorHelper(new DelegateValueChooser<IPatulousEtfConfiguration>(initializer));
        }


        /// <summary>
        /// CTOR for deserialization
        /// </summary>
        /// <param name="objectSource">the ObjectSource to use</param>
        /// <seealso cref="ValbeLia.IxtadorCore.Framework.ObjectSource"/>
        public PatulousEtfConfiguration(IObjectSource objectSource)
        {
            // The chooser reads values from the object source; any that end up null are replaced
            // with defaults in CtorHelper.
            CtorHelper(new DeserializerValueChooser<IPatulousEtfConfiguration>(objectSource));
        }


        

        private void CtorHelper(IValueChooser <IPatulousEtfConfiguration> valueChooser)
        {
            // The factory is given this object's change-notification method, and each
            // CreateProperty call stores a new property in its out field, initialised from
            // whatever the chooser supplies for that member.
            propertyFactory = new PropertyFactory<PatulousEtfConfiguration>(this.OnPropertyChangedEvent);
            // The chooser decides where each value comes from: the Initializer for the first two
            // constructors, the object source for the third.
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, valueChooser.Choose(p=>p.Ear));
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty, valueChooser.Choose(p=>p.ProbeTone));
            propertyFactory.CreateProperty(GraphLayoutPropertyName, out graphLayoutProperty, valueChooser.Choose(p=>p.GraphLayout));
            
            // Any value still null after creation gets the same default the parameterless
            // constructor uses, so the items below are built against non-null values.
            if (earProperty.Value == null) { earProperty.Value = Ear.Right; }
            if (probeToneProperty.Value == null) {probeToneProperty.Value = ProbeTone.Hz226;}
            if (graphLayoutProperty.Value == null) { graphLayoutProperty.Value = GraphLayout.OneByOne; }

            // Header is a resource string shown with the UI layout.
            Header = Resources.PatulousETFPropertiesPhrase;

            // Each mapper is built from option/string pairs supplied by the option type itself.
            var earMapper = new Mapper<Ear, string>(Ear.EarTuples);
            var probeToneMapper = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);

            // Ear and ProbeTone become enumeration items, while GraphLayout becomes a list item
            // whose mapper is built inline from GraphLayout.PatulousGraphLayoutTuples.
            var configurationItems = new List<IConfigurationItem> {
                new EnumerationConfigurationItem<PatulousEtfConfiguration, Ear> (
                    this,
                    p => p.Ear,
                    Resources.EarPhrase,
                    Resources.LayoutToolTip,
                    earMapper
                ),
                new EnumerationConfigurationItem<PatulousEtfConfiguration, ProbeTone> (
                    this,
                    p => p.ProbeTone,
                    Resources.ProbeTonePhrase,
                    Resources.ProbeToneToolTip,
                    probeToneMapper
                ),
                new ListConfigurationItem<PatulousEtfConfiguration, GraphLayout>(
                    this,
                    p => p.GraphLayout,
                    Resources.GraphLayout,
                    Resources.GraphLayoutToolTip,
                    new Mapper<GraphLayout, string>(GraphLayout.PatulousGraphLayoutTuples)
                )
            };

            // The property is assigned only once every item has been constructed.
            ConfigurationItems = configurationItems;
        }


        /// <summary>
        /// Ear property
        /// </summary>
        public Ear Ear
        {
            // The value lives in the factory-created Property object, not in a field of this
            // class.
            get { return earProperty.Value; }
            set { earProperty.Value = value; }
        }


        /// <summary>
        /// Probe tone property.
        /// </summary>
        public ProbeTone ProbeTone
        {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }


        /// <summary>
        /// Graph layout property.
        /// </summary>
        public GraphLayout GraphLayout
        {
            get { return graphLayoutProperty.Value; }
            set { graphLayoutProperty.Value = value; }
        }


		/// <summary>
		/// List of IConfigurationItems
		/// </summary>
	    public List<IConfigurationItem> ConfigurationItems { get; private set; }

        /// <summary>
        /// Header to use with UI layout
        /// </summary>
		public string Header { get; private set; }

        #region serialization

        /// <summary>
        /// Save the state of the component to a serializer
        /// </summary>
        /// <param name="serializer"></param>
        public void Serialize(ISerializer serializer)
        {
            // Moniker and version are written before the property values.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region Changed detection
        /// <summary>
        /// Compute changed state
        /// </summary>
        /// <returns>True if changed, false otherwise</returns>
        /// <remarks>
        /// Should reset dirty before changing state of any monitored property
        /// </remarks>
        public bool IsChanged()
        {
            // The result comes entirely from the factory's tracking of the three properties.
            return propertyFactory.IsChanged();
        }

        /// <summary>
        /// Reset changed state to false
        /// </summary>
        public void ResetIsChanged()
        {
            // Clears the factory's changed state, so later edits can be detected from a clean
            // baseline.
            propertyFactory.ResetIsChanged();
        }
        #endregion

        #region IDisposable methods

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        public void Dispose()
        {
            // Disposes the factory first, then each configuration item, and finally empties the
            // item list.
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }
        #endregion
    }
}
