/*
 * Marks the page-number block as a report component type. Its preview wraps a page-number view
 * model in a general component view.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// The MEF export lets composition find this type. The preview passes null for the component
    /// configuration and true for design mode.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class PageNumberComponentType : ComponentType<PageNumberComponentType>
    {
        /// <summary>
        /// The preview shows a page number in the default format.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            provider => new GeneralComponentView { Content = new PageNumberViewModel(null, new PageNumberConfiguration(), provider, true) };
    }
}
