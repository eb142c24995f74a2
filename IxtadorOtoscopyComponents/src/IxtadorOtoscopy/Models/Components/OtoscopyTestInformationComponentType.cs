/*
 * Registers the otoscopy test information report component type with MEF and prepares, once for
 * the type, a factory that turns a data provider into a report view holding a test information
 * view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorOtoscopy.Views;

namespace ValbeLia.IxtadorOtoscopy.Models.Components
{
    /// <summary>
    /// MEF exports the class under the IReportComponentType contract, so importers of that contract
    /// find it without a direct reference.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class OtoscopyTestInformationComponentType : ComponentType<OtoscopyTestInformationComponentType>
    {
        static OtoscopyTestInformationComponentType()
        {
            // Builds a view for a data provider, using no component configuration and the same
            // settings as a new OtoscopyTestInformationComponent.
            componentVisualFactory = provider =>
            {
                var viewModel = new OtoscopyTestInformationComponentViewModel(
                    null,
                    new TestInformationConfiguration(false, false, true),
                    provider);
                // The view model itself is the Content, and the view's resources pick the data
                // template that displays it.
                return new OtoscopyComponentRptView { Content = viewModel };
            };
        }

        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;
    }
}
