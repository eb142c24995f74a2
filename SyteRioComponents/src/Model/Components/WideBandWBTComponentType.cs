using System;
using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.SyteRio.Views;
using System.Windows;

namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>Report Component for WideBand WBT</summary>
    [Export(typeof(IReportComponentType))]
    public class WideBandWBTComponentType : ComponentType<WideBandWBTComponentType>
    {
        /// <summary>
        /// The label and default header are the resource WBTPhrase, not one named after the type.
        /// </summary>
        public WideBandWBTComponentType()
        {
            Label = DefaultHeader = Properties.Resources.WBTPhrase;
        }

        /// <summary>
        /// Builds a preview visual from a default WBT configuration, not from a component's saved
        /// settings, using the given data provider.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory = dataProvider =>
        {
            var viewModel = new WideBandWBTComponentViewModel(new WideBandGraphConfiguration(WideBandSubTestType.WBT), dataProvider);
            // The wideband view model is shown inside the tympanometry component view.
            return new TympanometryComponentView { Content = viewModel };
        };

        /// <summary>
        ///     Component default height of visualization rectangle.
        /// </summary>
        private const int ComponentDefaultHeight = 375;

        /// <summary>
        ///     Component default width of visualization rectangle.
        /// </summary>
        private const int ComponentDefaultWidth = 300;
    }
}
