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
    /// Report component that places the wideband absorbance graph. All of its own state is
    /// Configuration, which is what gets copied, saved and change-tracked.
    /// </summary>
    public class WideBandAbsorbanceComponent : ValbeLia.IxtadorCoreReporting.Model.Component, IWideBandAbsorbanceComponent
    {

        /// <summary>
        /// Plain value holder, so that new and copied components pass their configuration through
        /// the same value-chooser path as loaded ones.
        /// </summary>
        class Initializer : IWideBandAbsorbanceComponent
        {
            public WideBandGraphConfiguration Configuration { get; set; }
        }

        private const string VersionValue = "1.0";
        /// <summary>
        /// Written as the serializer name of every saved component, so changing it changes the
        /// saved form.
        /// </summary>
        public const string Moniker = "WideBandAbsorbanceComponent";

        /// <summary>
        /// Taken from the property itself, so renaming Configuration also changes the key that
        /// saving and loading use.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceComponent>(p => p.Configuration);
        /// <summary>
        /// Every view model handed out is kept here until Dispose. Nothing removes it earlier, so
        /// each call to a Create method adds one entry.
        /// </summary>
        private readonly List<WideBandAbsorbanceComponentViewModel> wideBandAbsorbanceComponentViewModels = new List<WideBandAbsorbanceComponentViewModel>();
        private readonly List<ComponentConfigurationViewModel> componentConfigurationViewModels = new List<ComponentConfigurationViewModel>();


        /// <summary>
        /// A new component starts with a fresh configuration for the absorbance sub-test.
        /// </summary>
        public WideBandAbsorbanceComponent() : this(new DelegateValueChooser<IWideBandAbsorbanceComponent>(new Initializer { Configuration = new WideBandGraphConfiguration(WideBandSubTestType.Absorbance) }))
        {

        }
        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandAbsorbanceComponent" /> class
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandAbsorbanceComponent(IReportComponent other) : this(other as IWideBandAbsorbanceComponent) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandAbsorbanceComponent" /> class
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandAbsorbanceComponent(IWideBandAbsorbanceComponent other) : this(new DelegateValueChooser<IWideBandAbsorbanceComponent>(new Initializer { Configuration = new WideBandGraphConfiguration(other.Configuration
            ) }))
        { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandAbsorbanceComponent" /> class
        /// </summary>
        /// <param name="objectSource">an object source.</param>
        public WideBandAbsorbanceComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IWideBandAbsorbanceComponent>(objectSource))
        { }

        /// <summary>
        /// All public constructors end here. The chooser decides where the configuration comes
        /// from: the initializer for new and copied components, or the object source when loading.
        /// </summary>
        private WideBandAbsorbanceComponent(IValueChooser<IWideBandAbsorbanceComponent> valueChooser) : base(ComponentType<WideBandAbsorbanceComponentType>.Instance)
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
            // The view model gets this component's own configuration instance, not a copy.
            var viewModel = new WideBandAbsorbanceComponentViewModel(this.Configuration, dataProvider);
            wideBandAbsorbanceComponentViewModels.Add(viewModel);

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
            // Only the configuration is checked, so base component state never counts as a change.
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
        /// Disposes every view model this component created and clears both lists. A second call
        /// finds empty lists and does nothing.
        /// </summary>
        public override void Dispose()
        {
            foreach (WideBandAbsorbanceComponentViewModel viewModel in wideBandAbsorbanceComponentViewModels)
            {
                viewModel?.Dispose();
            }
            wideBandAbsorbanceComponentViewModels.Clear();

            foreach (ComponentConfigurationViewModel viewModel in componentConfigurationViewModels)
            {
                viewModel?.Dispose();
            }
            componentConfigurationViewModels.Clear();
        }

    }
}
