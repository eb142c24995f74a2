/*
 * Defines the report component that shows audiometry symbols from an AudiometryLegendConfiguration
 * and exports its component type for composition. Every public constructor ends in one private
 * constructor that gets the configuration from a value chooser, and Serialize stores it under the
 * name that constructor reads back. View models are created on request and not kept, and Dispose
 * does nothing. The component type builds a standalone visual from a default legend configuration,
 * already laid out at its default size.
 */
using System.Windows;

using System.ComponentModel.Composition;

using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    public class AudiometrySymbolsComponent : Component
    {
        /// <summary>
        /// Feeds a ready legend configuration to DelegateValueChooser for the constructors that do
        /// not deserialize.
        /// </summary>
        private class Initializer : IAudiometrySymbolsComponent
        {
            public AudiometryLegendConfiguration Configuration { get; set; }
        }

        public const string Moniker = "AudiometrySymbolsComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Set once in the constructor and returned by Configuration; the same object goes to every
        /// view model and configuration view model.
        /// </summary>
        private readonly AudiometryLegendConfiguration configuration;

        public AudiometrySymbolsComponent() : this(new DelegateValueChooser<IAudiometrySymbolsComponent>(new Initializer { Configuration = new AudiometryLegendConfiguration() }))
        {
        }

        /// <summary>
        /// Requires an AudiometrySymbolsComponent: any other type becomes null through as before
        /// the copy constructor reads its Configuration.
        /// </summary>
        public AudiometrySymbolsComponent(IReportComponent other) : this(other as AudiometrySymbolsComponent)
        {
        }

        /// <summary>
        /// The copy gets a new AudiometryLegendConfiguration built from other's, not the same
        /// instance.
        /// </summary>
        public AudiometrySymbolsComponent(AudiometrySymbolsComponent other) : this(new DelegateValueChooser<IAudiometrySymbolsComponent>(new Initializer
                                                                                             {
                                                                                                 Configuration = new AudiometryLegendConfiguration(other.Configuration)
                                                                                             }))
        {
        }

        public AudiometrySymbolsComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IAudiometrySymbolsComponent>(objectSource))
        {
        }

        private AudiometrySymbolsComponent(IValueChooser<IAudiometrySymbolsComponent> initialValueChooser)
         : base(ComponentType<AudiometrySymbolsComponentType>.Instance)
        {
            // The property name is computed inline here; it equals ConfigurationPropertyName,
            // which Serialize uses, so the written and read keys match.
            configuration = initialValueChooser.ChooseSerializable<AudiometryLegendConfiguration>(x => x.Configuration, TypeUtil.GetType(() => this.Configuration))(
                TypeUtil.GetPropertyName<AudiometrySymbolsComponent>(x => x.Configuration));
        }

        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<AudiometrySymbolsComponent>(x => x.Configuration);

        public AudiometryLegendConfiguration Configuration
        {
            get
            {
                return configuration;
            }
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // Returns a new view model on each call, sharing this component's configuration; it is
            // not tracked by the component.
            return new AudiometrySymbolsComponentViewModel(configuration, dataProvider);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // Each call wraps the same configuration in a new configuration view model, which is
            // not kept either.
            return new ComponentConfigurationViewModel(configuration);
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            // Written after the base data, under the name the deserializing constructor reads.
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        public override bool IsChanged()
        {
            // Change state is delegated entirely to the configuration.
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }

        public override void Dispose()
        {
        }
    }

    #region AudiometrySymbolsComponentType

    [Export(typeof(IReportComponentType))]
    public class AudiometrySymbolsComponentType : ComponentType<AudiometrySymbolsComponentType>
    {
        public override FrameworkElement CreateReportComponentVisual(IDataProvider dataProvider)
        {
            // visualFactory is assigned on the first call and reused afterwards; every call still
            // builds a new view and view model.
            if (visualFactory == null)
            {
                visualFactory = (IDataProvider provider) =>
                                {
                                    // Uses a fresh default legend configuration, not any
                                    // component's settings.
                                    var viewModel = new AudiometrySymbolsComponentViewModel(new AudiometryLegendConfiguration(),
                                                                                            provider);
                                    var result = new AudiometryComponentView
                                                 {
                                                     Content = viewModel
                                                 };
                                    // Measured, arranged and updated at DefaultWidth by
                                    // DefaultHeight, so the element's layout is already computed
                                    // when it is returned.
                                    result.Measure(new Size(DefaultWidth, DefaultHeight));
                                    result.Arrange(new Rect(new Size(DefaultWidth, DefaultHeight)));
                                    result.UpdateLayout();
                                    return result;
                                };
            }
            return visualFactory(dataProvider);
        }
    }

    #endregion
}
