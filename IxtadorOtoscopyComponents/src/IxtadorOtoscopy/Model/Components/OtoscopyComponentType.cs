/*
 * Exports the otoscopy graph as a report component type for MEF discovery and holds one shared
 * factory that builds its WPF report visual from a data provider.
 */
using System.ComponentModel.Composition;
using System.Windows;

using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Model.Components;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorOtoscopy.Views;

namespace ValbeLia.IxtadorOtoscopy.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class OtoscopyComponentType : ComponentType<OtoscopyComponentType>
    {
        /// <summary>
        /// Assigned once in the static constructor; it turns a data provider into the element that
        /// shows the component.
        /// </summary>
        private static readonly System.Func<IDataProvider, FrameworkElement> ComponentVisualFactory;

        private const int ComponentDefaultHeight = 300;
        private const int ComponentDefaultWidth = 300;

        static OtoscopyComponentType()
        {
            ComponentVisualFactory = (dataProvider) =>
            {
                // Each call creates a new default OtoscopyGraphConfiguration, so each visual built
                // by the factory gets its own configuration object.
                OtoscopyComponentViewModel componentViewModel = new OtoscopyComponentViewModel(new OtoscopyGraphConfiguration(), dataProvider);
                return new OtoscopyComponentRptView { Content = componentViewModel };
            };
        }
    }
}
