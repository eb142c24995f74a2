/*
 * Publishes this component type through a MEF export as IReportComponentType. The static
 * constructor creates a factory that puts a view model with a default configuration into an
 * AudiometryComponentView.
 */
using System;
using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.SyriTra.Model.Components;
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class QuickSinComponentType : ComponentType<QuickSinComponentType>
    {
        /// <summary>
        /// Built once per type. Each call makes a new default configuration and view model for the
        /// data provider it receives.
        /// </summary>
        private static readonly Func<IDataProvider, System.Windows.FrameworkElement> componentVisualFactory;

        static QuickSinComponentType()
        {
            componentVisualFactory = (dataProvider) =>
            {
                var componentViewModel = new QuickSinComponentViewModel(new IxtadorSuiteCore.Configuration.QuickSinConfiguration(), dataProvider);
                return new AudiometryComponentView()
                {
                    Content = componentViewModel
                };
            };
        }
    }
}
