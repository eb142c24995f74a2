using ValbeLia.IxtadorCoreReporting.Domain;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// The report component type for <see cref="ScreeningTestDetailsTableComponent"/>
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class ScreeningTestDetailsTableComponentType : ComponentType<ScreeningTestDetailsTableComponentType>
    {
        /// <summary>
        /// The label and default header are the resource ScreeningTestDetailsPhrase, not one named after the type.
        /// </summary>
        public ScreeningTestDetailsTableComponentType()
        {
            Label = DefaultHeader = Resources.ScreeningTestDetailsPhrase;
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningTestDetailsTableComponentViewModel"/> with a default configuration.
        /// </summary>
        static readonly System.Func<IDataProvider, FrameworkElement> componentVisualFactory = dataProvider =>
        {
            // Every call creates its own default configuration, so this visual shows defaults, not
            // a placed component's settings.
            ScreeningTestDetailsTableComponentViewModel viewModel = new ScreeningTestDetailsTableComponentViewModel(new ScreeningTestDetailsTableConfiguration(), dataProvider);
            // Uses the same AudiometryComponentView host as the other component types.
            return new AudiometryComponentView { Content = viewModel };
        };
    }
}
