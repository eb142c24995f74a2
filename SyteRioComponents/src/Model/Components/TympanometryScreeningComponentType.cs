/*
 * Registers tympanometry screening as an exported report component type, with a static factory
 * that turns a data provider into a preview visual.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyteRio.Views;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Domain.Model;

namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>
    /// Domain.TympanometryScreeningComponentType - Component Type
    /// </summary>
    [Export(typeof (IReportComponentType))]
    public class TympanometryScreeningComponentType : ComponentType<TympanometryScreeningComponentType>
    {
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;

        static TympanometryScreeningComponentType()
        {
            // Each call builds a new TympanometryScreeningComponentViewModel from a new default
            // ScreeningConfiguration and the given provider. It sets that view model as the
            // Content of a new TympanometryComponentView. No size or design-time flag is passed.
            componentVisualFactory = dataProvider =>
                                     new TympanometryComponentView
                                         {
                                             Content =
                                                 new TympanometryScreeningComponentViewModel(
                                                 new ScreeningConfiguration(),
                                                 dataProvider)
                                         };
        }
    }
}
