/*
 * Registers the tympanometry graph as a report component type through a MEF export of
 * IReportComponentType. It also holds a factory that builds the component's visual from a data
 * provider, producing a view whose Content is a new view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyteRio.Model;
using ValbeLia.SyteRio.Views;
namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>
    /// Describes a report component that displays a tympanometry graph. 
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class TympanometryGraphComponentType : ComponentType<TympanometryGraphComponentType>
    {
        /// <summary>
        /// See "Component Lifecycle" in the extensibility document.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            (IDataProvider dataProvider) =>
            {
                // The visual always starts from a fresh default TympanometryGraphConfiguration,
                // not from any saved component's settings.
                var vm = new TympanometryGraphComponentViewModel(new TympanometryGraphConfiguration(), dataProvider);
                return new TympanometryComponentView { Content = vm };
            };
    }

}
