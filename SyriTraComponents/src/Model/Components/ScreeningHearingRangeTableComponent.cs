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
    /// A data container for the ScreeningHearingRangeTable component
    /// in the report layout designer.</summary>
    public class ScreeningHearingRangeTableComponent : Component
    {
        /// <summary>
        /// Supplies the configuration through the component interface. This lets the default and
        /// copy constructors use the same value-chooser path that deserialization uses.
        /// </summary>
        private class Initializer : IScreeningHearingRangeTableComponent
        {
            public ScreeningHearingRangeTableConfiguration Configuration { get; set; }
        }

        /// <summary>
        /// The moniker of <see cref="ScreeningHearingRangeTableComponent"/>.
        /// </summary>
        public const string Moniker = "ScreeningHearingRangeTableComponent";

        /// <summary>
        /// The version value of <see cref="ScreeningHearingRangeTableComponent"/>
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Key for the configuration in saved layouts, taken from the Configuration property's
        /// name. Serialize writes under this key and the private constructor reads under it, so
        /// renaming the property changes stored data.
        /// </summary>
        private static readonly string ConfigurationPropertyName = IxtadorCore.Util.TypeUtil.GetPropertyName<ScreeningHearingRangeTableComponent>(x => x.Configuration);

        /// <summary>
        /// Every view model created below is given this one instance, and change tracking reads it
        /// too.
        /// </summary>
        private readonly ScreeningHearingRangeTableConfiguration configuration;
        /// <summary>
        /// Every view model handed out is kept here so Dispose can release it. The lists only grow
        /// until Dispose empties them.
        /// </summary>
        private System.Collections.Generic.List<ScreeningHearingRangeTableComponentViewModel> componentViewModelList;
        private System.Collections.Generic.List<ComponentConfigurationViewModel> configurationViewModelList;

        /// <summary>
        /// Create a new instance of <see cref="ScreeningHearingRangeTableComponent"/> with a default configuration.
        /// </summary>
        public ScreeningHearingRangeTableComponent()
            : this(new DelegateValueChooser<IScreeningHearingRangeTableComponent>(new Initializer
                { Configuration = new ScreeningHearingRangeTableConfiguration() }))
        {
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningHearingRangeTableComponent"/> from an existing object.
        /// </summary>
        public ScreeningHearingRangeTableComponent(IReportComponent other)
            : this(other as ScreeningHearingRangeTableComponent)
        {
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningHearingRangeTableComponent"/> from another <see cref="ScreeningHearingRangeTableComponent"/>.
        /// </summary>
        public ScreeningHearingRangeTableComponent(ScreeningHearingRangeTableComponent other)
            : this(new DelegateValueChooser<IScreeningHearingRangeTableComponent>(new Initializer
            {
                Configuration = new ScreeningHearingRangeTableConfiguration(other.Configuration),
            }))
        {
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningHearingRangeTableComponent"/> from a serialized stream.
        /// </summary>
        /// <param name="objectSource">The serialized data source</param>
        public ScreeningHearingRangeTableComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IScreeningHearingRangeTableComponent>(objectSource))
        {
        }

        /// <summary>
        /// All public constructors end here. The copy path needs a non-null component of this exact
        /// type, because a failed cast gives null and other.Configuration then throws.
        /// </summary>
        private ScreeningHearingRangeTableComponent(IValueChooser<IScreeningHearingRangeTableComponent> initialValueChooser)
            : base(ComponentType<ScreeningHearingRangeTableComponentType>.Instance)
        {
            // Takes the configuration from the initializer or from the serialized source, looked
            // up under ConfigurationPropertyName.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, IxtadorCore.Util.TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
            componentViewModelList = new System.Collections.Generic.List<ScreeningHearingRangeTableComponentViewModel>();
            configurationViewModelList = new System.Collections.Generic.List<ComponentConfigurationViewModel>();
        }

        /// <summary>
        /// The configuration settings for this report component
        /// </summary>
        public ScreeningHearingRangeTableConfiguration Configuration => configuration;

        /// <summary>
        /// Gets a new instance of <see cref="ScreeningHearingRangeTableComponentViewModel"/>
        /// to represent this report component.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(
            bool designMode, IDataProvider dataProvider, System.Nullable<System.Windows.Size> size = null)
        {
            var viewModel = new ScreeningHearingRangeTableComponentViewModel(configuration, dataProvider);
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

        /// <summary>
        /// Serialize the contents of the report component
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            // Moniker and version are written before the base fields and the configuration.
            // VersionValue should change whenever what is written here changes.
            serializer.Name = Moniker;
            IxtadorCore.Util.SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        /// <summary>
        /// Returns whether the enclosed objects have changed.
        /// </summary>
        public override bool IsChanged()
        {
            // Change tracking covers the configuration alone.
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
            foreach (ScreeningHearingRangeTableComponentViewModel viewModel in componentViewModelList)
            {
                // Null entries are skipped. Clearing afterwards means a second Dispose finds
                // nothing left to dispose.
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
