/*
 * Report component type for the facility information component, exported through MEF as an
 * IReportComponentType. It holds a factory that builds a preview view from a default
 * configuration.
 */
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class FacilityInformationComponentType : ComponentType<FacilityInformationComponentType>
    {
        #region Static

        /// <summary>
        /// Uses a new default configuration and a null component configuration for the view model.
        /// </summary>
        private static readonly System.Func<IDataProvider, FrameworkElement> componentVisualFactory =
            (dataProvider) =>
            {
                var viewModel = new FacilityInformationViewModel(null, new FacilityInformationConfiguration(), dataProvider);
                return new GeneralComponentView { Content = viewModel };
            };

        #endregion Static
    }
}
