using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// A data container for the ScreeningTestDetailsTable component
    /// in the report layout designer.</summary>
    public class ScreeningTestDetailsTableComponent : Component
    {
        /// <summary>
        /// Carries the configuration in the shape of the component interface. This lets the default
        /// and copy constructors share the value-chooser path used when reading a saved layout.
        /// </summary>
        private class Initializer : IScreeningTestDetailsTableComponent
        {
            public ScreeningTestDetailsTableConfiguration Configuration { get; set; }
        }

        /// <summary>
        /// The moniker of <see cref="ScreeningTestDetailsTableComponent"/>.
        /// </summary>
        public const string Moniker = "ScreeningTestDetailsTableComponent";

        /// <summary>
        /// The version value of <see cref="ScreeningTestDetailsTableComponent"/>
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Key under which the configuration is saved and read back, derived from the Configuration
        /// property's name. Renaming that property changes the key in stored layouts.
        /// </summary>
        private static readonly string ConfigurationPropertyName = IxtadorCore.Util.TypeUtil.GetPropertyName<ScreeningTestDetailsTableComponent>(x => x.Configuration);

        /// <summary>
        /// This single instance is passed to every view model created below and is the only source
        /// for IsChanged.
        /// </summary>
        private readonly ScreeningTestDetailsTableConfiguration configuration;
        /// <summary>
        /// Holds each view model handed out so Dispose can release it. Entries are removed only by
        /// Dispose.
        /// </summary>
        private System.Collections.Generic.List<ScreeningTestDetailsTableComponentViewModel> componentViewModelList;
        private System.Collections.Generic.List<ComponentConfigurationViewModel> configurationViewModelList;

        #region Constructor

        /// <summary>
        /// Create a new instance of <see cref="ScreeningTestDetailsTableComponent"/> with a default configuration.
        /// </summary>
        public ScreeningTestDetailsTableComponent()
            : this(new DelegateValueChooser<IScreeningTestDetailsTableComponent>(new Initializer
                { Configuration = new ScreeningTestDetailsTableConfiguration() }))
        {
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningTestDetailsTableComponent"/> from an existing object.
        /// </summary>
        public ScreeningTestDetailsTableComponent(IReportComponent other)
            : this(other as ScreeningTestDetailsTableComponent)
        {
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningTestDetailsTableComponent"/> from another <see cref="ScreeningTestDetailsTableComponent"/>.
        /// </summary>
        public ScreeningTestDetailsTableComponent(ScreeningTestDetailsTableComponent other)
            : this(new DelegateValueChooser<IScreeningTestDetailsTableComponent>(new Initializer
            {
                Configuration = new ScreeningTestDetailsTableConfiguration(other.Configuration),
            }))
        {
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningTestDetailsTableComponent"/> from a serialized stream.
        /// </summary>
        /// <param name="objectSource">The serialized data source</param>
        public ScreeningTestDetailsTableComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IScreeningTestDetailsTableComponent>(objectSource))
        {
        }

        /// <summary>
        /// Every public constructor reaches this one. Copying needs a non-null component of this
        /// exact type, because the cast gives null otherwise and other.Configuration then throws.
        /// </summary>
        private ScreeningTestDetailsTableComponent(IValueChooser<IScreeningTestDetailsTableComponent> initialValueChooser)
            : base(ComponentType<ScreeningTestDetailsTableComponentType>.Instance)
        {
            // Configuration comes from the initializer or the serialized source under
            // ConfigurationPropertyName, the same key Serialize writes.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, IxtadorCore.Util.TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
            componentViewModelList = new System.Collections.Generic.List<ScreeningTestDetailsTableComponentViewModel>();
            configurationViewModelList = new System.Collections.Generic.List<ComponentConfigurationViewModel>();
        }

        #endregion Constructor

        /// <summary>
        /// The configuration settings for this report component
        /// </summary>
        public ScreeningTestDetailsTableConfiguration Configuration => configuration;

        /// <summary>
        /// Gets a new instance of <see cref="ScreeningTestDetailsTableComponentViewModel"/>
        /// to represent this report component.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(
            bool designMode, IDataProvider dataProvider, System.Nullable<System.Windows.Size> size = null)
        {
            var viewModel = new ScreeningTestDetailsTableComponentViewModel(configuration, dataProvider);
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Gets a new instance of <see cref="IReportComponentConfigurationViewModel"/>
        /// to represent the configurable properties of this report component.
        /// </summary>
        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var viewModel = new ComponentConfigurationViewModel(configuration);
            configurationViewModelList.Add(viewModel);
            return viewModel;
        }

        #region Serialization

        /// <summary>
        /// Serialize the contents of the report component
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            // Moniker and version precede the base fields and configuration in the output. Keep
            // VersionValue in step with what is written.
            serializer.Name = Moniker;
            IxtadorCore.Util.SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        #endregion

        /// <summary>
        /// Returns whether the enclosed objects have changed.
        /// </summary>
        public override bool IsChanged()
        {
            // Only the configuration counts toward the changed state.
            return configuration.IsChanged();
        }

        /// <summary>
        /// Resets the IsChanged flag to false.
        /// </summary>
        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }

        /// <summary>
        /// Clean up and dispose this class instance.
        /// </summary>
        public override void Dispose()
        {
            foreach (ScreeningTestDetailsTableComponentViewModel viewModel in componentViewModelList)
            {
                // Null entries are tolerated. The lists are cleared after disposal, so calling
                // Dispose again disposes nothing twice.
                viewModel?.Dispose();
            }
            componentViewModelList.Clear();

            foreach (ComponentConfigurationViewModel viewModel in configurationViewModelList)
            {
                viewModel?.Dispose();
            }
            configurationViewModelList.Clear();
        }
    }
}
