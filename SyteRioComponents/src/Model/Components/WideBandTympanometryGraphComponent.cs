using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using System.Collections.Generic;

namespace ValbeLia.SyteRio.Model.Components
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using System.Linq.Expressions;
    using System.Windows;
    using Views;

    /// <summary>
    /// Report component for the tympanometry graph. As with the wideband components, its only own
    /// state is the configuration, which is copied, saved and change-tracked.
    /// </summary>
    public class WideBandTympanometryGraphComponent : Component, ITympanometryGraphComponent
    {
        /// <summary>
        /// Value holder, so that new and copied components go through the same chooser path as
        /// loaded ones.
        /// </summary>
        class Initializer : ITympanometryGraphComponent
        {
            public TympanometryGraphConfiguration Configuration { get; set; }
        }

        /// <summary>
        /// Written as the serializer name of every saved component, so changing it changes the
        /// saved form.
        /// </summary>
        public const string Moniker = "WideBandTympanometryGraphComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Derived from the Configuration property, so renaming that property changes the key used
        /// for both saving and loading.
        /// </summary>
        static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<WideBandTympanometryGraphComponent>(p => p.Configuration);

        /// <summary>
        /// Set once in the constructor. Every view model created below shares this same instance.
        /// </summary>
        private readonly TympanometryGraphConfiguration configuration;

        /// <summary>
        /// Each view model handed out is held here until Dispose releases it. Each call to a Create
        /// method adds one entry.
        /// </summary>
        List<TympanometryGraphComponentViewModel> tympGraphComponentViewModelList;
        List<ComponentConfigurationViewModel> tympComponentConfigurationViewModelList;

        /// <summary>
        /// Initializes a new instance of the tympanometry graph compoenent
        /// </summary>
        public WideBandTympanometryGraphComponent()
            : this(new DelegateValueChooser<ITympanometryGraphComponent>(new Initializer { Configuration = new TympanometryGraphConfiguration(true) }))
        {
        }

        /// <summary>
        /// Initializes a new instance of the tympanometry graph compoenent
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandTympanometryGraphComponent(IReportComponent other)
            : this(other as WideBandTympanometryGraphComponent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the tympanometry graph compoenent
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandTympanometryGraphComponent(WideBandTympanometryGraphComponent other)
            : this(
                new DelegateValueChooser<ITympanometryGraphComponent>(
                    new Initializer
                    {
                        Configuration = new TympanometryGraphConfiguration(other.configuration)
                    }))
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="WideBandTympanometryGraphComponent"/> class.
        /// </summary>
        /// <param name="objectSource">an object source.</param>
        public WideBandTympanometryGraphComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<ITympanometryGraphComponent>(objectSource))
        {
        }

        /// <summary>
        /// All public constructors end here. The lists are created here rather than at declaration,
        /// so every construction path has them before any view model is requested.
        /// </summary>
        private WideBandTympanometryGraphComponent(IValueChooser<ITympanometryGraphComponent> initialValueChooser)
            : base(ComponentType<WideBandTympanometryGraphComponentType>.Instance)
        {
            configuration = initialValueChooser.ChooseSerializable(p => p.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
            tympGraphComponentViewModelList = new List<TympanometryGraphComponentViewModel>();
            tympComponentConfigurationViewModelList = new List<ComponentConfigurationViewModel>();
        }


        /// <summary>
        /// Read-only, because the field is fixed at construction.
        /// </summary>
        public TympanometryGraphConfiguration Configuration
        {
            get { return this.configuration; }
        }

        /// <summary>
        /// Get ViewModel.
        /// </summary>
        /// <param name="designMode">true if this component in design mode, false whenn this component in report run mode</param>
        /// <param name="dataProvider">data provider.</param>
        /// <param name="size">Size of the visualization.</param>
        /// <returns>Data Biew Model.</returns>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // The display view model and any configuration view models work on the same
            // configuration instance.
            var viewModel = new TympanometryGraphComponentViewModel(this.configuration, dataProvider);
            tympGraphComponentViewModelList.Add(viewModel);

            return viewModel;
        }
        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            ComponentConfigurationViewModel viewModel = new ComponentConfigurationViewModel(this.configuration);
            tympComponentConfigurationViewModelList.Add(viewModel);

            return viewModel;
        }


        /// <summary>
        /// Serialize.
        /// </summary>
        /// <param name="serializer">ISerializer object.</param>
        public override void Serialize(ISerializer serializer)
        {
            // Order written: name, version, base data, then the configuration.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }

        /// <summary>
        /// This class is changed or not.
        /// </summary>
        /// <returns>true if this class changed; otherwise false if this class not changed.</returns>
        public override bool IsChanged()
        {
            // Only the configuration counts; base component state is not checked.
            return this.configuration.IsChanged();
        }

        /// <summary>
        /// Reset IsChanged value of Configuration classes
        /// </summary>
        public override void ResetIsChanged()
        {
            this.configuration.ResetIsChanged();
        }

        /// <summary>
        /// Disposes each view model this component created and clears both lists, so a repeated
        /// call has nothing left to dispose.
        /// </summary>
        public override void Dispose()
        {
            foreach (TympanometryGraphComponentViewModel viewModel in this.tympGraphComponentViewModelList)
            {
                viewModel?.Dispose();
            }
            this.tympGraphComponentViewModelList.Clear();

            foreach (ComponentConfigurationViewModel viewModel in this.tympComponentConfigurationViewModelList)
            {
                viewModel?.Dispose();
            }
            this.tympComponentConfigurationViewModelList.Clear();
        }
    }
}
