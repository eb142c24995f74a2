/*
 * Holds three editable settings for the SiN results table as change-tracked properties: an ear
 * layout, a group choice and a set of label options. Each constructor picks a source of starting
 * values and hands it to CtorHelper. The source is fixed defaults, another instance or a
 * deserialization source. CtorHelper creates the properties through one PropertyFactory, fills in
 * defaults for any that came back null, and builds the configuration items that edit them. The
 * same factory then handles serialization, change tracking and disposal, so CtorHelper must have
 * run before any property is read.
 */
using System;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    /// <summary>
    /// Configuration for the SiN results table.
    /// </summary>
    public class BkbSinConfiguration : NotifyPropertyChanged, IComponentConfiguration, IBkbSinConfiguration
    {
        // Configuration items:
        private PropertyFactory<BkbSinConfiguration> propertyFactory;
        /// <summary>
        /// Each backing property is created by propertyFactory in CtorHelper through an out
        /// parameter, and the public properties read and write its Value.
        /// </summary>
        private Property<EarBinaural> layoutProperty;
        private Property<SinGroupOptions> showGroupsProperty;
        private Property<ShowLabelsOptions> showLabelsProperty;

        public BkbSinConfiguration()
        {
            // The Initializer only holds the default values; the value chooser reads each one from
            // it through the lambdas passed in CtorHelper.
            var initializer = new Initializer
            {
                Layout = EarBinaural.Right,
                SinGroupOptions = SinGroupOptions.Group1,
                ShowLabelsOptions = new ShowLabelsOptions()
            };

            CtorHelper(new DelegateValueChooser<IBkbSinConfiguration>(initializer));
        }

        /// <summary>
        /// Layout and SinGroupOptions are taken from other, and the ShowLabelsOptions are built
        /// anew from other's.
        /// </summary>
        public BkbSinConfiguration(BkbSinConfiguration other)
        {
            // A new ShowLabelsOptions is built from other's, so the copy does not hold the same
            // label-options instance as other.
            var initializer = new Initializer
            {
                Layout = other.Layout,
                SinGroupOptions = other.SinGroupOptions,
                ShowLabelsOptions = new ShowLabelsOptions(other.ShowLabelsOptions)
            };

            CtorHelper(new DelegateValueChooser<IBkbSinConfiguration>(initializer));
        }

        public BkbSinConfiguration(IObjectSource objectSource)
        {
            // Starting values come from the data read through objectSource; any that come back
            // null are replaced by the defaults in CtorHelper.
            CtorHelper(new DeserializerValueChooser<BkbSinConfiguration>(objectSource ));
        }

        private void CtorHelper(IValueChooser<IBkbSinConfiguration> initialValueChooser)
        {
            // Property changes raised by the factory are routed to the base class's change
            // notification.
            propertyFactory = new PropertyFactory<BkbSinConfiguration>(base.OnPropertyChangedEvent);

            // The property names come from static readonly fields, which are initialized before
            // any instance constructor runs.
            propertyFactory.CreateProperty(LayoutPropertyName, out layoutProperty,
                initialValueChooser.Choose(p => p.Layout));
            propertyFactory.CreateProperty(ShowGroupsPropertyName, out showGroupsProperty,
                initialValueChooser.Choose(p => p.SinGroupOptions));
            // Unlike the other two settings, the label options are taken with ChooseSerializable.
            propertyFactory.CreateProperty(ShowLabelsPropertyName, out showLabelsProperty,
                initialValueChooser.ChooseSerializable(p => p.ShowLabelsOptions));

            // A null from the chooser falls back to the same defaults as the parameterless
            // constructor: Right, Group1 and a new ShowLabelsOptions.
            if (layoutProperty.Value == null)
            {
                layoutProperty.Value = EarBinaural.Right;
            }

            if (showGroupsProperty.Value == null)
            {
                showGroupsProperty.Value = SinGroupOptions.Group1;
            }

            if (showLabelsProperty.Value == null)
            {
                showLabelsProperty.Value = new ShowLabelsOptions();
            }

            Header = Resources.BkbSinPropertiesPhrase;

            var earsMapper = new Mapper<EarBinaural, string>(EarBinaural.EarBinauralTuples);
            var groupsMapper = new Mapper<SinGroupOptions, string>(SinGroupOptions.SinGroupOptionsTuples);

            // The two enumeration items reach their properties through the lambdas and map values
            // to strings with the mappers. The options item is given the ShowLabelsOptions
            // instance that exists at this point.
            ConfigurationItems = new List<IConfigurationItem>()
            {
                new EnumerationConfigurationItem<BkbSinConfiguration, EarBinaural>(this,
                    p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip, earsMapper),
                new EnumerationConfigurationItem<BkbSinConfiguration, SinGroupOptions>(this, 
                    p => p.SinGroupOptions, Resources.GroupsPhrase, Resources.GroupsToolTip, groupsMapper),
                new OptionsConfigurationItem<BkbSinConfiguration, ShowLabelsOptions>(
                    this, this.ShowLabelsOptions, Resources.OptionsPhrase, Resources.OptionsToolTip)
            };
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header {get; private set;}

        public EarBinaural Layout
        {
            get { return layoutProperty.Value; }
            set { layoutProperty.Value = value; }
        }

        public SinGroupOptions SinGroupOptions
        {
            get { return showGroupsProperty.Value; }
            set { showGroupsProperty.Value = value; }
        }

        public ShowLabelsOptions ShowLabelsOptions
        {
            get { return showLabelsProperty.Value; }
            set { showLabelsProperty.Value = value; }
        }

        public const string Moniker = "BkbSinConfiguration";
        private const string VersionValue = "1.0";

        /// <summary>
        /// The moniker and version are written first, then the factory writes every property it
        /// created.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Change tracking is delegated to the factory, which covers all three properties created
        /// in CtorHelper.
        /// </summary>
        public bool IsChanged() { return propertyFactory.IsChanged(); }
        public void ResetIsChanged() { propertyFactory.ResetIsChanged(); }

        /// <summary>
        /// Each name is computed once from its property expression when the type is initialized.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ShowGroupsPropertyName = GetPropertyName(p => p.SinGroupOptions);
        public static readonly string ShowLabelsPropertyName = GetPropertyName(p => p.ShowLabelsOptions);

        private static string GetPropertyName(Expression<Func<BkbSinConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
            // Every item is cast to IDisposable, so an item that does not implement it makes the
            // cast throw InvalidCastException; the list is emptied afterwards.
            ConfigurationItems.ForEach(item => ((IDisposable)item).Dispose());
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Private implementation of IBkbSinConfiguration, used only as the value source for the
        /// two constructors that do not deserialize.
        /// </summary>
        private class Initializer : IBkbSinConfiguration
        {
            public EarBinaural Layout { get; set; }
            public SinGroupOptions SinGroupOptions { get; set; }
            public ShowLabelsOptions ShowLabelsOptions { get; set; }
        }
    }
}
