/*
 * Builds the Stenger report view and its configuration view around one StengerConfiguration that
 * lives as long as the component. Every public constructor funnels into the private one, which
 * takes the configuration from a value chooser: a new default, one built from another component's
 * configuration, or one read from an object source. IsChanged and ResetIsChanged look only at that
 * configuration, and the view models handed out are kept until Dispose disposes them.
 */
using System.Collections.Generic;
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
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the Stenger test. Its configuration (the signal source) is shared by
    /// every view model it creates and is written out by Serialize.
    /// </summary>
    public class StengerComponent : Component
    {
        public const string Moniker = "StengerComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Derived from the Configuration property, so reading in the constructor and writing in
        /// Serialize always use the same key.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<StengerComponent>(x => x.Configuration);

        /// <summary>
        /// Every view model handed out is kept here, and nothing removes it before Dispose, so each
        /// Create call adds one entry.
        /// </summary>
        private readonly List<StengerComponentViewModel> componentViewModelList;
        private readonly List<ComponentConfigurationViewModel> configurationViewModelList;

        /// <summary>
        /// Supplies ready-made values through the same IStengerComponent shape that the
        /// deserializing chooser reads, so one private constructor serves the new, copy and read
        /// paths.
        /// </summary>
        private class Initializer : IStengerComponent
        {
            public StengerConfiguration Configuration { get; set; }
        }

        public StengerComponent() : this(new DelegateValueChooser<IStengerComponent>(new Initializer { Configuration = new StengerConfiguration() }))
        {
        }

        /// <summary>
        /// other must be a StengerComponent: any other type becomes null through as, and the copy
        /// constructor then throws on other.Configuration.
        /// </summary>
        public StengerComponent(IReportComponent other) : this(other as StengerComponent)
        {
        }

        public StengerComponent(StengerComponent other)
            : this(new DelegateValueChooser<IStengerComponent>(new Initializer { Configuration = new StengerConfiguration(other.Configuration) }))
        {
        }

        public StengerComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IStengerComponent>(objectSource))
        {
        }

        private StengerComponent(IValueChooser<IStengerComponent> initialValueChooser) : base(ComponentType<StengerComponentType>.Instance)
        {
            Configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            componentViewModelList = new List<StengerComponentViewModel>();
            configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        public StengerConfiguration Configuration { get; }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new StengerComponentViewModel(Configuration, dataProvider);
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var viewModel = new ComponentConfigurationViewModel(Configuration);
            configurationViewModelList.Add(viewModel);
            return viewModel;
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, Configuration);
        }

        public override bool IsChanged()
        {
            return Configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            Configuration.ResetIsChanged();
        }

        public override void Dispose()
        {
            // The null check skips null entries, and clearing both lists means a second Dispose
            // finds nothing to dispose.
            componentViewModelList.ForEach(viewModel => viewModel?.Dispose());
            componentViewModelList.Clear();

            configurationViewModelList.ForEach(viewModel => viewModel?.Dispose());
            configurationViewModelList.Clear();
        }
    }
}
