/*
 * Holds the editable settings of a reflex table: ear layout, probe tone, reflex options, table
 * rows, stimulus ear option and ipsi/contra layout. Each setting lives in a Property created by
 * one shared PropertyFactory, which receives the change callback, tracks whether anything changed
 * and serializes all properties together. The three public constructors differ only in where
 * initial values come from (fixed defaults, a copy of another instance, or a deserializing object
 * source). All of them then run CtorHelper, which creates the properties, fills in any nulls and
 * builds the configuration items bound to this instance. Dispose releases the factory and every
 * item.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class ReflexTableConfiguration : NotifyPropertyChanged, IComponentConfiguration, IDisposable,
        IReflexTableConfiguration, ICustomSerializable, ISerializable, IChanged
    {
        #region Members

        /// <summary>
        /// The names are taken from lambda expressions rather than string literals, so they follow
        /// property renames. CtorHelper registers each property under one of these names.
        /// </summary>
        public static readonly string ReflexLayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ReflexOptionsPropertyName = GetPropertyName(p => p.ReflexOptions);
        public static readonly string ReflexProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string ReflexTableRowsPropertyName = GetPropertyName(p => p.ReflexTableRows);
        public static readonly string StimulusEarOptionPropertyName = GetPropertyName(p => p.StimulusEarOption);
        public static readonly string ReflexIpsiContraLayoutPropertyName = GetPropertyName(p => p.ReflexIpsiContraLayout);

        /// <summary>
        /// Written as the serializer name in Serialize.
        /// </summary>
        public const string Moniker = "ReflexTableConfiguration";
        /// <summary>
        /// Written by Serialize ahead of the property values.
        /// </summary>
        private const string VersionValue = "1.0";
        private PropertyFactory<ReflexTableConfiguration> propertyFactory;
        private Property<Ear> reflexLayoutProperty;
        private Property<ReflexOptions> reflexOptionsProperty;
        private Property<ProbeTone> reflexProbeToneProperty;
        private Property<ReflexTableRows> reflexTableRowsProperty;
        private Property<StimulusEarOption> stimulusEarOptionProperty;
        private Property<ReflexIpsiContraLayout> reflexIpsiContraLayoutProperty;
        #endregion

        #region Constructors

        /// <summary>
        /// Plain implementation of the interface, used only as the value source for
        /// DelegateValueChooser. This lets the default and copy constructors reach CtorHelper
        /// through the same chooser-based path that deserialization uses.
        /// </summary>
        private class Initializer : IReflexTableConfiguration
        {
            public Ear Layout { get; set; }
            public ReflexOptions ReflexOptions { get; set; }
            public ProbeTone ProbeTone { get; set; }
            public ReflexTableRows ReflexTableRows { get; set; }
            public StimulusEarOption StimulusEarOption { get; set; }
            public ReflexIpsiContraLayout ReflexIpsiContraLayout { get; set; }
        }

        /// <summary>
        /// Layout starts at Ear.Right, ReflexOptions starts as a new instance, and every other
        /// setting starts at its enumeration's DefaultValue.
        /// </summary>
        public ReflexTableConfiguration()
        {
            var initializer = new Initializer
            {
                Layout = Ear.Right,
                ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                ReflexOptions = new ReflexOptions(),
                ReflexTableRows = Enumeration<ReflexTableRows>.DefaultValue,
                StimulusEarOption = Enumeration<StimulusEarOption>.DefaultValue,
                ReflexIpsiContraLayout = Enumeration<ReflexIpsiContraLayout>.DefaultValue
            };
            CtorHelper(new DelegateValueChooser<IReflexTableConfiguration>(initializer));
        }

        /// <summary>
        /// ReflexOptions is copied through its copy constructor, so the two configurations do not
        /// share one options object. The other values are assigned from other as they are.
        /// </summary>
        public ReflexTableConfiguration(ReflexTableConfiguration other)
        {
            var initializer = new Initializer
            {
                Layout = other.Layout,
                ProbeTone = other.ProbeTone,
                ReflexOptions = new ReflexOptions(other.ReflexOptions),
                ReflexTableRows = other.ReflexTableRows,
                StimulusEarOption = other.StimulusEarOption,
                ReflexIpsiContraLayout = other.ReflexIpsiContraLayout
            };
            CtorHelper(new DelegateValueChooser<IReflexTableConfiguration>(initializer));
        }

        /// <summary>
        /// Values are read through objectSource. Any property still null after reading is given its
        /// default by SetMissingOptionDefault.
        /// </summary>
        public ReflexTableConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IReflexTableConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<IReflexTableConfiguration> initialValueChooser)
        {
            // The factory is given OnPropertyChangedEvent as its change callback. It must exist
            // before any CreateProperty call, because each call registers its property with it.
            propertyFactory = new PropertyFactory<ReflexTableConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ReflexLayoutPropertyName, out reflexLayoutProperty,
                initialValueChooser.Choose(p => p.Layout));
            // ReflexOptions is the only value read with ChooseSerializable; the other five use
            // Choose.
            propertyFactory.CreateProperty(ReflexOptionsPropertyName, out reflexOptionsProperty,
                initialValueChooser.ChooseSerializable(p => p.ReflexOptions));
            propertyFactory.CreateProperty(ReflexProbeTonePropertyName, out reflexProbeToneProperty,
                initialValueChooser.Choose(p => p.ProbeTone));
            propertyFactory.CreateProperty(ReflexTableRowsPropertyName, out reflexTableRowsProperty,
                initialValueChooser.Choose(p => p.ReflexTableRows));
            propertyFactory.CreateProperty(StimulusEarOptionPropertyName, out stimulusEarOptionProperty,
                initialValueChooser.Choose(p => p.StimulusEarOption));
            propertyFactory.CreateProperty(ReflexIpsiContraLayoutPropertyName, out reflexIpsiContraLayoutProperty,
                initialValueChooser.Choose(p => p.ReflexIpsiContraLayout));

            SetMissingOptionDefault();

            Header = Resources.ReflexTablePropertiesPhrase;

            // Each mapper is built from the type's tuple table and pairs every enumeration value
            // with a string for display.
            var earMapper = new Mapper<Ear, string>(Ear.EarTuples);
            var probeToneMapper = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);
            var tableRowsMapper = new Mapper<ReflexTableRows, string>(ReflexTableRows.ReflexTableRowtTuples);
            var stimulusEarMapper = new Mapper<StimulusEarOption, string>(StimulusEarOption.StimulusEarOptionTuples);
            var ipsiContraLayoutMapper =
                new Mapper<ReflexIpsiContraLayout, string>(ReflexIpsiContraLayout.ReflexIpsiContraLayoutTuples);

            var items = new List<IConfigurationItem>();
            // Each enumeration item is bound to this instance through a property selector, a
            // label, a tooltip and a mapper. The order of the Add calls is the order of the items
            // in ConfigurationItems.
            items.Add(new EnumerationConfigurationItem<ReflexTableConfiguration, Ear>(this, p => p.Layout,
                Resources.EarPhrase, Resources.LayoutToolTip, earMapper));
            items.Add(new EnumerationConfigurationItem<ReflexTableConfiguration, ProbeTone>(this, p => p.ProbeTone,
                Resources.ProbeTonePhrase, Resources.ProbeToneToolTip, probeToneMapper));
            items.Add(new EnumerationConfigurationItem<ReflexTableConfiguration, ReflexTableRows>(this,
                p => p.ReflexTableRows, Resources.ReflexTableRowsPhrase, Resources.ReflexTableRowsTooltip,
                tableRowsMapper));
            // Unlike the enumeration items, this one is handed the current ReflexOptions object
            // rather than a selector lambda.
            items.Add(new OptionsConfigurationItem<ReflexTableConfiguration, ReflexOptions>(this, ReflexOptions,
                Resources.ReflexOptionsPhrase, Resources.ReflexOptionsToolTip));
            items.Add(new EnumerationConfigurationItem<ReflexTableConfiguration, StimulusEarOption>(this,
                p => p.StimulusEarOption, Resources.StimulusEarPhrase, Resources.StimulusEarTooltip,
                stimulusEarMapper));
            items.Add(new EnumerationConfigurationItem<ReflexTableConfiguration, ReflexIpsiContraLayout>(this,
                p => p.ReflexIpsiContraLayout, Resources.ReflexIpsiContraLayoutPhrase,
                Resources.ReflexIpsiContraLayoutPhrase, ipsiContraLayoutMapper));
            ConfigurationItems = items;
        }

        /// <summary>
        /// Replaces each null property with the same default the parameterless constructor uses.
        /// For example, a source with no layout ends with Layout equal to Ear.Right, and one with
        /// no options gets a new ReflexOptions.
        /// </summary>
        private void SetMissingOptionDefault()
        {
            if (reflexLayoutProperty.Value == null)
            {
                reflexLayoutProperty.Value = Ear.Right;
            }
            if (reflexProbeToneProperty.Value == null)
            {
                reflexProbeToneProperty.Value = Enumeration<ProbeTone>.DefaultValue;
            }
            if (reflexOptionsProperty.Value == null)
            {
                reflexOptionsProperty.Value = new ReflexOptions();
            }
            if (reflexTableRowsProperty.Value == null)
            {
                reflexTableRowsProperty.Value = Enumeration<ReflexTableRows>.DefaultValue;
            }
            if (stimulusEarOptionProperty.Value == null)
            {
                stimulusEarOptionProperty.Value = Enumeration<StimulusEarOption>.DefaultValue;
            }
            if (reflexIpsiContraLayoutProperty.Value == null)
            {
                reflexIpsiContraLayoutProperty.Value = Enumeration<ReflexIpsiContraLayout>.DefaultValue;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigned once, at the end of CtorHelper. Dispose disposes each item and empties the
        /// list.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        /// <summary>
        /// Every setting reads and writes through its Property object rather than a field, so the
        /// factory sees each assignment for change tracking and serialization.
        /// </summary>
        public Ear Layout
        {
            get { return reflexLayoutProperty.Value; }
            set { reflexLayoutProperty.Value = value; }
        }

        public ReflexOptions ReflexOptions
        {
            get { return reflexOptionsProperty.Value; }
            set { reflexOptionsProperty.Value = value; }
        }

        public ProbeTone ProbeTone
        {
            get { return reflexProbeToneProperty.Value; }
            set { reflexProbeToneProperty.Value = value; }
        }

        public ReflexTableRows ReflexTableRows
        {
            get { return reflexTableRowsProperty.Value; }
            set { reflexTableRowsProperty.Value = value; }
        }

        public StimulusEarOption StimulusEarOption
        {
            get { return stimulusEarOptionProperty.Value; }
            set { stimulusEarOptionProperty.Value = value; }
        }

        public ReflexIpsiContraLayout ReflexIpsiContraLayout
        {
            get { return reflexIpsiContraLayoutProperty.Value; }
            set { reflexIpsiContraLayoutProperty.Value = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the moniker as the name, then the version, then every property held by the
        /// factory. The IObjectSource constructor reads the values back by property name.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Change state belongs entirely to the factory. ResetIsChanged clears it.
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
        /// The factory is disposed first, then each item. Every configuration item must implement
        /// IDisposable, since the cast would otherwise throw InvalidCastException.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => ((IDisposable)item).Dispose());
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Gets the member name from the lambda through TypeUtil. The lambda returns object so that
        /// one signature fits properties of any type.
        /// </summary>
        private static string GetPropertyName(
            Expression<Func<ReflexTableConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<ReflexTableConfiguration>(propertyExpression);
        }

        #endregion
    }
}
