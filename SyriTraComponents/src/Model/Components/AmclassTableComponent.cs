/*
 * A report component that holds one AmclassTableConfiguration and shares it with the AMCLASS table
 * view models and configuration view models it produces. The empty, cloning and serialization
 * constructors each build an IValueChooser and delegate to one private constructor. That
 * constructor takes the configuration from the chooser and binds the component to the
 * AmclassTableComponentType singleton. The view models created are kept in two lists until Dispose
 * releases and clears them. IsChanged, ResetIsChanged and Serialize all rely on the configuration.
 */
using System.Collections.Generic;
using System.Windows;
using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report Component that displays the AMCLASS table.
    /// </summary>
    public class AmclassTableComponent : Component
    {
        // properties
        public const string Moniker = "AmclassTableComponent";// Used just to identify it in comunication protocol
        /// <summary>
        /// Stored by Serialize right after the moniker, ahead of the base component data.
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Readonly and assigned only in the private constructor. Every created view model receives
        /// this same object.
        /// </summary>
        private readonly AmclassTableConfiguration configuration;
        /// <summary>
        /// Serves as both the key written in Serialize and the name the private constructor looks
        /// up, which keeps reading and writing aligned.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName((AmclassTableComponent x) => x.Configuration);


        // views
        private List<AmclassTableComponentViewModel> componentViewModelList;
        /// <summary>
        /// Fills only through CreateReportComponentConfigurationViewModel and is emptied only in
        /// Dispose.
        /// </summary>
        private List<ComponentConfigurationViewModel> configurationViewModelList;

        /// <summary>
        /// Constructor, with no data (empty)
        /// </summary>
        public AmclassTableComponent()
            : this(new DelegateValueChooser<IAmclassTableComponent>(new Initializer()//initialValue
                                                                               {
                                                                                   Configuration = new AmclassTableConfiguration()
                                                                               })
                    )
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AmclassTableComponent(IReportComponent other)
            : this(other as AmclassTableComponent)
        {
        }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        public AmclassTableComponent(AmclassTableComponent other)
            : this(new DelegateValueChooser<IAmclassTableComponent>(new Initializer()//initialValue
                                                                               {
                                                                                   Configuration = new AmclassTableConfiguration(other.Configuration)
                                                                               })
                    )
        {
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        public AmclassTableComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IAmclassTableComponent>(objectSource))
        {
        }

        /// <summary>
        /// Constructor to best handle of basic and cloning or deserialization
        /// Fail soft, doesn't crash when deserializes wrong
        /// </summary>
        private AmclassTableComponent(IValueChooser<IAmclassTableComponent> initialValueChooser)
            : base(ComponentType<AmclassTableComponentType>.Instance)
        {
            // ChooseSerializable yields a function that is called at once with the property name.
            // With a DelegateValueChooser, the Initializer supplies the value through the x =>
            // x.Configuration selector. With a DeserializerValueChooser, the name and the property
            // type locate the stored value.
            this.configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            // Created after the configuration and left empty, so Dispose works even if no view
            // model was ever requested.
            this.componentViewModelList = new List<AmclassTableComponentViewModel>();
            this.configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        /// <summary>
        /// Exposes the stored instance directly. The cloning constructor copies it through the
        /// AmclassTableConfiguration copy constructor rather than sharing it.
        /// </summary>
        public AmclassTableConfiguration Configuration { get { return this.configuration; } }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new AmclassTableComponentViewModel(this.configuration, dataProvider);

            // Each request produces a new view model, and each one is recorded here so Dispose can
            // release it later.
            this.componentViewModelList.Add(viewModel);
            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var viewModel = new ComponentConfigurationViewModel(this.configuration);

            // As with the table view models, every configuration view model stays referenced until
            // Dispose.
            this.configurationViewModelList.Add(viewModel);

            return viewModel;
        }

        #region ISerializable Members

        public override void Serialize(ISerializer serializer)
        {
            // The moniker, version, base data and configuration are written in that sequence, and
            // the configuration is stored under ConfigurationPropertyName.
            serializer.Name = AmclassTableComponent.Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }
		#endregion

        #region IChanged members

        /// <summary>
        /// The component's changed state is exactly the configuration's changed state.
        /// </summary>
        public override bool IsChanged()
        {
            return this.configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            this.configuration.ResetIsChanged();
        }
        #endregion

        /// <summary>
        /// Destructs the object, dispose its resources
        /// </summary>
        public override void Dispose()
        {
            foreach (AmclassTableComponentViewModel item in this.componentViewModelList)
            {
                // A null entry in the list is passed over instead of being disposed.
                if (item != null) 
                {
                    item.Dispose();
                }
            }

            // Emptying the list afterwards keeps a repeated Dispose call from disposing the same
            // view models again.
            this.componentViewModelList.Clear();

            foreach (ComponentConfigurationViewModel item in this.configurationViewModelList)
            {
                if (item != null) {
                    item.Dispose();
                }
            }

            this.configurationViewModelList.Clear();
        }

        /// <summary>
        /// A minimal IAmclassTableComponent used only to carry a ready-made configuration into the
        /// DelegateValueChooser.
        /// </summary>
        private class Initializer : IAmclassTableComponent
        {
            public AmclassTableConfiguration Configuration { get; set; }
        }
    }
}
