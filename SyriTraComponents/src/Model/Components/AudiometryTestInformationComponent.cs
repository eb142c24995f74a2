/*
 * Defines the report component that shows audiometry test information from a
 * TestInformationConfiguration, and exports its component type for composition. All public
 * constructors lead to one private constructor that obtains the configuration from a value
 * chooser. Serialize writes the configuration under the same property name that constructor reads.
 * Each view model gets both the inherited componentConfiguration and this configuration; none are
 * kept, and Dispose does nothing. The component type's visual passes null where
 * componentConfiguration would go and is laid out at its default size before being returned.
 */
using System.Windows;

using System.ComponentModel.Composition;

using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    public class AudiometryTestInformationComponent : Component
    {
        /// <summary>
        /// Hands a ready TestInformationConfiguration to DelegateValueChooser for the constructors
        /// that do not read serialized data.
        /// </summary>
        private class Initializer : IAudiometryTestInformationComponent
        {
            public TestInformationConfiguration Configuration { get; set; }
        }

        public const string Moniker = "AudiometryTestInformationComponent";
        public const string VersionValue = "1.0";

        private readonly TestInformationConfiguration configuration;

        public AudiometryTestInformationComponent() : this(new DelegateValueChooser<IAudiometryTestInformationComponent>(new Initializer { Configuration = new TestInformationConfiguration() }))
        {
        }

        /// <summary>
        /// Needs an AudiometryTestInformationComponent: as gives null for any other type, and the
        /// copy constructor then reads other.Configuration.
        /// </summary>
        public AudiometryTestInformationComponent(IReportComponent other) : this(other as AudiometryTestInformationComponent)
        {
        }

        /// <summary>
        /// Builds a separate TestInformationConfiguration from the source's, so the two components
        /// never hold one instance.
        /// </summary>
        public AudiometryTestInformationComponent(AudiometryTestInformationComponent other) : this(new DelegateValueChooser<IAudiometryTestInformationComponent>(new Initializer
                                                                                                       {
                                                                                                           Configuration = new TestInformationConfiguration(other.Configuration)
                                                                                                       }))
        {
        }

        public AudiometryTestInformationComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IAudiometryTestInformationComponent>(objectSource))
        {
        }

        private AudiometryTestInformationComponent(IValueChooser<IAudiometryTestInformationComponent> initialValueChooser)
         : base(ComponentType<AudiometryTestInformationComponentType>.Instance)
        {
            // The selector reads an Initializer's configuration; the property type and
            // ConfigurationPropertyName identify the stored value when deserializing.
            configuration = initialValueChooser.ChooseSerializable<TestInformationConfiguration>(x => x.Configuration, TypeUtil.GetType(() => this.Configuration))(
                ConfigurationPropertyName);
        }

        /// <summary>
        /// Static, so it is set before any instance constructor runs and reads it.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<AudiometryTestInformationComponent>(x => x.Configuration);

        public TestInformationConfiguration Configuration
        {
            get
            {
                return configuration;
            }
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // Passes the inherited componentConfiguration along with this component's own
            // configuration; the view model is not tracked, so the empty Dispose has nothing to
            // release.
            return new AudiometryTestInformationComponentViewModel(componentConfiguration, configuration, dataProvider);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // Wraps the shared configuration in a new configuration view model on every call.
            return new ComponentConfigurationViewModel(configuration);
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            // Stored after the base data, under the key read back in the private constructor.
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        public override bool IsChanged()
        {
            // Change tracking covers only the configuration object.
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

    #region AudiometryTestInformationComponentType

    [Export(typeof(IReportComponentType))]
    public class AudiometryTestInformationComponentType : ComponentType<AudiometryTestInformationComponentType>
    {
        /// <summary>
        /// The label and default header are the resource TestInformationPhrase, not one named after the type.
        /// </summary>
        public AudiometryTestInformationComponentType()
        {
            Label = DefaultHeader = Resources.TestInformationPhrase;
        }

        public override FrameworkElement CreateReportComponentVisual(IDataProvider dataProvider)
        {
            // The factory is assigned once, on the first call; each call still creates a new view
            // and view model.
            if (visualFactory == null)
            {
                visualFactory = (IDataProvider provider) =>
                                {
                                    // null takes the place of the componentConfiguration that
                                    // component instances pass, and the configuration is a new
                                    // default one.
                                    var viewModel = new AudiometryTestInformationComponentViewModel(null,
                                                                                           new TestInformationConfiguration(),
                                                                                           provider);
                                    var result = new AudiometryComponentView
                                                 {
                                                     Content = viewModel
                                                 };
                                    // Layout runs at DefaultWidth by DefaultHeight, so the element
                                    // has its size computed when it is returned.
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
