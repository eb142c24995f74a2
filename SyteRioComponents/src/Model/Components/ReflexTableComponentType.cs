/*
 * Registers the reflex table as an exported report component type, with a static factory for its
 * preview visual.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class ReflexTableComponentType : ComponentType<ReflexTableComponentType>
    {
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;

        static ReflexTableComponentType()
        {
            // Unlike the graph types, the table view model takes only a default configuration and
            // the data provider, with no size or design-time flag.
            componentVisualFactory = dataProvider =>
            {
                var componentViewModel = new ReflexTableComponentViewModel(new ReflexTableConfiguration(), dataProvider);

                return new TympanometryComponentView { Content = componentViewModel };
            };
        }
    }
}
