using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Exported through MEF so the reporting host can discover this type as an
    /// IReportComponentType.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class StengerComponentType : ComponentType<StengerComponentType>
    {
        /// <summary>
        /// Default visual factory for this component: a view model over a new default
        /// configuration, never a placed component's.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            dataProvider => new AudiometryComponentView { Content = new StengerComponentViewModel(new StengerConfiguration(), dataProvider) };
    }
}
