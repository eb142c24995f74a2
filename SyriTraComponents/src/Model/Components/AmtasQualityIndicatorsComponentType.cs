/*
 * Exports the quality indicators component type to MEF as an IReportComponentType. Its static
 * factory pairs a new default AmtasQualityIndicatorsConfiguration with the supplied data provider
 * in a view model. It then shows that view model through an AudiometryComponentView.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Standard <see cref="ComponentType{TInstanceType}"/> for the quality indicators.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class AmtasQualityIndicatorsComponentType : ComponentType<AmtasQualityIndicatorsComponentType>
    {
        /// <summary>
        /// Default visual factory for this component.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            (dataProvider) =>
            {
                // Each invocation gets a new default configuration, independent of any component's
                // settings.
                var viewModel = new AmtasQualityIndicatorsComponentViewModel(new AmtasQualityIndicatorsConfiguration(), dataProvider);
                return new AudiometryComponentView() { Content = viewModel };
            };

    }
}
