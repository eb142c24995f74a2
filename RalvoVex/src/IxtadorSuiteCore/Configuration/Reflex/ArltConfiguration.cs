/*
 * Holds the settings for one ARLT graph: the layout ear, probe tone, ml scale, time base and
 * admittance status. Each setting lives in a Property object made by a shared PropertyFactory,
 * which also serializes these settings, tracks changes to them and disposes them. The three
 * constructors differ only in where the starting values come from: fixed defaults, another
 * instance or an object source. Each hands a value chooser to CtorHelper, which builds the
 * properties and the list of editable configuration items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
    public class ArltConfiguration : NotifyPropertyChanged, IComponentConfiguration, IArltConfiguration
    {
        public const string Moniker = "ArltConfiguration";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Created in CtorHelper before any property and owns all five; Serialize, IsChanged,
        /// ResetIsChanged and Dispose all forward to it.
        /// </summary>
        private PropertyFactory<ArltConfiguration> propertyFactory;
        /// <summary>
        /// Backs the Layout property, whose value is an Ear.
        /// </summary>
        private Property<Ear> graphLayoutProperty;
        private Property<ProbeTone> probeToneProperty;
        private Property<ReflexMlScale> mlScaleProperty;
        private Property<ReflexTimeBaseScale> timeBaseProperty;
        private Property<AdmittanceStatus> admittanceStatusProperty;
        
        /// <summary>
        /// Each name is resolved from a lambda once, when the type initializes, so it is ready
        /// before any constructor passes it to CreateProperty.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string MlScalePropertyName = GetPropertyName(p => p.MlScale);
        public static readonly string TimeBasePropertyName = GetPropertyName(p => p.TimeBase);
        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(p => p.AdmittanceStatus);

        public ArltConfiguration()
        {
            // Defaults are the right ear, the Nl16 scale, the B1000 time base, and the enumeration
            // defaults for probe tone and admittance status.
            var initializer = new Initializer
            {
                Layout = Ear.Right, 
                ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                MlScale = ReflexMlScale.Nl16, 
                TimeBase = ReflexTimeBaseScale.B1000, 
                AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue
            };

            CtorHelper(new DelegateValueChooser<IArltConfiguration>(initializer));
        }

        /// <summary>
        /// Copies values through an Initializer rather than sharing other's Property objects, so
        /// the new instance gets its own properties; a null other throws when its Layout is read.
        /// </summary>
        public ArltConfiguration(ArltConfiguration other)
        {
            var initializer = new Initializer
            {
                Layout = other.Layout, 
                ProbeTone = other.ProbeTone, 
                MlScale = other.MlScale, 
                TimeBase = other.TimeBase, 
                AdmittanceStatus = other.AdmittanceStatus
            };

            CtorHelper(new DelegateValueChooser<IArltConfiguration>(initializer));
        }

        /// <summary>
        /// Starting values come from the object source through the deserializing chooser instead of
        /// from an Initializer.
        /// </summary>
        public ArltConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IArltConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<IArltConfiguration> initialValueChooser)
        {
            // Must run first, because every CreateProperty call below goes through this factory,
            // which is given OnPropertyChangedEvent as its change callback.
            this.propertyFactory = new PropertyFactory<ArltConfiguration>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(LayoutPropertyName, out this.graphLayoutProperty, initialValueChooser.Choose(p => p.Layout));
            this.propertyFactory.CreateProperty(ProbeTonePropertyName, out this.probeToneProperty, initialValueChooser.Choose(p => p.ProbeTone));
            this.propertyFactory.CreateProperty(MlScalePropertyName, out this.mlScaleProperty, initialValueChooser.Choose(p=>p.MlScale));
            this.propertyFactory.CreateProperty(TimeBasePropertyName, out this.timeBaseProperty, initialValueChooser.Choose(p=>p.TimeBase));
            this.propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out this.admittanceStatusProperty, initialValueChooser.Choose(p=>p.AdmittanceStatus));

            this.Header = Resources.ReflexArltGraphPropertiesPhrase;

            var earMapper = new Mapper<Ear, string>(Ear.EarTuples);
            var probeToneMapper = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);
            var admittanceMapper = new Mapper<AdmittanceStatus, string>(AdmittanceStatus.AdmittanceStatusTuples);

            // Only Layout, ProbeTone and AdmittanceStatus get editable items; MlScale and TimeBase
            // stay in the factory but have no item here.
            var configurationItems = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<ArltConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip, earMapper),
                new EnumerationConfigurationItem<ArltConfiguration, ProbeTone>(this, p => p.ProbeTone, Resources.ProbeTonePhrase, Resources.ProbeToneToolTip, probeToneMapper),
                new EnumerationConfigurationItem<ArltConfiguration, AdmittanceStatus>(this, p => p.AdmittanceStatus, Resources.AdmittanceStatusPhrase, Resources.AdmittanceStatusTooltip, admittanceMapper)
            };

            this.ConfigurationItems = configurationItems;
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        public Ear Layout
        {
            get { return this.graphLayoutProperty.Value; }
            set { this.graphLayoutProperty.Value = value; }
        }

        public ProbeTone ProbeTone
        {
            get { return this.probeToneProperty.Value; }
            set { this.probeToneProperty.Value = value; }
        }

        public ReflexMlScale MlScale
        {
            get { return this.mlScaleProperty.Value; }
            set { this.mlScaleProperty.Value = value; }
        }

        public ReflexTimeBaseScale TimeBase
        {
            get { return this.timeBaseProperty.Value; }
            set { this.timeBaseProperty.Value = value; }
        }

        public AdmittanceStatus AdmittanceStatus
        {
            get { return this.admittanceStatusProperty.Value; }
            set { this.admittanceStatusProperty.Value = value; }
        }
        
        #region Serialization

        /// <summary>
        /// The name and version are written before the factory writes the property values.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            this.propertyFactory.Serialize(serializer);
        }

        public bool IsChanged()
        {
            return this.propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Disposes the factory, then each item, then empties the list so disposed items can no
        /// longer be reached through ConfigurationItems.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();
            this.ConfigurationItems.ForEach(item => item.Dispose());
            this.ConfigurationItems.Clear();
        }

        /// <summary>
        /// Fixes the lambda's input type to ArltConfiguration so that the static name fields can be
        /// written as p =&gt; p.Layout.
        /// </summary>
        private static string GetPropertyName(Expression<System.Func<ArltConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A plain value holder that the default and copy constructors use to pass starting values
        /// to DelegateValueChooser through the IArltConfiguration interface.
        /// </summary>
        private class Initializer : IArltConfiguration
        {
            public Ear Layout { get; set; }

            public ProbeTone ProbeTone { get; set; }

            public ReflexMlScale MlScale { get; set; }
            
            public ReflexTimeBaseScale TimeBase { get; set; }

            public AdmittanceStatus AdmittanceStatus { get; set; }
        }

        #endregion
    }
}
