/*
 * Marks the line block as a report component type. Its preview wraps a line view model, built on a
 * new configuration, in a general component view.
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
    /// The MEF export lets composition find this type as an IReportComponentType.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class LineComponentType : ComponentType<LineComponentType>
    {
        /// <summary>
        /// The preview shows a line drawn with the default style.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            provider => new GeneralComponentView { Content = new LineViewModel(new LineConfiguration(), provider) };
    }
}
