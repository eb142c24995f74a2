using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>
    /// Report component that places the user-defined wideband graph. Configuration is its only own
    /// state, and it is what gets copied, saved and change-tracked.
    /// </summary>
    public class WideBandUserComponent : ValbeLia.IxtadorCoreReporting.Model.Component, IWideBandUserComponent
    {

        /// <summary>
        /// Plain value holder, so that new and copied components use the same chooser path as
        /// loaded ones.
        /// </summary>
        class Initializer : IWideBandUserComponent
        {
            public WideBandGraphConfiguration Configuration { get; set; }
        }

        private const string VersionValue = "1.0";
        /// <summary>
        /// Written as the serializer name of every saved component, so changing it changes the
        /// saved form.
        /// </summary>
        public const string Moniker = "WideBandUserComponent";

        /// <summary>
        /// Taken from the property, so renaming Configuration changes the key that both saving and
        /// loading use.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<WideBandUserComponent>(p => p.Configuration);
        /// <summary>
        /// Every view model created is kept here until Dispose. Each call to a Create method adds
        /// one entry.
        /// </summary>
        private readonly List<WideBandUserComponentViewModel> wideBandUserComponentViewModels = new List<WideBandUserComponentViewModel>();
        private readonly List<ComponentConfigurationViewModel> componentConfigurationViewModels = new List<ComponentConfigurationViewModel>();


        /// <summary>
        /// A new component starts with a fresh configuration for the user tab sub-test.
        /// </summary>
        public WideBandUserComponent() : this(new DelegateValueChooser<IWideBandUserComponent>(new Initializer { Configuration = new WideBandGraphConfiguration(WideBandSubTestType.UserTab) }))
        {

        }
        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandUserComponent" /> class
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandUserComponent(IReportComponent other) : this(other as IWideBandUserComponent) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandUserComponent" /> class
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandUserComponent(IWideBandUserComponent other) : this(new DelegateValueChooser<IWideBandUserComponent>(new Initializer { Configuration = new WideBandGraphConfiguration(other.Configuration
            ) }))
        { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandUserComponent" /> class
        /// </summary>
        /// <param name="objectSource">an object source.</param>
        public WideBandUserComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IWideBandUserComponent>(objectSource))
        { }

        /// <summary>
        /// All public constructors end here. The chooser takes the configuration from the
        /// initializer, or from the object source when loading.
        /// </summary>
        private WideBandUserComponent(IValueChooser<IWideBandUserComponent> valueChooser) : base(ComponentType<WideBandUserComponentType>.Instance)
        {
            Configuration = valueChooser.ChooseSerializable(p => p.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
        }

        public WideBandGraphConfiguration Configuration { get; }

        /// <summary>
        ///     Get ViewModel.
        /// </summary>
        /// <param name="designMode">true if this component in design mode, false whenn this component in report run mode</param>
        /// <param name="dataProvider">data provider.</param>
        /// <param name="size">Size of the visualization.</param>
        /// <returns>Data Biew Model.</returns>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // The view model works on this component's own configuration instance, not a copy.
            var viewModel = new WideBandUserComponentViewModel(this.Configuration, dataProvider);
            wideBandUserComponentViewModels.Add(viewModel);

            return viewModel;
        }
        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            ComponentConfigurationViewModel viewModel = new ComponentConfigurationViewModel(this.Configuration);
            componentConfigurationViewModels.Add(viewModel);

            return viewModel;
        }

        /// <summary>
        ///     Serialize.
        /// </summary>
        /// <param name="serializer">ISerializer object.</param>
        public override void Serialize(ISerializer serializer)
        {
            // Order written: name, version, base data, then the configuration.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, Configuration);
        }

        /// <summary>
        ///     This class is changed or not.
        /// </summary>
        /// <returns>true if this class changed; otherwise false if this class not changed.</returns>
        public override bool IsChanged()
        {
            // Only the configuration is consulted; base component state is not part of the change
            // check.
            return Configuration.IsChanged();
        }

        /// <summary>
        ///     Reset IsChanged value of Configuration classes
        /// </summary>
        public override void ResetIsChanged()
        {
            Configuration?.ResetIsChanged();
        }

        /// <summary>
        /// Disposes every view model this component created and clears both lists, so calling it
        /// again does nothing.
        /// </summary>
        public override void Dispose()
        {
            foreach (WideBandUserComponentViewModel viewModel in wideBandUserComponentViewModels)
            {
                viewModel?.Dispose();
            }
            wideBandUserComponentViewModels.Clear();

            foreach (ComponentConfigurationViewModel viewModel in componentConfigurationViewModels)
            {
                viewModel?.Dispose();
            }
            componentConfigurationViewModels.Clear();
        }

    }
}
