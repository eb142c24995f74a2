/*
 * Report component that creates speech table view models around one
 * SpeechTableResultsConfiguration. The public constructors all reach the private one through a
 * value chooser. It supplies a new configuration, one built from another component's, or one read
 * from an object source. Results view models receive both componentConfiguration and
 * Configuration. Every view model created is recorded so Dispose can release it, and the changed
 * state lives wholly in the configuration.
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
    /// Report component for the speech results table. Its configuration (layout and options) is
    /// shared by every view model it creates and is written out by Serialize.
    /// </summary>
    public class SpeechTableResultsComponent : Component
    {
        public const string Moniker = "SpeechTableResultsComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Written by Serialize and read in the private constructor under this one name; renaming
        /// the property changes the stored key.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<SpeechTableResultsComponent>(x => x.Configuration);

        private readonly List<SpeechTableResultsComponentViewModel> componentViewModelList;
        private readonly List<ComponentConfigurationViewModel> configurationViewModelList;

        private class Initializer : ISpeechTableResultsComponent
        {
            public SpeechTableResultsConfiguration Configuration { get; set; }
        }

        public SpeechTableResultsComponent() : this(new DelegateValueChooser<ISpeechTableResultsComponent>(new Initializer { Configuration = new SpeechTableResultsConfiguration() }))
        {
        }

        /// <summary>
        /// A component of another type casts to null, which makes the next constructor throw
        /// NullReferenceException when it reads other.Configuration.
        /// </summary>
        public SpeechTableResultsComponent(IReportComponent other) : this(other as SpeechTableResultsComponent)
        {
        }

        /// <summary>
        /// Builds a new configuration object from the other component's rather than sharing its
        /// instance.
        /// </summary>
        public SpeechTableResultsComponent(SpeechTableResultsComponent other)
            : this(new DelegateValueChooser<ISpeechTableResultsComponent>(new Initializer { Configuration = new SpeechTableResultsConfiguration(other.Configuration) }))
        {
        }

        public SpeechTableResultsComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<ISpeechTableResultsComponent>(objectSource))
        {
        }

        private SpeechTableResultsComponent(IValueChooser<ISpeechTableResultsComponent> initialValueChooser) : base(ComponentType<SpeechTableResultsComponentType>.Instance)
        {
            // Configuration is get-only, so this is the one place it is set; the chooser takes the
            // selector, the type and the stored name.
            Configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            componentViewModelList = new List<SpeechTableResultsComponentViewModel>();
            configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        public SpeechTableResultsConfiguration Configuration { get; }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // designMode and size are ignored; each view model is recorded for Dispose.
            var viewModel = new SpeechTableResultsComponentViewModel(componentConfiguration, Configuration, dataProvider);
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
            // Order of writing: name, version, base fields, then the configuration.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, Configuration);
        }

        public override bool IsChanged()
        {
            // Only the configuration's state counts; creating view models does not mark the
            // component changed.
            return Configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            Configuration.ResetIsChanged();
        }

        public override void Dispose()
        {
            // Null entries are skipped, and cleared lists make a second Dispose a no-op.
            componentViewModelList.ForEach(viewModel => viewModel?.Dispose());
            componentViewModelList.Clear();

            configurationViewModelList.ForEach(viewModel => viewModel?.Dispose());
            configurationViewModelList.Clear();
        }
    }
}
