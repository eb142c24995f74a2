/*
 * Holds the settings for a reflex decay graph (ear layout, probe tone, ml scale, time base and
 * admittance status) as properties that report changes through OnPropertyChangedEvent. Each of the
 * three constructors builds a source of starting values: built-in defaults, a copy of another
 * instance, or an object source being deserialized. Each then hands that source to one shared
 * helper, which creates every property from it. The property factory made there holds the property
 * state and does the serialization, change tracking and disposal, so the helper must run before
 * any accessor is used.
 */
namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
    using IxtadorCore.Configurations;
    using IxtadorCore.Domain.Model;
    using IxtadorCore.Framework;
    using IxtadorCore.Framework.Property;
    using IxtadorCore.Interfaces;
    using IxtadorCore.Util;
    using IxtadorSuiteCore.Views.Reflex;
    using IxtadorTympanometry.Domain.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using IxtadorSuiteCore.Properties;

    public class DecayConfiguration : NotifyPropertyChanged, IComponentConfiguration, IReflexConfiguration, ITympanometryBaseConfiguration
    {
        /// <summary>
        /// Set as the serializer name in Serialize, so a stored configuration carries this tag.
        /// </summary>
        public const string Moniker = @"DecayConfiguration";
        /// <summary>
        /// Written ahead of the property values, so readers of stored data can check it first.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Assigned in CtorHelper, and null until that helper runs; every property accessor,
        /// Serialize, IsChanged and Dispose go through it.
        /// </summary>
        private PropertyFactory<DecayConfiguration> propertyFactory;

        private Property<Ear> graphLayoutProperty;
        private Property<ProbeTone> probeToneProperty;
        private Property<ReflexMlScale> mlScaleProperty;
        private Property<ReflexTimeBaseScale> timeBaseProperty;
        private Property<AdmittanceStatus> admittanceStatusProperty;

        /// <summary>
        /// Implements the same interfaces as the outer class, so the default and copy constructors
        /// can feed starting values through the same value-chooser path used for deserialization.
        /// </summary>
        private class Initializer : IReflexConfiguration, ITympanometryBaseConfiguration
        {
            public Ear Layout { get; set; }
            public ProbeTone ProbeTone { get; set; }
            public ReflexMlScale MlScale { get; set; }
            public ReflexTimeBaseScale TimeBase { get; set; }
            public AdmittanceStatus AdmittanceStatus { get; set; }
        }

        public DecayConfiguration()
        {
            // Defaults: right ear, the default probe tone and admittance status, Nl16 scale and
            // B1000 time base.
            var initializer = new Initializer
                              {
                                  Layout = Ear.Right,
                                  ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                                  AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue,
                                  MlScale = ReflexMlScale.Nl16,
                                  TimeBase = ReflexTimeBaseScale.B1000
                              };
            CtorHelper(new DelegateValueChooser<IReflexConfiguration>(initializer)); 
        }

        public DecayConfiguration(DecayConfiguration other)
        {
            // Reads the public properties of other, so a null argument throws
            // NullReferenceException here.
            var initializer = new Initializer
                              {
                                  Layout = other.Layout,
                                  ProbeTone = other.ProbeTone,
                                  AdmittanceStatus = other.AdmittanceStatus,
                                  MlScale = other.MlScale,
                                  TimeBase = other.TimeBase
                              };
            CtorHelper(new DelegateValueChooser<IReflexConfiguration>(initializer)); 
        }
        
        public DecayConfiguration(IObjectSource objectSource)
        {
            // Starting values come from the object source instead of an in-memory initializer.
            CtorHelper(new DeserializerValueChooser<IReflexConfiguration>(objectSource));
        }
        
        private void CtorHelper(IValueChooser<IReflexConfiguration> initialValueChooser)
        {
            // Each property is registered under its name, with the value the chooser picks through
            // the matching selector. The name fields are static, so they are set before any
            // instance exists.
            propertyFactory = new PropertyFactory<DecayConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(LayoutPropertyName, out graphLayoutProperty, initialValueChooser.Choose(p => p.Layout));            
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty, initialValueChooser.Choose(p => p.ProbeTone));            
            propertyFactory.CreateProperty(MlScalePropertyName, out mlScaleProperty, initialValueChooser.Choose(p => p.MlScale));
            propertyFactory.CreateProperty(TimeBasePropertyName, out timeBaseProperty, initialValueChooser.Choose(p => p.TimeBase));
            propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty, initialValueChooser.Choose(p => p.AdmittanceStatus));

            Header = Resources.ReflexDecayGraphPropertiesPhrase;

            var earMapper = new Mapper<Ear, string>(Ear.EarTuples);
            var probeToneMapper = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);

            // Only ear and probe tone become editable items; MlScale, TimeBase and
            // AdmittanceStatus change only through code, copying or deserialization. Each mapper
            // pairs values with display strings.
            ConfigurationItems = new List<IConfigurationItem>
                                 {
                                     new EnumerationConfigurationItem<DecayConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip, earMapper),                                     
                                     new EnumerationConfigurationItem<DecayConfiguration, ProbeTone>(this, p => p.ProbeTone, Resources.ProbeTonePhrase, Resources.ProbeToneToolTip, probeToneMapper)                                     
                                 };
        }
        
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        /// <summary>
        /// All five accessors read and write through their property objects, so every set passes
        /// through the factory's change tracking and its OnPropertyChangedEvent callback.
        /// </summary>
        public Ear Layout
        {
            get { return graphLayoutProperty.Value; }
            set { graphLayoutProperty.Value = value; }
        }
        
        public ProbeTone ProbeTone
        {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }
        
        public ReflexMlScale MlScale
        {
            get { return mlScaleProperty.Value; }
            set { mlScaleProperty.Value = value; }
        }
        
        public ReflexTimeBaseScale TimeBase
        {
            get { return timeBaseProperty.Value; }
            set { timeBaseProperty.Value = value; }
        }
        
        public AdmittanceStatus AdmittanceStatus
        {
            get { return admittanceStatusProperty.Value; }
            set { admittanceStatusProperty.Value = value; }
        }
        #region ICustomSerializable

        /// <summary>
        /// Order matters: the name, then the version, then the factory writes the property values.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            
            serializer.WriteVersion(VersionValue);
            propertyFactory.Serialize(serializer);
        }
        #endregion

        #region IChanged

        /// <summary>
        /// True once any factory-created property has changed since the last reset.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }
        #endregion

        #region PropertyNames

        /// <summary>
        /// Taken from lambdas rather than literals, so renaming a property keeps these keys in step
        /// with the factory entries.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string MlScalePropertyName = GetPropertyName(p => p.MlScale);
        public static readonly string TimeBasePropertyName = GetPropertyName(p => p.TimeBase);
        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(p => p.AdmittanceStatus);

        private static string GetPropertyName(Expression<Func<DecayConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        
        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes the factory first, then each configuration item, and leaves the item list
        /// empty.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item =>
                                       {
                                           item.Dispose();
                                       });
            ConfigurationItems.Clear();
        }

        #endregion
    }
}
