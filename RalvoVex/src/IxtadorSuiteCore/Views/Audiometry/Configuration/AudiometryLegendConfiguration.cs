/*
 * Holds the audiogram legend settings as change-tracked properties and exposes them to
 * serialization and to a configuration UI: a legend options object, a primary ear and a symbol
 * set. Each of the three public constructors builds an initial-value source and passes it to one
 * shared helper. The source holds defaults, a copy of another instance, or values read from an
 * object source. The helper creates the properties, replaces any null values with defaults and
 * then builds the configuration items. The public properties read and write the backing property
 * objects, whose factory raises change notifications and tracks changes since the last reset.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using JetBrains.Annotations;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration
{
    public class AudiometryLegendConfiguration
        : NotifyPropertyChanged,
          IComponentConfiguration,
          IAudiometryLegendConfiguration
    {
        public const string Moniker = "AudiometryLegendConfiguration";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Owns all three properties, so serialization, change tracking and disposal each act on
        /// the whole set through this one factory.
        /// </summary>
        private PropertyFactory<AudiogramConfiguration> propertyFactory;
        private Property<AudiometryLegendOptions> audiometryLegendOptionsProperty;
        private Property<Ear> primaryEarProperty;
        private Property<SymbolSets> symbolSetProperty;

        /// <summary>
        /// A plain value holder implementing the same interface, so a DelegateValueChooser can read
        /// starting values through the same selector lambdas used when deserializing.
        /// </summary>
        private class Initializer : IAudiometryLegendConfiguration
        {
            [UsedImplicitly]
            public Ear PrimaryEar { get; set; }

            [UsedImplicitly]
            public AudiometryLegendOptions AudiometryLegendOptions { get; set; }

            [UsedImplicitly]
            public SymbolSets SymbolSet { get; set; }
        }

        public AudiometryLegendConfiguration()
        {
            // These match the defaults SetDefaultValueOnMissingOptions applies to nulls: fresh
            // legend options, right ear, USA symbols.
            var initializer = new Initializer
            {
                AudiometryLegendOptions = new AudiometryLegendOptions(),
                PrimaryEar = Ear.Right,
                SymbolSet = SymbolSets.USA
            };

            this.CtorHelper(new DelegateValueChooser<IAudiometryLegendConfiguration>(initializer));
        }

        public AudiometryLegendConfiguration(AudiometryLegendConfiguration other)
        {
            // The legend options go through their copy constructor, so the new instance does not
            // share a mutable options object with other.
            var initializer = new Initializer
            {
                AudiometryLegendOptions = new AudiometryLegendOptions(other.AudiometryLegendOptions),
                PrimaryEar = Ear.Right,
                SymbolSet = other.SymbolSet
            };

            this.CtorHelper(new DelegateValueChooser<IAudiometryLegendConfiguration>(initializer));
        }

        public AudiometryLegendConfiguration(IObjectSource objectSource)
        {
            // Whatever this source leaves null is replaced by a default in CtorHelper.
            this.CtorHelper(new DeserializerValueChooser<IAudiometryLegendConfiguration>(objectSource));
        }

        private void CtorHelper([NotNull] IValueChooser<IAudiometryLegendConfiguration> initialValueChooser)
        {
            this.Header = Properties.Resources.AudiogramLegendPropertiesPhrase;

            // Passing OnPropertyChangedEvent makes each property change surface as a
            // PropertyChanged notification from this object.
            this.propertyFactory = new PropertyFactory<AudiogramConfiguration>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(AudiometryLegendOptionsPropertyName,
                                                out this.audiometryLegendOptionsProperty,
                                                initialValueChooser.ChooseSerializable(x => x.AudiometryLegendOptions));

            this.propertyFactory.CreateProperty(PrimaryEarPropertyName,
                                                out this.primaryEarProperty,
                                                initialValueChooser.Choose(x => x.PrimaryEar));

            this.propertyFactory.CreateProperty(SymbolSetPropertyName,
                                                out this.symbolSetProperty,
                                                initialValueChooser.Choose(x => x.SymbolSet));

            // Must run after all three properties exist and before the configuration items are
            // built, because the options item below reads audiometryLegendOptionsProperty.Value.
            this.SetDefaultValueOnMissingOptions();

            // Pairs each symbol set with its own Moniker, so the list item can convert between a
            // chosen SymbolSets value and its string.
            var symbolSetMapper = new Mapper<SymbolSets, string>(new[]
            {
                new Tuple<SymbolSets, string>(SymbolSets.Australia, SymbolSets.Australia.Moniker),
                new Tuple<SymbolSets, string>(SymbolSets.China, SymbolSets.China.Moniker),
                new Tuple<SymbolSets, string>(SymbolSets.HongKong, SymbolSets.HongKong.Moniker),
                new Tuple<SymbolSets, string>(SymbolSets.Israel, SymbolSets.Israel.Moniker),
                new Tuple<SymbolSets, string>(SymbolSets.UK, SymbolSets.UK.Moniker),
                new Tuple<SymbolSets, string>(SymbolSets.USA, SymbolSets.USA.Moniker)
            });

            // The options item is handed the options instance present at this point, so assigning
            // a new AudiometryLegendOptions later through the setter does not change the instance
            // this item holds.
            this.ConfigurationItems = new List<IConfigurationItem>
            {
                new ListConfigurationItem<AudiometryLegendConfiguration, SymbolSets>(this,x => x.SymbolSet,
                    Properties.Resources.AudiometrySymbolSetPhrase,
                    Properties.Resources.AudiometrySymbolSetTooltip,
                    symbolSetMapper),
                new OptionsConfigurationItem<AudiometryLegendConfiguration, AudiometryLegendOptions>(this,
                this.audiometryLegendOptionsProperty.Value,
                Properties.Resources.AudiometryLegendOpionsPhrase,
                Properties.Resources.AudiometryLegendOpionsToolTip),
            };
        }

        /// <summary>
        /// Each null is checked on its own, so a source missing one value keeps the other two.
        /// </summary>
        private void SetDefaultValueOnMissingOptions()
        {
            if (this.audiometryLegendOptionsProperty.Value == null)
            {
                this.audiometryLegendOptionsProperty.Value = new AudiometryLegendOptions();
            }

            if (this.primaryEarProperty.Value == null)
            {
                this.primaryEarProperty.Value = Ear.Right;
            }

            if (this.symbolSetProperty.Value == null)
            {
                this.symbolSetProperty.Value = SymbolSets.USA;
            }
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }
        public string Header { get; private set; }

        public Ear PrimaryEar
        {
            get { return this.primaryEarProperty.Value; }
            set { this.primaryEarProperty.Value = value; }
        }

        /// <summary>
        /// The name and version are written first, then the factory writes every property value.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// True if any of the three properties changed since the last ResetIsChanged.
        /// </summary>
        public bool IsChanged()
        {
            return this.propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Items are disposed before the list is cleared so none is dropped undisposed; a second
        /// call finds an empty list.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();
            this.ConfigurationItems.ForEach(item => item.Dispose());
            this.ConfigurationItems.Clear();
        }

        /// <summary>
        /// Turns a lambda such as x =&gt; x.SymbolSet into the property's name, so the name keys
        /// used by the factory follow any rename of the property.
        /// </summary>
        private static string GetPropertyName(
            System.Linq.Expressions.Expression<Func<AudiometryLegendConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Static fields are initialized before any instance exists, so these names are ready when
        /// CtorHelper passes them to CreateProperty.
        /// </summary>
        public static readonly string AudiometryLegendOptionsPropertyName =
            GetPropertyName(x => x.AudiometryLegendOptions);

        public AudiometryLegendOptions AudiometryLegendOptions
        {
            get { return this.audiometryLegendOptionsProperty.Value; }
            set { this.audiometryLegendOptionsProperty.Value = value; }
        }

        public static readonly string PrimaryEarPropertyName = GetPropertyName(x => x.PrimaryEar);

        public static readonly string SymbolSetPropertyName = GetPropertyName(x => x.SymbolSet);

        public SymbolSets SymbolSet
        {
            get { return this.symbolSetProperty.Value; }
            set { this.symbolSetProperty.Value = value; }
        }
    }
}
