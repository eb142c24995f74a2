/*
 * A report component that owns one AmbientTableConfiguration and passes it to every ambient view
 * model and configuration view model it creates. Each public constructor ends in the private one
 * through an IValueChooser. The empty and cloning constructors wrap a prebuilt Initializer, and
 * the serialization constructor reads from an object source. The factory methods record what they
 * create so Dispose can release it. Change tracking and Serialize both act only on the
 * configuration.
 */
using System.Collections.Generic;
using System.Windows;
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
    /// Display the ambient audiogram data.
    /// </summary>
    public class AmbientNoiseComponent : Component
    {
        // properties
        public const string Moniker = "AmbientNoiseComponent";// just to identify it in comunication protocol
        /// <summary>
        /// Written by Serialize just after the moniker and before the base data.
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Set once in the private constructor. The same reference is passed to every view model
        /// created by the two factory methods.
        /// </summary>
        private readonly AmbientTableConfiguration configuration;
        /// <summary>
        /// Computed once from the Configuration property expression. The private constructor reads
        /// with this key and Serialize writes with it, so both sides always use the same name.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName((AmbientNoiseComponent x) => x.Configuration);

        // views
        private List<AmbientComponentViewModel> ambientComponentViewModelList;
        /// <summary>
        /// Like the list above, this list only grows through the factory methods and is emptied
        /// only by Dispose.
        /// </summary>
        private List<ComponentConfigurationViewModel> ambientComponentConfigurationViewModelList;

        /// <summary>
        /// Constructor, with no data (empty)
        /// </summary>
        public AmbientNoiseComponent()
            : this(new DelegateValueChooser<IAmbientNoiseComponent>(new Initializer()//initialValue
                                                                               {
                                                                                   Configuration = new AmbientTableConfiguration()
                                                                               })
            )// Default values
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AmbientNoiseComponent(IReportComponent other)
            : this(other as AmbientNoiseComponent)
        {
        }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        public AmbientNoiseComponent(AmbientNoiseComponent other)
            : this(new DelegateValueChooser<IAmbientNoiseComponent>(new Initializer()//initialValue
            {
                Configuration = new AmbientTableConfiguration(other.Configuration)
            })
            )
        {
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        public AmbientNoiseComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IAmbientNoiseComponent>(objectSource))
        {
        }

        /// <summary>
        /// Constructor to best handle of basic and cloning or deserialization
        /// Fail soft, doesn't crash when deserializes wrong
        /// </summary>
        private AmbientNoiseComponent(IValueChooser<IAmbientNoiseComponent> initialValueChooser)
            : base(ComponentType<AmbientComponentType>.Instance)
        {
            // The chooser returns a function of the property name. The selector x =>
            // x.Configuration serves the Initializer case, while the property type and
            // ConfigurationPropertyName identify the stored value. Which of these is used depends
            // on the chooser the calling constructor passed in.
            this.configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            // Both lists are created empty here, so the factory methods and Dispose can use them
            // without null checks.
            this.ambientComponentViewModelList = new List<AmbientComponentViewModel>();
            this.ambientComponentConfigurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        /// <summary>
        /// Returns the stored instance itself rather than a copy, so changes made through it reach
        /// every view model built on it.
        /// </summary>
        public AmbientTableConfiguration Configuration { get { return this.configuration; } }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new AmbientComponentViewModel(this.configuration, dataProvider);

            // Every call adds a new entry. Repeated calls accumulate view models until Dispose
            // releases them.
            this.ambientComponentViewModelList.Add(viewModel);

            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var viewModel = new ComponentConfigurationViewModel(this.configuration);

            this.ambientComponentConfigurationViewModelList.Add(viewModel);

            return viewModel;
        }

        #region ISerializable Members
        public override void Serialize(ISerializer serializer)
        {
            // Order of writing: the moniker as the name, then the version, then the base component
            // data, then the configuration under ConfigurationPropertyName.
            serializer.Name = AmbientNoiseComponent.Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }
		#endregion

        #region IChanged members

        /// <summary>
        /// Only the configuration's state counts as a change. Creating view models does not mark
        /// the component as changed.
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
            foreach (AmbientComponentViewModel item in this.ambientComponentViewModelList)
            {
                // Null entries are skipped rather than causing an exception.
                if (item != null)
                {
                    item.Dispose();
                }
            }

            // Clearing after disposal means a second Dispose call finds nothing and disposes
            // nothing twice.
            this.ambientComponentViewModelList.Clear();

            foreach (ComponentConfigurationViewModel item in this.ambientComponentConfigurationViewModelList)
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }

            this.ambientComponentConfigurationViewModelList.Clear();
        }

        /// <summary>
        /// A plain holder implementing IAmbientNoiseComponent. The empty and cloning constructors
        /// hand their prebuilt configuration to the DelegateValueChooser through it.
        /// </summary>
        private class Initializer : IAmbientNoiseComponent
        {
            public AmbientTableConfiguration Configuration { get; set; }
        }
    }
}
