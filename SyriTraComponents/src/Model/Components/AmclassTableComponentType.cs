/*
 * Exports the AMCLASS table component type to MEF as an IReportComponentType. Its static factory
 * builds an AmclassTableComponentViewModel over a new default AmclassTableConfiguration and the
 * given data provider. It then sets that view model as the content of an AudiometryComponentView.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.SyriTra.Converters;
using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Standard <see cref="ComponentType{TInstanceType}"/> for an AMCLASS table.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class AmclassTableComponentType : ComponentType<AmclassTableComponentType>
    {

        /// <summary>
        /// Default visual factory for this component.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            (dataprovider) =>
            {
                // Each call uses a freshly created default configuration rather than one taken
                // from a component instance.
                var viewModel = new AmclassTableComponentViewModel(new AmclassTableConfiguration(), dataprovider);
                return new AudiometryComponentView() { Content = viewModel };
            };

    }
}
