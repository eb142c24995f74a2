/*
 * Report component that creates speech audiogram view models and holds one
 * SpeechAudiogramConfiguration. Every public constructor funnels into the private one through a
 * value chooser. The chooser supplies a fresh configuration for a new component, one built from
 * another component's for a copy, or one read from an object source when loading. The component
 * keeps each view model it creates and disposes them in Dispose. It reports and clears its changed
 * state through the configuration.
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
using ValbeLia.SyriTra.Model.Configuration;
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the speech audiogram. Its configuration has no values of its own; it is
    /// written out by Serialize like the other components'.
    /// </summary>
    public class SpeechAudiogramComponent : Component
    {
        public const string Moniker = "SpeechAudiogramComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Key under which Serialize writes the configuration and the private constructor reads it
        /// back; both sides use this one name.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<SpeechAudiogramComponent>(x => x.Configuration);

        private readonly List<SpeechAudiogramComponentViewModel> componentViewModelList;
        private readonly List<ComponentConfigurationViewModel> configurationViewModelList;

        /// <summary>
        /// Supplies the Configuration to DelegateValueChooser when the component is built in code
        /// rather than loaded.
        /// </summary>
        private class Initializer : ISpeechAudiogramComponent
        {
            public SpeechAudiogramConfiguration Configuration { get; set; }
        }

        public SpeechAudiogramComponent() : this(new DelegateValueChooser<ISpeechAudiogramComponent>(new Initializer { Configuration = new SpeechAudiogramConfiguration() }))
        {
        }

        /// <summary>
        /// The as cast yields null for any other component type, and the chained constructor then
        /// throws NullReferenceException on other.Configuration.
        /// </summary>
        public SpeechAudiogramComponent(IReportComponent other) : this(other as SpeechAudiogramComponent)
        {
        }

        public SpeechAudiogramComponent(SpeechAudiogramComponent other)
            : this(new DelegateValueChooser<ISpeechAudiogramComponent>(new Initializer { Configuration = new SpeechAudiogramConfiguration(other.Configuration) }))
        {
        }

        public SpeechAudiogramComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<ISpeechAudiogramComponent>(objectSource))
        {
        }

        private SpeechAudiogramComponent(IValueChooser<ISpeechAudiogramComponent> initialValueChooser) : base(ComponentType<SpeechAudiogramComponentType>.Instance)
        {
            // The chooser is given the selector, the property's type and its stored name, and the
            // result becomes the get-only Configuration.
            Configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

            componentViewModelList = new List<SpeechAudiogramComponentViewModel>();
            configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        public SpeechAudiogramConfiguration Configuration { get; }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // designMode and size are not used; each view model is stored so Dispose can release
            // it.
            var viewModel = new SpeechAudiogramComponentViewModel(dataProvider);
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
            // Name and version are written first, then the base fields, then the configuration.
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
            // Null entries are skipped, and clearing the lists makes a second Dispose do nothing.
            componentViewModelList.ForEach(viewModel => viewModel?.Dispose());
            componentViewModelList.Clear();

            configurationViewModelList.ForEach(viewModel => viewModel?.Dispose());
            configurationViewModelList.Clear();
        }
    }
}
