/*
 * Tympanometry graph report component that keeps one TympanometryGraphConfiguration and owns every
 * view model it hands out. A component can start from defaults or from a stored object source. It
 * can also start from another tympanometry or wide-band tympanometry graph component, whose
 * configuration is used to build a new one. Each created view model is recorded in a list, and
 * Dispose disposes and clears both lists. Serialization and change tracking go through the
 * configuration alone.
 */
using System.Collections.Generic;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>
    /// Tympanometry Graph Component
    /// </summary>
    public class TympanometryGraphComponent : Component, ITympanometryGraphComponent
    {
        public const string Moniker = "TympanometryGraphComponent";
        public const string VersionValue = "1.0";

        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<TympanometryGraphComponent>((x => x.Configuration));
        private TympanometryGraphConfiguration configuration;
        private List<TympanometryGraphComponentViewModel> tympGraphComponentViewModelList;
        private List<ComponentConfigurationViewModel> tympComponentConfigurationViewModelList;

        public TympanometryGraphComponent() : this(new DelegateValueChooser<ITympanometryGraphComponent>(new Initializer { Configuration = new TympanometryGraphConfiguration() }))
        {
        }

        /// <summary>
        /// Cannot chain to the private constructor, because the value source depends on the runtime
        /// type of other; it calls Initialize after the base constructor instead.
        /// </summary>
        public TympanometryGraphComponent(IReportComponent other) : base(ComponentType<TympanometryGraphComponentType>.Instance)
        {
            var source = other as TympanometryGraphComponent;

            var wideBandSource = other as WideBandTympanometryGraphComponent;
            // A plain TympanometryGraphComponent is checked first. If other is neither type,
            // Initialize does not run, and configuration and both lists stay null.
            if (source != null)
            {
                Initialize(new DelegateValueChooser<ITympanometryGraphComponent>(new Initializer { Configuration = new TympanometryGraphConfiguration(source.Configuration) } ));
            }
            else if (wideBandSource != null)
                Initialize(new DelegateValueChooser<ITympanometryGraphComponent>(new Initializer() { Configuration = new TympanometryGraphConfiguration(wideBandSource.Configuration) }));
        }

        public TympanometryGraphComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<ITympanometryGraphComponent>(objectSource))
        {
        }

        private TympanometryGraphComponent(IValueChooser<ITympanometryGraphComponent> initialValueChooser)
            : base(ComponentType<TympanometryGraphComponentType>.Instance)
        {
            // Reads the configuration from the chooser under ConfigurationPropertyName, the same
            // key Serialize writes, so a stored component reads back the value it wrote.
            this.configuration = initialValueChooser.ChooseSerializable(x => x.Configuration,
                                                                   TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
            this.tympGraphComponentViewModelList = new List<TympanometryGraphComponentViewModel>();
            this.tympComponentConfigurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        /// <summary>
        /// Repeats the private constructor's body for the converting constructor; a change to one
        /// has to be made in the other as well.
        /// </summary>
        private void Initialize(IValueChooser<ITympanometryGraphComponent> initialValueChooser)
        {
            this.configuration = initialValueChooser.ChooseSerializable(x => x.Configuration,
                                                                   TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
            this.tympGraphComponentViewModelList = new List<TympanometryGraphComponentViewModel>();
            this.tympComponentConfigurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        public TympanometryGraphConfiguration Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        /// designMode and size are not passed on. The view model is stored so Dispose can release
        /// it, and the list grows by one on every call.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var tympanometryGraphComponentViewModel = new TympanometryGraphComponentViewModel(configuration, dataProvider);

            this.tympGraphComponentViewModelList.Add(tympanometryGraphComponentViewModel);

            return tympanometryGraphComponentViewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var componentConfigurationViewModel = new ComponentConfigurationViewModel(configuration);

            // Kept for disposal in the same way as the report view models.
            this.tympComponentConfigurationViewModelList.Add(componentConfigurationViewModel);

            return componentConfigurationViewModel;
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        public override bool IsChanged()
        {
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }

        /// <summary>
        /// Skips null entries and clears both lists, so a second call finds them empty. The lists
        /// themselves remain, so the component can still create view models afterwards.
        /// </summary>
        public override void Dispose()
        {
            foreach (var tympanometryGraphComponentViewModel in this.tympGraphComponentViewModelList)
            {
                 tympanometryGraphComponentViewModel?.Dispose();
            }

            this.tympGraphComponentViewModelList.Clear();

            foreach (var componentConfigurationViewModel in this.tympComponentConfigurationViewModelList)
            {
                 componentConfigurationViewModel?.Dispose();
                }

            this.tympComponentConfigurationViewModelList.Clear();
        }

        /// <summary>
        /// Minimal carrier of a ready configuration, read by DelegateValueChooser.
        /// </summary>
        private class Initializer : ITympanometryGraphComponent
        {
            public TympanometryGraphConfiguration Configuration { get; set; }
        }
    }
}
