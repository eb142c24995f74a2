/*
 * Owns a configuration object for one report component and produces view models that display it or
 * let it be edited. The three public sources of a configuration, a new default, a copy of another
 * component, or deserialized data, are expressed as value choosers and resolved in one private
 * constructor. Every created view model is remembered so Dispose can release it. Serialization
 * writes the configuration under the same property name used to read it, and change tracking
 * forwards to the configuration.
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
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    public class QuickSinComponent : Component
    {

        public const string Moniker = "QuickSinComponent";
        public const string VersionValue = "1.0";

        private readonly IxtadorSuiteCore.Configuration.QuickSinConfiguration configuration;

        /// <summary>
        /// Supplies an existing configuration through IQuickSinComponent so DelegateValueChooser
        /// can return it just as a deserializer would.
        /// </summary>
        private class Initializer : IQuickSinComponent
        {
            public Initializer() { }
            public IxtadorSuiteCore.Configuration.QuickSinConfiguration Configuration { get; set; }
        }

        public QuickSinComponent() : this(new DelegateValueChooser<IQuickSinComponent>(new Initializer()
        {
            Configuration = new IxtadorSuiteCore.Configuration.QuickSinConfiguration(),
        }))
        { }

        /// <summary>
        /// A null argument or a different component type becomes null through the as cast, which
        /// makes the copy constructor throw a NullReferenceException on other.Configuration.
        /// </summary>
        public QuickSinComponent(IReportComponent other) : this(other as QuickSinComponent) { }

        public QuickSinComponent(QuickSinComponent other) : this(new DelegateValueChooser<IQuickSinComponent>(new Initializer()
        {
            Configuration = new IxtadorSuiteCore.Configuration.QuickSinConfiguration(other.Configuration),
        }))
        { }

        public QuickSinComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IQuickSinComponent>(objectSource)) { }

        /// <summary>
        /// All construction paths converge here. The static ConfigurationPropertyName is
        /// initialized before any instance constructor runs, so it is safe to use as the key.
        /// </summary>
        private QuickSinComponent(IValueChooser<IQuickSinComponent> initialValueChooser) : base(ComponentType<QuickSinComponentType>.Instance)
        {
            this.configuration = initialValueChooser.ChooseSerializable(
                x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            this.componentViewModelList = new List<QuickSinComponentViewModel>();
            this.configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        public IxtadorSuiteCore.Configuration.QuickSinConfiguration Configuration { get { return this.configuration; } }

        /// <summary>
        /// designMode and size have no effect. Every call adds a new view model bound to this
        /// component's configuration field to the tracking list.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var result = new QuickSinComponentViewModel(this.configuration, dataProvider);
            this.componentViewModelList.Add(result);
            return result;
        }

        #region IReportComponentConfigurationItem
        public override IxtadorCoreReporting.Interfaces.IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var result = new ComponentConfigurationViewModel(this.configuration);
            this.configurationViewModelList.Add(result);
            return result;
        }
        #endregion

        #region ISerializable
        /// <see cref="ISerializable.Serialize"/>
        public override void Serialize(ISerializer serializer)
        {
            // Name and version are written first, then base state, then the configuration under
            // ConfigurationPropertyName.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }
        #endregion

        #region IChangeTracker
        /// <summary>
        /// Changes made only to base component state are not reported here, since the configuration
        /// alone is asked.
        /// </summary>
        public override bool IsChanged()
        {
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }
        #endregion

        #region Implement IDisposable

        private List<QuickSinComponentViewModel> componentViewModelList;
        private List<ComponentConfigurationViewModel> configurationViewModelList;

        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<QuickSinComponent>(x => x.Configuration);

        /// <summary>
        /// Each tracked view model is disposed, with null entries skipped. The lists are then
        /// emptied, so calling Dispose again disposes nothing twice.
        /// </summary>
        public override void Dispose()
        {
            foreach (var item in this.componentViewModelList)
            {
                item?.Dispose();
            }
            this.componentViewModelList.Clear();

            foreach (var item in this.configurationViewModelList)
            {
                item?.Dispose();
            }
            this.configurationViewModelList.Clear();
        }
        #endregion

    }
}
