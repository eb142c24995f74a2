/*
 * Keeps a single configuration object for a report component and hands it to the view models it
 * creates for display and for configuration editing. Default, copy and deserializing constructors
 * each describe the configuration's source as a value chooser and pass it to one private
 * constructor. Created view models are collected so Dispose can release them. Serialize stores the
 * configuration under the same property name used when reading it back, and IsChanged and
 * ResetIsChanged simply forward to the configuration.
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
    public class BkbSinComponent : Component
    {

        public const string Moniker = "BkbSinComponent";
        public const string VersionValue = "1.0";

        private readonly IxtadorSuiteCore.Configuration.BkbSinConfiguration configuration;

        /// <summary>
        /// Lets a default or copied configuration be offered through the IBkbSinComponent interface
        /// that DelegateValueChooser expects.
        /// </summary>
        private class Initializer : IBkbSinComponent
        {
            public Initializer() { }
            public IxtadorSuiteCore.Configuration.BkbSinConfiguration Configuration { get; set; }
        }

        public BkbSinComponent() : this(new DelegateValueChooser<IBkbSinComponent>(new Initializer()
        {
            Configuration = new IxtadorSuiteCore.Configuration.BkbSinConfiguration(),
        }))
        { }

        /// <summary>
        /// If other is null or not a BkbSinComponent, the cast gives null and the copy constructor
        /// fails with a NullReferenceException when it reads other.Configuration.
        /// </summary>
        public BkbSinComponent(IReportComponent other) : this(other as BkbSinComponent) { }

        public BkbSinComponent(BkbSinComponent other) : this(new DelegateValueChooser<IBkbSinComponent>(new Initializer()
        {
            Configuration = new IxtadorSuiteCore.Configuration.BkbSinConfiguration(other.Configuration),
        }))
        { }

        public BkbSinComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IBkbSinComponent>(objectSource)) { }

        /// <summary>
        /// The configuration is chosen before the view model lists are created. Both lists must
        /// exist before any Create method or Dispose runs.
        /// </summary>
        private BkbSinComponent(IValueChooser<IBkbSinComponent> initialValueChooser) : base(ComponentType<BkbSinComponentType>.Instance)
        {
            this.configuration = initialValueChooser.ChooseSerializable(
                x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            this.componentViewModelList = new List<BkbSinComponentViewModel>();
            this.configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        public IxtadorSuiteCore.Configuration.BkbSinConfiguration Configuration { get { return this.configuration; } }

        /// <summary>
        /// The returned view model is tracked in componentViewModelList, so repeated calls
        /// accumulate entries until Dispose.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var result = new BkbSinComponentViewModel(this.configuration, dataProvider);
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
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }
        #endregion

        #region IChangeTracker
        /// <summary>
        /// Change state comes from the configuration alone; nothing from the base class is checked.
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

        private List<BkbSinComponentViewModel> componentViewModelList;
        private List<ComponentConfigurationViewModel> configurationViewModelList;

        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<BkbSinComponent>(x => x.Configuration);

        /// <summary>
        /// Null entries are skipped, and clearing afterwards makes a repeated Dispose a no-op for
        /// these lists.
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
