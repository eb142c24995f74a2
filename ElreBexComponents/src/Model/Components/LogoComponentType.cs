/*
 * Marks the logo block as a report component type. Its preview wraps a logo view model, built from
 * the data provider alone, in a general component view.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// Exported so composition finds it as an IReportComponentType.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class LogoComponentType : ComponentType<LogoComponentType>
    {
        /// <summary>
        /// The preview shows a logo the report configuration names.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            provider => new GeneralComponentView { Content = new LogoViewModel(provider) };
    }
}
