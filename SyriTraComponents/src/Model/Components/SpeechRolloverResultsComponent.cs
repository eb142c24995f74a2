/*
 * Report component for speech rollover results with no settings of its own. All constructors
 * produce the same state and ignore the other component or object source they receive, so loading
 * reads nothing. Each results view model it creates is kept and disposed in Dispose. The
 * configuration view model is a null one labelled with a resource phrase and is not tracked.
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
using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the speech rollover results. It has no configuration of its own, so
    /// only its name, version and the base fields are saved.
    /// </summary>
    public class SpeechRolloverResultsComponent : Component
    {
        public const string Moniker = "SpeechRolloverResultsComponent";
        public const string VersionValue = "1.0";

        private readonly List<SpeechRolloverComponentViewModel> componentViewModelList = new List<SpeechRolloverComponentViewModel>();

        public SpeechRolloverResultsComponent() : base(ComponentType<SpeechRolloverResultsComponentType>.Instance)
        {
        }

        /// <summary>
        /// other is not read; a copy is just a new empty component.
        /// </summary>
        public SpeechRolloverResultsComponent(IReportComponent other) : this()
        {
        }

        public SpeechRolloverResultsComponent(IObjectSource objectSource) : this()
        {
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new SpeechRolloverComponentViewModel(dataProvider);
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // A new placeholder is returned on each call and not kept, so Dispose has nothing to
            // release for it.
            return new NullReportComponentConfigurationViewModel(Resources.SpeechRolloverResultsPhrase);
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);
        }

        public override void Dispose()
        {
            // Null entries are skipped; the cleared list makes a repeat Dispose do nothing.
            componentViewModelList.ForEach(viewModel => viewModel?.Dispose());
            componentViewModelList.Clear();
        }
    }
}
