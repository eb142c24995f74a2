/*
 * Holds the multi-frequency tympanometry settings (ear, graph option and table-display option) as
 * factory-created properties and exposes them to a settings UI as configuration items. Each
 * constructor wraps its source of values in a value chooser: fixed defaults, another
 * configuration, or a deserialization object source. It then hands the chooser to CtorHelper,
 * which creates the properties, replaces any null value with a default, and builds the items bound
 * to this instance. The property factory created there is what Serialize, IsChanged,
 * ResetIsChanged and Dispose all delegate to.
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

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
	public class MultiHzConfiguration : NotifyPropertyChanged, IComponentConfiguration, IMultiHzConfiguration
	{
        /// <summary>
        /// These names are derived once from property expressions rather than written as literals,
        /// and serve as the keys under which the factory creates each property.
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(p => p.Ear);
        public static readonly string MultiHzGraphOptionPropertyName = GetPropertyName(p => p.MultiHzGraphOption);
        public static readonly string ShowTableOptionPropertyName = GetPropertyName(p => p.ShowTableOption);

        /// <summary>
        /// Serialize writes VersionValue and Moniker ahead of the property values.
        /// </summary>
        public const string VersionValue = "1.0";
        public const string Moniker = "MultiHzConfiguration";

	    /// <summary>
	    /// Created in CreateProperties, which also fills the three Property fields below through
	    /// it.
	    /// </summary>
	    private PropertyFactory<MultiHzConfiguration> propertyFactory;

        private Property<Ear> earProperty;
        private Property<MultiHzGraphOption> multiHzGraphOptionProperty;
        private Property<ShowTableOption> showTableOptionProperty;

        public MultiHzConfiguration()
	    {
		    // The defaults go through an Initializer, so they reach the properties by the same
		    // DelegateValueChooser path as the copy constructor.
		    Initializer initializer = new Initializer {
                Ear = Ear.Right,
                MultiHzGraphOption = MultiHzGraphOption.Tone226Hz,
                ShowTableOption = new ShowTableOption()
            };
		
            CtorHelper(new DelegateValueChooser<IMultiHzConfiguration>(initializer));
        }

        /// <summary>
        /// The other configuration's three values are read directly, so other must not be null.
        /// </summary>
        public MultiHzConfiguration(IMultiHzConfiguration other)
        {
            Initializer initializer = new Initializer {
                Ear = other.Ear,
                MultiHzGraphOption = other.MultiHzGraphOption,
                ShowTableOption = other.ShowTableOption
            };
		
            CtorHelper(new DelegateValueChooser<IMultiHzConfiguration>(initializer));
        }

        public MultiHzConfiguration(IObjectSource objectSource)
        {
            // Values come from the object source; any left null are replaced with defaults by
            // SetDefaultValueOnMissingOptions.
            CtorHelper(new DeserializerValueChooser<IMultiHzConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<IMultiHzConfiguration> valueChooser)
        {
            // CreateProperties must run first, because it assigns the property fields that
            // SetDefaultValueOnMissingOptions reads and the items below bind to.
            CreateProperties(valueChooser);
            SetDefaultValueOnMissingOptions();

            Header = Resources.MultiHzPropertiesPhrase;

            // Each mapper is built from option/moniker pairs, for example (Tone226Hz, "Tone226Hz")
            // for the graph option.
            var earMapper = new Mapper<Ear, string>(Ear.EarTuples);
            var multiHzGraphMapper = new Mapper<MultiHzGraphOption, string>(MultiHzGraphOption.MultiHzGraphOptionTuples);

            // The items are built after the defaults are applied. Unlike the other two items, the
            // table item receives the current ShowTableOption instance rather than a property
            // expression.
            var configurationItems = new List<IConfigurationItem> {
                new EnumerationConfigurationItem<MultiHzConfiguration, Ear> (
                    this,
                    p => p.Ear,
                    Resources.EarPhrase,
                    Resources.LayoutToolTip,
                    earMapper
                ),
                new EnumerationConfigurationItem<MultiHzConfiguration, MultiHzGraphOption> (
                    this,
                    p => p.MultiHzGraphOption,
                    Resources.GraphPhrase,
                    Resources.MultiHzGraphToolTip,
                    multiHzGraphMapper
                ),
                new OptionsConfigurationItem<MultiHzConfiguration, ShowTableOption>(
                    this,
                    ShowTableOption,
                    Resources.ShowTablePhrase,
                    Resources.ShowTableToolTip
                )
            };

            ConfigurationItems = configurationItems;
        }

        /// <summary>
        /// Falls back to Ear.Right, Tone226Hz and a new ShowTableOption for each property the
        /// chooser left null; values that are already present are kept.
        /// </summary>
        private void SetDefaultValueOnMissingOptions()
        {
            if (earProperty.Value == null) { earProperty.Value = Ear.Right; }
            if (multiHzGraphOptionProperty.Value == null) { multiHzGraphOptionProperty.Value = MultiHzGraphOption.Tone226Hz; }
            if (showTableOptionProperty.Value == null) { showTableOptionProperty.Value = new ShowTableOption(); }
        }

        private void CreateProperties(IValueChooser<IMultiHzConfiguration> valueChooser)
        {
            // The factory is given this object's change-notification method, and each
            // CreateProperty call stores a new property in its out field, initialised from the
            // chooser's value.
            propertyFactory = new PropertyFactory<MultiHzConfiguration>(this.OnPropertyChangedEvent);
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, valueChooser.ChooseSerializable(p => p.Ear));
            propertyFactory.CreateProperty(MultiHzGraphOptionPropertyName, out multiHzGraphOptionProperty, valueChooser.ChooseSerializable(p => p.MultiHzGraphOption));
            propertyFactory.CreateProperty(ShowTableOptionPropertyName, out showTableOptionProperty, valueChooser.ChooseSerializable(p => p.ShowTableOption));
        }

        /// <summary>
        /// The value lives in the factory-created Property object, not in a field of this class.
        /// </summary>
        public Ear Ear
        {
            get { return earProperty.Value; }
            set { earProperty.Value = value; }
        }

        public MultiHzGraphOption MultiHzGraphOption
        {
            get { return multiHzGraphOptionProperty.Value; }
            set { multiHzGraphOptionProperty.Value = value; }
        }

        public ShowTableOption ShowTableOption
        {
            get { return showTableOptionProperty.Value; }
            set { showTableOptionProperty.Value = value; }
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

	    public string Header { get; private set; }

	    /// <summary>
	    /// Used by the static name fields to turn a property expression into that property's name.
	    /// </summary>
	    private static string GetPropertyName(Expression<Func<MultiHzConfiguration, object>> propertyExpression)
	    {
	        return TypeUtil.GetPropertyName(propertyExpression);
	    }

        /// <summary>
        /// Save the state of the component to a serializer
        /// </summary>
        /// <param name="serializer"></param>
        public void Serialize(ISerializer serializer)
        {
            // Name and version are written before the property values.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Disposes the factory first, then each configuration item, and finally empties the item
        /// list.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Carries the three values into DelegateValueChooser; it implements the interface only for
        /// that purpose.
        /// </summary>
        private class Initializer : IMultiHzConfiguration
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public Ear Ear { get; set; }
            public MultiHzGraphOption MultiHzGraphOption { get; set; }
            public ShowTableOption ShowTableOption { get; set; }

            public void Dispose()
            {
            }
        }
	}
}
