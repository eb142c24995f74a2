/*
 * Holds the settings for a multi-frequency tympanometry graph: ear layout, sub-test type and graph
 * options. Each of these is kept in a property factory that reports changes through
 * OnPropertyChangedEvent and serializes them after the base settings. All three constructors go
 * through CtorHelper, which fills the properties from an Initializer or a deserializer and
 * supplies defaults. CtorHelper then copies layout, options, header and configuration items down
 * to the base class so that the hidden base members stay in step. After construction, the Layout
 * and TympanometryGraphOptions setters keep that mirroring going.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class MultiHzTympanometryGraphConfiguration : TympanometryGraphConfiguration
    {
        /// <summary>
        /// Created in CtorHelper; it owns the three properties below and handles change tracking,
        /// serialization and disposal for them.
        /// </summary>
        private PropertyFactory<MultiHzTympanometryGraphConfiguration> propertyFactory;

        private Property<Ear> layoutProperty;

        private Property<TympanometryGraphOptions> tympanometryGraphOptionsProperty;

        private Property<MultiHzSubTestType> multiHzSubTestTypeProperty;

        public const string Moniker = "MultiHzTympanometryGraphConfiguration";

        private const string VersionValue = "1.0";

        /// <summary>
        /// Each name is resolved once from its lambda and is the key that the factory stores and
        /// serializes that property under.
        /// </summary>
        public static readonly string TympanometryGraphLayoutPropertyName = GetPropertyName(p => p.Layout);

        public static readonly string TympanometryGraphOptionsPropertyName = GetPropertyName(p => p.TympanometryGraphOptions);

        public static readonly string MultiHzSubTestTypePropertyName = GetPropertyName(p => p.SubTestType);

        /// <summary>
        /// The defaults are the right ear, the standard sub-test and new graph options.
        /// </summary>
        public MultiHzTympanometryGraphConfiguration()
        {
            var initializer = new Initializer
                              {
                                  Layout = Ear.Right,
                                  SubTestType = MultiHzSubTestType.Standard,
                                  TympanometryGraphOptions = new TympanometryGraphOptions()
                              };
            CtorHelper(new DelegateValueChooser<IMultiHzTympanometryGraphConfiguration>(initializer));
        }

        /// <summary>
        /// The base copy runs first. CtorHelper then takes the layout and sub-test from other, and
        /// builds the options as a new instance from other's, so the two configurations do not hold
        /// the same options object.
        /// </summary>
        public MultiHzTympanometryGraphConfiguration(MultiHzTympanometryGraphConfiguration other)
            : base(other)
        {
            var initializer = new Initializer
                              {
                                  Layout = other.Layout,
                                  SubTestType = other.SubTestType,
                                  TympanometryGraphOptions = new TympanometryGraphOptions(other.TympanometryGraphOptions)
                              };
            CtorHelper(new DelegateValueChooser<IMultiHzTympanometryGraphConfiguration>(initializer));
        }

        /// <summary>
        /// The base constructor reads its part of the source first, matching the order Serialize
        /// writes in; the deserializer chooser then supplies this class's three properties.
        /// </summary>
        public MultiHzTympanometryGraphConfiguration(IObjectSource objectSource)
            : base(objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IMultiHzTympanometryGraphConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<IMultiHzTympanometryGraphConfiguration> initialValueChooser)
        {
            // Gradient is set to off on every construction path, including after deserialization.
            GradientStatus = GradientStatus.Off;
            // The factory must exist before the properties are created; every property change is
            // routed to OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<MultiHzTympanometryGraphConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(MultiHzSubTestTypePropertyName, out multiHzSubTestTypeProperty, initialValueChooser.Choose(p => p.SubTestType));
            propertyFactory.CreateProperty(TympanometryGraphLayoutPropertyName, out layoutProperty, initialValueChooser.Choose(p => p.Layout));
            propertyFactory.CreateProperty(TympanometryGraphOptionsPropertyName, out tympanometryGraphOptionsProperty, initialValueChooser.ChooseSerializable(p => p.TympanometryGraphOptions));
            // The base keeps its own options value; assigning it here makes base code see the same
            // instance as this class.
            base.TympanometryGraphOptions = tympanometryGraphOptionsProperty.Value;

            // A deserialized source may supply no layout; the Layout setter then writes Right into
            // both this property and the base.
            if (Layout == null)
            {
                Layout = Ear.Right;
            }

            // This covers the case where the layout was not null and the setter above therefore
            // did not run.
            base.Layout = layoutProperty.Value;
            // A missing sub-test type falls back to Standard, the same value the parameterless
            // constructor gives.
            if (multiHzSubTestTypeProperty.Value == null)
            {
                multiHzSubTestTypeProperty.Value = MultiHzSubTestType.Standard;
            }

            // Header and ConfigurationItems hide the base members, so each is assigned twice to
            // keep both views equal.
            Header = Resources.MultiHzTympanometryGraphPropertiesPhrase;
            base.Header = Header;
            var earMapper = new Mapper<Ear, string>(Ear.EarTuples);
            var subTestMapper = new Mapper<MultiHzSubTestType, string>(MultiHzSubTestType.ReportSubTestTypeTuples);
            // The first two items bind to Layout and SubTestType through lambdas and map values to
            // display strings with the two mappers; the options item receives the options instance
            // that is current at this point.
            ConfigurationItems = new List<IConfigurationItem>
                                 {
                                     new EnumerationConfigurationItem<MultiHzTympanometryGraphConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip, earMapper),
                                     new EnumerationConfigurationItem<MultiHzTympanometryGraphConfiguration, MultiHzSubTestType>(this, p => p.SubTestType, Resources.SubTestTypePhrase, Resources.SubTestTypeToolTip, subTestMapper),
                                     new OptionsConfigurationItem<MultiHzTympanometryGraphConfiguration, TympanometryGraphOptions>(this, TympanometryGraphOptions, Resources.GraphOptionsPhrase, Resources.MultiHzTympGraphOptionsToolTip)
                                 };
            base.ConfigurationItems = ConfigurationItems;
        }

        public new List<IConfigurationItem> ConfigurationItems { get; set; }

        public new string Header { get; set; }

        /// <summary>
        /// Writing Layout also updates base.Layout, so code holding the object as the base type
        /// sees the change.
        /// </summary>
        public new Ear Layout { get => layoutProperty.Value; set { layoutProperty.Value = value; base.Layout = value; } }

        public MultiHzSubTestType SubTestType { get => multiHzSubTestTypeProperty.Value; set => multiHzSubTestTypeProperty.Value = value; }

        public new TympanometryGraphOptions TympanometryGraphOptions
        {
            get => tympanometryGraphOptionsProperty.Value;
            // After storing the value and mirroring it to the base, the setter raises a change
            // notification under the options property name.
            set { tympanometryGraphOptionsProperty.Value = value; base.TympanometryGraphOptions = value; RaisePropertyChangedEvent(TympanometryGraphOptionsPropertyName); }
        }

        /// <summary>
        /// This property is not created through the property factory, so Serialize, IsChanged and
        /// ResetIsChanged do not cover it.
        /// </summary>
        public MultiHzProbeTone MultiHzProbeTone { get; set; }
        
        /// <summary>
        /// The base settings are written first, as the object-source constructor reads them back
        /// through the base; this class's moniker, version and factory properties follow.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            base.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        public override bool IsChanged()
        {
            base.IsChanged();
            return propertyFactory.IsChanged();
        }

        public override void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
            base.ResetIsChanged();
        }

        /// <summary>
        /// Hides the base helper so that the lambdas above are typed against this class.
        /// </summary>
        private new static string GetPropertyName(Expression<Func<MultiHzTympanometryGraphConfiguration, object>> propertyExpression) => TypeUtil.GetPropertyName(propertyExpression);

        /// <summary>
        /// The base is disposed first, then the factory, then each configuration item created in
        /// CtorHelper; the item list is left empty.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Supplies values to the parameterless and copy constructors. Only Layout, SubTestType and
        /// TympanometryGraphOptions are given values, and only those three are read by CtorHelper.
        /// </summary>
        private class Initializer : IMultiHzTympanometryGraphConfiguration
        {
            public Ear Layout { get; set; }

            public MultiHzSubTestType SubTestType { get; set; }

            public TympanometryGraphOptions TympanometryGraphOptions { get; set; }

            public ProbeTone ProbeTone { get; set; }

            public AdmittanceStatus AdmittanceStatus { get; set; }

            public OnOff BaselineStatus { get; set; }

            public GradientStatus GradientStatus { get; set; }

            public bool IsWideBand { get; set; }
        }
    }
}
