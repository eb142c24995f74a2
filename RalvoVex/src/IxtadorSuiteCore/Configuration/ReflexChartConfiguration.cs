/*
 * Holds the reflex chart settings (ear layout, probe tone, ml scale, time base and admittance
 * status) as change-tracked properties from a PropertyFactory, and offers two of them, ear and
 * probe tone, as editable configuration items. Each public constructor only decides where starting
 * values come from: fixed defaults, another instance, or an object source. All three then run
 * CtorHelper, which builds the properties and the items. The accessors read and write the Property
 * objects, so IsChanged, ResetIsChanged and Serialize all work through the factory. Dispose
 * releases the factory and every item.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class ReflexChartConfiguration : NotifyPropertyChanged, IComponentConfiguration, IReflexChartConfiguration, ITympanometryBaseConfiguration
    {
        /// <summary>
        /// Set as the serializer name in Serialize, naming this object in its stored form.
        /// </summary>
        public const string Moniker = "ReflexChartConfiguration";

        /// <summary>
        /// Format version written ahead of the property values in Serialize.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Names come from lambda expressions, so they follow a rename of the property; CtorHelper
        /// passes them as the name of each Property.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string MlScalePropertyName = GetPropertyName(p => p.MlScale);
        public static readonly string TimeBasePropertyName = GetPropertyName(p => p.TimeBase);
        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(p => p.AdmittanceStatus);

        /// <summary>
        /// Owns every Property below; created in CtorHelper and given OnPropertyChangedEvent from
        /// the NotifyPropertyChanged base.
        /// </summary>
        private PropertyFactory<ReflexChartConfiguration> propertyFactory;

        /// <summary>
        /// Backs Layout; the field name differs from the property name, but the Property is created
        /// under LayoutPropertyName.
        /// </summary>
        private Property<Ear> graphLayoutProperty;
        private Property<ProbeTone> probeToneProperty;
        private Property<ReflexMlScale> mlScaleProperty;
        private Property<ReflexTimeBaseScale> timeBaseProperty;
        private Property<AdmittanceStatus> admittanceStatusProperty;

        public ReflexChartConfiguration()
        {
            // Fixed defaults: ProbeTone and AdmittanceStatus take their enumerations' own
            // DefaultValue, while the other three are chosen here.
            var initializer = new Initializer
            {
                Layout = Ear.Right,
                ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                MlScale = ReflexMlScale.Nl16,
                TimeBase = ReflexTimeBaseScale.B15,
                AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue
            };
            // The initializer only supplies values; CtorHelper reads it once per property through
            // Choose.
            CtorHelper(new DelegateValueChooser<IReflexChartConfiguration>(initializer));
        }

        /// <summary>
        /// Copies the five values from other into a fresh initializer, so the new instance gets its
        /// own properties and items rather than sharing those of other.
        /// </summary>
        public ReflexChartConfiguration(ReflexChartConfiguration other)
        {
            var initializer = new Initializer
            {
                Layout = other.Layout,
                ProbeTone = other.ProbeTone,
                MlScale = other.MlScale,
                TimeBase = other.TimeBase,
                AdmittanceStatus = other.AdmittanceStatus
            };
            CtorHelper(new DelegateValueChooser<IReflexChartConfiguration>(initializer));
        }

        /// <summary>
        /// Starting values come from objectSource through a DeserializerValueChooser instead of an
        /// initializer.
        /// </summary>
        public ReflexChartConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IReflexChartConfiguration>(objectSource));
        }

        /// <summary>
        /// Only Layout and ProbeTone are offered as items; MlScale, TimeBase and AdmittanceStatus
        /// are reached through their properties alone.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }
        public string Header { get; private set; }

        /// <summary>
        /// Each accessor goes straight to its Property, so the values live only in the Property
        /// objects the factory holds.
        /// </summary>
        public Ear Layout { get => graphLayoutProperty.Value; set => graphLayoutProperty.Value = value; }
        public ProbeTone ProbeTone { get => probeToneProperty.Value; set => probeToneProperty.Value = value; }
        public ReflexMlScale MlScale { get => mlScaleProperty.Value; set => mlScaleProperty.Value = value; }
        public ReflexTimeBaseScale TimeBase { get => timeBaseProperty.Value; set => timeBaseProperty.Value = value; }
        public AdmittanceStatus AdmittanceStatus { get => admittanceStatusProperty.Value; set => admittanceStatusProperty.Value = value; }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            // The version goes out before the property values.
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
        /// Must run from every constructor before any accessor is used, since the accessors
        /// dereference the Property fields created here. Each Property takes its start value from
        /// the chooser via Choose with the matching lambda; from the default constructor, for
        /// example, Layout starts as Ear.Right.
        /// </summary>
        private void CtorHelper(IValueChooser<IReflexChartConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<ReflexChartConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(LayoutPropertyName, out graphLayoutProperty, initialValueChooser.Choose(p => p.Layout));
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty, initialValueChooser.Choose(p => p.ProbeTone));
            propertyFactory.CreateProperty(MlScalePropertyName, out mlScaleProperty, initialValueChooser.Choose(p => p.MlScale));
            propertyFactory.CreateProperty(TimeBasePropertyName, out timeBaseProperty, initialValueChooser.Choose(p => p.TimeBase));
            propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty, initialValueChooser.Choose(p => p.AdmittanceStatus));

            Header = Resources.ReflexGrowthGraphPropertiesPhrase;

            // Mappers pair each enumeration value with its moniker string from the type's tuple
            // list, for use by the items below.
            Mapper<Ear, string> layoutMapper = new Mapper<Ear, string>(Ear.EarTuples);
            Mapper<ProbeTone, string> toneMapper = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);

            // Items are bound to this instance by lambda, so edits made through them land on
            // Layout and ProbeTone.
            var configurationItemList = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<ReflexChartConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip, layoutMapper),
                new EnumerationConfigurationItem<ReflexChartConfiguration, ProbeTone>(this, p => p.ProbeTone, Resources.ProbeTonePhrase, Resources.ProbeToneToolTip, toneMapper)
            };

            ConfigurationItems = configurationItemList;
        }
        
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReflexChartConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The factory goes first; then each item is disposed and the list is emptied.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Plain holder of starting values for DelegateValueChooser; it keeps no change tracking of
        /// its own.
        /// </summary>
        private class Initializer : IReflexChartConfiguration, ITympanometryBaseConfiguration
        {
            public Ear Layout { get; set; }
            public ProbeTone ProbeTone { get; set; }
            public ReflexMlScale MlScale { get; set; }
            public ReflexTimeBaseScale TimeBase { get; set; }
            public AdmittanceStatus AdmittanceStatus { get; set; }
        }
    }
}
