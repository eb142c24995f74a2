using ValbeLia.IxtadorCoreReporting.Domain;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// The report component type for <see cref="ScreeningFrequencyResponseTableComponent"/>
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class ScreeningFrequencyResponseTableComponentType : ComponentType<ScreeningFrequencyResponseTableComponentType>
    {
        /// <summary>
        /// The label and default header are the resource ScreeningHzResponsePhrase, not one named after the type.
        /// </summary>
        public ScreeningFrequencyResponseTableComponentType()
        {
            Label = DefaultHeader = Resources.ScreeningHzResponsePhrase;
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningFrequencyResponseTableComponentViewModel"/> with a default configuration.
        /// </summary>
        static readonly System.Func<IDataProvider, FrameworkElement> componentVisualFactory = dataProvider =>
        {
            // Each call builds a fresh default configuration, so this visual shows default
            // settings rather than those of any placed component.
            ScreeningFrequencyResponseTableComponentViewModel viewModel = new ScreeningFrequencyResponseTableComponentViewModel(new ScreeningFrequencyResponseTableConfiguration(), dataProvider);
            // Wrapped in the same AudiometryComponentView used by the other component types.
            return new AudiometryComponentView { Content = viewModel };
        };
    }
}
