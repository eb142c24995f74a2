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
    /// <summary>Report Component for WideBand User</summary>
    [Export(typeof(IReportComponentType))]
    public class WideBandUserComponentType : ComponentType<WideBandUserComponentType>
    {
        /// <summary>
        /// The label and default header are the resource WideBandUserGraphPhrase, not one named after the type.
        /// </summary>
        public WideBandUserComponentType()
        {
            Label = DefaultHeader = Properties.Resources.WideBandUserGraphPhrase;
        }

        /// <summary>
        /// Builds a preview visual from a default user tab configuration, not from saved settings,
        /// using the given data provider.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory = dataProvider =>
        {
            var viewModel = new WideBandUserComponentViewModel(new WideBandGraphConfiguration(WideBandSubTestType.UserTab), dataProvider);
            // The wideband view model is hosted in the tympanometry component view.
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
