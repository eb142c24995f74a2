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
    /// Report component that places the wideband tympanogram graph. Its own state is only
    /// Configuration, which is copied, saved and change-tracked.
    /// </summary>
    public class WideBandWBTComponent : ValbeLia.IxtadorCoreReporting.Model.Component, IWideBandWBTComponent
    {

        /// <summary>
        /// Plain value holder, so that new and copied components go through the same chooser path
        /// as loaded ones.
        /// </summary>
        class Initializer : IWideBandWBTComponent
        {
            public WideBandGraphConfiguration Configuration { get; set; }
        }

        private const string VersionValue = "1.0";
        /// <summary>
        /// Written as the serializer name of every saved component, so changing it changes the
        /// saved form.
        /// </summary>
        public const string Moniker = "WideBandWBTComponent";

        /// <summary>
        /// Derived from the property, so renaming Configuration also changes the key used for both
        /// saving and loading.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<WideBandWBTComponent>(p => p.Configuration);
        /// <summary>
        /// Holds every view model handed out until Dispose releases it. Each call to a Create
        /// method adds one entry.
        /// </summary>
        private readonly List<WideBandWBTComponentViewModel> wideBandWBTComponentViewModels = new List<WideBandWBTComponentViewModel>();
        private readonly List<ComponentConfigurationViewModel> componentConfigurationViewModels = new List<ComponentConfigurationViewModel>();


        /// <summary>
        /// A new component starts with a fresh configuration for the WBT sub-test.
        /// </summary>
        public WideBandWBTComponent() : this(new DelegateValueChooser<IWideBandWBTComponent>(new Initializer { Configuration = new WideBandGraphConfiguration(WideBandSubTestType.WBT) }))
        {

        }
        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandWBTComponent" /> class
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandWBTComponent(IReportComponent other) : this(other as IWideBandWBTComponent) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandWBTComponent" /> class
        /// </summary>
        /// <param name="other">Compoenent of same type</param>
        public WideBandWBTComponent(IWideBandWBTComponent other) : this(new DelegateValueChooser<IWideBandWBTComponent>(new Initializer { Configuration = new WideBandGraphConfiguration(other.Configuration
            ) }))
        { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandWBTComponent" /> class
        /// </summary>
        /// <param name="objectSource">an object source.</param>
        public WideBandWBTComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IWideBandWBTComponent>(objectSource))
        { }

        /// <summary>
        /// All public constructors end here. The chooser supplies the configuration from the
        /// initializer, or from the object source when loading.
        /// </summary>
        private WideBandWBTComponent(IValueChooser<IWideBandWBTComponent> valueChooser) : base(ComponentType<WideBandWBTComponentType>.Instance)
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
            // The view model shares this component's configuration instance.
            var viewModel = new WideBandWBTComponentViewModel(this.Configuration, dataProvider);
            wideBandWBTComponentViewModels.Add(viewModel);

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
            // Only the configuration decides whether the component has changed.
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
        /// Disposes each view model this component created and clears both lists, so a repeated
        /// call has nothing left to dispose.
        /// </summary>
        public override void Dispose()
        {
            foreach (WideBandWBTComponentViewModel viewModel in wideBandWBTComponentViewModels)
            {
                viewModel?.Dispose();
            }
            wideBandWBTComponentViewModels.Clear();

            foreach (ComponentConfigurationViewModel viewModel in componentConfigurationViewModels)
            {
                viewModel?.Dispose();
            }
            componentConfigurationViewModels.Clear();
        }

    }
}
