using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Exported through MEF so the reporting host can discover this type as an
    /// IReportComponentType.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class SpeechRolloverResultsComponentType : ComponentType<SpeechRolloverResultsComponentType>
    {
        /// <summary>
        /// Default visual factory for this component: a new view model over the session of the
        /// data provider.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            dataProvider => new AudiometryComponentView { Content = new SpeechRolloverComponentViewModel(dataProvider) };
    }
}
