/*
 * Holds an ear layout, a probe tone and a set of graph display options as change-tracked
 * properties, and exposes them as editable configuration items. Each of the three constructors
 * only decides where the starting values come from: defaults, another instance, or a serialized
 * source. Each hands that choice to CtorHelper, which builds the properties through one
 * PropertyFactory, fills any null value with its default and then builds the configuration items.
 * Serialize, IsChanged, ResetIsChanged and Dispose all go through that same factory, so CtorHelper
 * must have run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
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
    public class ScreeningConfiguration : NotifyPropertyChanged, IComponentConfiguration, IScreeningConfiguration
    {
        /// <summary>
        /// Holder for starting values; the default and copy constructors fill it and wrap it in a
        /// DelegateValueChooser, so they share CtorHelper with the deserializing constructor.
        /// </summary>
        private class Initializer : IScreeningConfiguration
        {
            public Ear Layout { get; set; }
            public ProbeTone ProbeTone { get; set; }
            public ScreeningGraphOptions ScreeningGraphOptions { get; set; }
        }


        #region Constants
        
        /// <summary>
        /// These names are taken from the property expressions, so they follow a renamed property;
        /// CtorHelper creates each property under them.
        /// </summary>
        public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string ScreeningGraphOptionsPropertyName = GetPropertyName(p => p.ScreeningGraphOptions);
        /// <summary>
        /// Serialize writes this as the serializer name, ahead of the version and the property
        /// values.
        /// </summary>
        public const string Moniker = "TympanometryScreeningConfiguration";

        private const string VersionValue = "1.0";
        #endregion

        #region Fields

        private PropertyFactory<ScreeningConfiguration> propertyFactory;

        private Property<ScreeningGraphOptions> screeningGraphOptionsProperty;
        private Property<Ear> graphLayoutProperty;
        private Property<ProbeTone> probeToneProperty;
        #endregion

        #region Constructor

        /// <summary>
        /// Defaults are the right ear, the ProbeTone enumeration's default value and a fresh
        /// ScreeningGraphOptions; CtorHelper falls back to these same values when a chosen value is
        /// null.
        /// </summary>
        public ScreeningConfiguration()
        {
            var init = new Initializer
            {
                Layout = Ear.Right,
                ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                ScreeningGraphOptions = new ScreeningGraphOptions()
            };
            CtorHelper(new DelegateValueChooser<IScreeningConfiguration>(init));
        }

        /// <summary>
        /// Layout and ProbeTone are taken as they are, but the graph options are copied into a new
        /// ScreeningGraphOptions, so the two configurations do not share one options object.
        /// </summary>
        public ScreeningConfiguration(ScreeningConfiguration other)
        {
            var init = new Initializer
            {
                Layout = other.Layout,
                ProbeTone = other.ProbeTone,
                ScreeningGraphOptions = new ScreeningGraphOptions(other.ScreeningGraphOptions)
            };
            CtorHelper(new DelegateValueChooser<IScreeningConfiguration>(init));
        }

        /// <summary>
        /// Starting values are read from objectSource; any value chosen as null is replaced with
        /// the parameterless constructor's default.
        /// </summary>
        public ScreeningConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IScreeningConfiguration>(objectSource));
        }

        #endregion


        #region Properties

        public List<IConfigurationItem> ConfigurationItems { get;  private set; }

        public string Header { get; private set; }

        [SuppressMessage("ReSharper", "AccessToStaticMemberViaDerivedType")]
        public Ear Layout
        {
            get => graphLayoutProperty.Value;
            set => graphLayoutProperty.Value = value;
        }

        public ProbeTone ProbeTone
        {
            get => probeToneProperty.Value;
            set => probeToneProperty.Value = value;
        }

        public ScreeningGraphOptions ScreeningGraphOptions
        {
            get => screeningGraphOptionsProperty.Value;
            set => screeningGraphOptionsProperty.Value = value;
        }

        #endregion


        #region Functions

        /// <summary>
        /// The name and version are written before the factory writes the property values.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Change tracking lives in the factory that owns all three properties.
        /// </summary>
        public bool IsChanged() =>
            propertyFactory.IsChanged();

        public void ResetIsChanged() =>
            propertyFactory.ResetIsChanged();

        [SuppressMessage("ReSharper", "AccessToStaticMemberViaDerivedType")]
        private static string GetPropertyName(Expression<Func<ScreeningConfiguration, object>> propertyExpression) =>
            TypeUtil.GetPropertyName(propertyExpression);


        [SuppressMessage("ReSharper", "AccessToStaticMemberViaDerivedType")]
        private void CtorHelper(IValueChooser<IScreeningConfiguration> initialValueChooser)
        {
            // The factory reports property changes through OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<ScreeningConfiguration>(
                OnPropertyChangedEvent);

            // Each property is created with its chosen initial value; the null checks below must
            // come after this, since they write through the properties created here.
            propertyFactory.CreateProperty(
                ScreeningGraphOptionsPropertyName,
                out screeningGraphOptionsProperty,
                initialValueChooser.ChooseSerializable(p => p.ScreeningGraphOptions));

            propertyFactory.CreateProperty(
                LayoutPropertyName,
                out graphLayoutProperty,
                initialValueChooser.Choose(p => p.Layout));

            propertyFactory.CreateProperty(
                ProbeTonePropertyName,
                out probeToneProperty,
                initialValueChooser.Choose(p => p.ProbeTone));

            // Null values fall back to the defaults, so the configuration items built below see
            // non-null values.
            if (screeningGraphOptionsProperty.Value is null)
                screeningGraphOptionsProperty.Value = new ScreeningGraphOptions();

            if (graphLayoutProperty.Value is null)
                graphLayoutProperty.Value = Ear.Right;
            
            if (probeToneProperty.Value is null)
                probeToneProperty.Value = Enumeration<ProbeTone>.DefaultValue;

            var layoutOptionMapper = new Mapper<Ear, string>(Ear.AllEarTuples);
            
            // The probe tone item offers only these two tones, each paired with its own Moniker as
            // its text.
            var probeToneOptionMapper = new Mapper<ProbeTone, string>(
                new[]
                {
                    new Tuple<ProbeTone, string>(ProbeTone.Hz226, ProbeTone.Hz226.Moniker),
                    new Tuple<ProbeTone, string>(ProbeTone.Hz1000, ProbeTone.Hz1000.Moniker)
                });

            Header = Resources.ScreeningTympPlusReflexPropertiesPhrase;

            // The options item receives the ScreeningGraphOptions instance that is current after
            // the null check above.
            ConfigurationItems = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<ScreeningConfiguration, Ear>(this,
                    p => p.Layout,
                    Resources.EarPhrase,
                    Resources.LayoutToolTip,
                    layoutOptionMapper),
                new EnumerationConfigurationItem<ScreeningConfiguration, ProbeTone>(this, 
                    p => p.ProbeTone, 
                    Resources.ProbeTonePhrase, 
                    Resources.ProbeToneToolTip, 
                    probeToneOptionMapper),
                new OptionsConfigurationItem<ScreeningConfiguration, ScreeningGraphOptions>(this,
                    ScreeningGraphOptions,
                    Resources.GraphOptionsPhrase,
                    Resources.TympGraphOptionsToolTip)
            };
        }
        #endregion

        #region Interface Implementations
        #region IDisposable Implementation

        /// <summary>
        /// The factory is disposed first, then every configuration item, and the list is emptied so
        /// it holds no disposed items afterwards.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }
        #endregion
        #endregion
    }
}
