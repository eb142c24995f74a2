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
    /// The report component type for <see cref="ScreeningHearingRangeTableComponent"/>
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class ScreeningHearingRangeTableComponentType : ComponentType<ScreeningHearingRangeTableComponentType>
    {
        /// <summary>
        /// The label and default header are the resource ScreeningClassificationPhrase, not one named after the type.
        /// </summary>
        public ScreeningHearingRangeTableComponentType()
        {
            Label = DefaultHeader = Resources.ScreeningClassificationPhrase;
        }

        /// <summary>
        /// Create a new instance of <see cref="ScreeningHearingRangeTableComponentViewModel"/> with a default configuration.
        /// </summary>
        static readonly System.Func<IDataProvider, FrameworkElement> componentVisualFactory = dataProvider =>
        {
            // A new default configuration is made on every call, so this visual never reflects a
            // placed component's settings.
            ScreeningHearingRangeTableComponentViewModel viewModel = new ScreeningHearingRangeTableComponentViewModel(new ScreeningHearingRangeTableConfiguration(), dataProvider);
            // Hosted in AudiometryComponentView, shared with the other component types.
            return new AudiometryComponentView { Content = viewModel };
        };
    }
}
