/*
 * Implements the reflex table report component, which owns one ReflexTableConfiguration, passes it
 * to every view model it creates, and persists it. The public constructors all chain into the
 * private one and differ only in where the configuration comes from: a new default, another
 * component's configuration, or an object source being deserialized. Each view model the factory
 * methods create is kept in a list so Dispose can release it. The lists grow by one on every
 * factory call.
 */
using System;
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
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    public class ReflexTableComponent: Component, IReflexTableComponent
    {
        /// <summary>
        /// Carries a prepared configuration for DelegateValueChooser, which the private constructor
        /// reads back through the IReflexTableComponent accessor.
        /// </summary>
        private class Initializer : IReflexTableComponent
        {
            public ReflexTableConfiguration Configuration { get; set; }
        }

        public ReflexTableComponent()
            :this(new DelegateValueChooser<IReflexTableComponent>(new Initializer() { Configuration = new ReflexTableConfiguration()}))
            { }

        /// <summary>
        /// The as cast yields null for any other component type, and the chained constructor then
        /// fails when it reads other.Configuration.
        /// </summary>
        public ReflexTableComponent(IReportComponent other)
            : this(other as ReflexTableComponent)
        { }

        /// <summary>
        /// Builds a new configuration object from the other component's configuration instead of
        /// letting the two components share one instance.
        /// </summary>
        public ReflexTableComponent(ReflexTableComponent other)
            : this(new DelegateValueChooser<IReflexTableComponent>(new Initializer() { Configuration = new ReflexTableConfiguration(other.Configuration)}))
            { }

        public ReflexTableComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IReflexTableComponent>(objectSource)) { }

        private ReflexTableComponent(IValueChooser<IReflexTableComponent> initialValueChooser)
            : base(ComponentType<ReflexTableComponentType>.Instance)
        {
            // ChooseSerializable returns a function of the property name, and applying it to
            // ConfigurationPropertyName selects the configuration from the template or from the
            // object source under the same key that Serialize writes.
            this.configuration = initialValueChooser.ChooseSerializable(
                x => x.Configuration,
                TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
            reflexTableComponentVMList = new List<ReflexTableComponentViewModel>();
            reflexTableComponentConfigurationVMList = new List<ComponentConfigurationViewModel>();
        }

        public ReflexTableConfiguration Configuration
        {
            get { return this.configuration; }
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(
            bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var reportComponentViewModel = new ReflexTableComponentViewModel(configuration, dataProvider);
            // Kept so that Dispose can release it later.
            this.reflexTableComponentVMList.Add(reportComponentViewModel);
            return reportComponentViewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var reportComponentConfigurationViewModel = new ComponentConfigurationViewModel(configuration);
            this.reflexTableComponentConfigurationVMList.Add(reportComponentConfigurationViewModel);
            return reportComponentConfigurationViewModel;
        }

        public override void Serialize(ISerializer serializer)
        {
            // Writes the moniker and version ahead of the base data. The configuration goes last,
            // under ConfigurationPropertyName, which is where the IObjectSource constructor reads
            // it back.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        public override Boolean IsChanged()
        {
            // Only edits to the configuration count as changes; base component state is not
            // consulted.
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }

        public override void Dispose()
        {
            // Null entries are skipped, and clearing the list afterwards stops a second Dispose
            // call from disposing the same view models again.
            foreach (ReflexTableComponentViewModel reflexTableComponentViewModel in this.reflexTableComponentVMList)
            {
                reflexTableComponentViewModel?.Dispose();
            }
            this.reflexTableComponentVMList.Clear();

            foreach (ComponentConfigurationViewModel componentConfigurationViewModel in this.reflexTableComponentConfigurationVMList)
            {
                componentConfigurationViewModel?.Dispose();
            }
            this.reflexTableComponentConfigurationVMList.Clear();
        }

        private readonly ReflexTableConfiguration configuration;
        private List<ReflexTableComponentViewModel> reflexTableComponentVMList;
        private List<ComponentConfigurationViewModel> reflexTableComponentConfigurationVMList;

        public const string Moniker = "ReflexTableComponent";
        public const string VersionValue = "1.0";

        private static readonly string ConfigurationPropertyName =
            TypeUtil.GetPropertyName<ReflexTableComponent>(x => x.Configuration);
    }
}
