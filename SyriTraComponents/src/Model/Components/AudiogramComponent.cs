using ValbeLia.IxtadorCore.Domain.Model;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;
using System.Windows;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// A data container for the audiogram component in the report 
    /// layout designer.
    /// </summary>
    public class AudiogramComponent : Component
    {
        #region Constants
        
        public const string Moniker = "AudiogramComponent";
        public const string VersionValue = "1.0";
        /// <summary>
        /// Serialize writes under this key and the private constructor reads under it. Renaming
        /// Configuration changes the key in saved layouts.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<AudiogramComponent>(x => x.Configuration);
        #endregion

        #region Private Fields
        
        /// <summary>
        /// Collection of view models created by this class
        /// </summary>
        private readonly List<AudiogramComponentViewModel> componentViewModelList;

        /// <summary>
        /// Collection of configuration view models created by this class
        /// </summary>
        private readonly List<ComponentConfigurationViewModel> configurationViewModelList;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiogramComponent"/> class.
        /// </summary>
        public AudiogramComponent()
            : this(new DelegateValueChooser<IAudiogramComponent>(new Initializer { Configuration = new AudiogramConfiguration() }))
        {
        }
        
        /// <summary> 
        /// Initializes a new instance of the <see cref="AudiogramComponent"/> class.
        /// </summary>
        /// <param name="other">An existing instance of this type of object.</param>
        public AudiogramComponent(IReportComponent other)
            : this(other as AudiogramComponent)
        {
        }

        /// <summary> 
        /// Initializes a new instance of the <see cref="AudiogramComponent"/> class.
        /// </summary>
        /// <param name="other">An existing instance of this type of object.</param>
        public AudiogramComponent(AudiogramComponent other)
            : this(new DelegateValueChooser<IAudiogramComponent>(new Initializer { Configuration = new AudiogramConfiguration(other.Configuration) }))
        {
        }

        /// <summary>
        /// Restores a component from a saved layout. The configuration is read under
        /// ConfigurationPropertyName.
        /// </summary>
        public AudiogramComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IAudiogramComponent>(objectSource))
        {
        }

        /// <summary>
        /// All public constructors end here. The copy path throws when given null or a component of
        /// another type, since the cast then yields null.
        /// </summary>
        private AudiogramComponent(IValueChooser<IAudiogramComponent> initialValueChooser)
            : base(ComponentType<AudiogramComponentType>.Instance)
        {
            // Configuration is get-only, so this is its one assignment. The same instance is then
            // passed to every view model created below.
            Configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            componentViewModelList = new List<AudiogramComponentViewModel>();
            configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        /// <summary>
        /// Lets the default and copy constructors go through the same value-chooser path as
        /// deserialization.
        /// </summary>
        private class Initializer : IAudiogramComponent
        {
            public AudiogramConfiguration Configuration { get; set; }

        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        public AudiogramConfiguration Configuration { get; }

        /// <summary>
        /// Each view model built here is kept until Dispose.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(
            bool designMode, IDataProvider dataProvider, System.Nullable<System.Windows.Size> size = null)
        {
            var viewModel = new AudiogramComponentViewModel(this.Configuration, dataProvider);
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Returns a new instance of the <see cref="ComponentConfigurationViewModel"/> class
        /// parametered by this <see cref="Component"/> instance.
        /// </summary>
        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var viewModel = new ComponentConfigurationViewModel(this.Configuration);
            configurationViewModelList.Add(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Write the current object to the specified stream
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            // Moniker and version are written ahead of the base fields and the configuration.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, this.Configuration);
        }

        /// <summary>
        /// Returns whether the enclosed objects have changed.
        /// </summary>
        public override bool IsChanged()
        {
            return this.Configuration.IsChanged();
        }

        /// <summary>
        /// Clears only the configuration's flag, matching IsChanged.
        /// </summary>
        public override void ResetIsChanged()
        {
            this.Configuration.ResetIsChanged();
        }

        /// <summary>
        /// Clean up and dispose this class instance.
        /// </summary>
        public override void Dispose()
        {
            foreach (var viewModel in componentViewModelList)
            {
                // Null entries are skipped. The lists are cleared afterwards, so a repeat Dispose
                // does no further work.
                viewModel?.Dispose();
            }

            componentViewModelList.Clear();

            foreach (var viewModel in configurationViewModelList)
            {
                viewModel?.Dispose();
            }

            configurationViewModelList.Clear();
        }
    }
}
