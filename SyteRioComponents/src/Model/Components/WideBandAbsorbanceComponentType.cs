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
    /// <summary>Report Component for WideBand Absorbance</summary>
    [Export(typeof(IReportComponentType))]
    public class WideBandAbsorbanceComponentType : ComponentType<WideBandAbsorbanceComponentType>
    {
        /// <summary>
        /// The label and default header are the resource WideBandAbsorbanceGraphPhrase, not one named after the type.
        /// </summary>
        public WideBandAbsorbanceComponentType()
        {
            Label = DefaultHeader = Properties.Resources.WideBandAbsorbanceGraphPhrase;
        }

        /// <summary>
        /// Builds a preview visual from a default absorbance configuration rather than from any
        /// component's saved settings. It uses the data provider passed in.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory = dataProvider =>
        {
            var viewModel = new WideBandAbsorbanceComponentViewModel(new WideBandGraphConfiguration(WideBandSubTestType.Absorbance), dataProvider);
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
