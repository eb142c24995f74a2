/*
 * Makes the test component type discoverable through a MEF export as IReportComponentType and
 * gives it a label and header from a resource. Its static constructor prepares a factory that
 * wraps a view model, built on a default configuration and a given data provider, in an
 * AudiometryComponentView.
 */
using System;
using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.SyriTra.Model.Components;
using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;

namespace ValbeLia.SyriTra.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class ACTTestComponentType : ComponentType<ACTTestComponentType>
    {
        /// <summary>
        /// The label and default header are the resource ACTTestReportComponentHeaderText, not one named after the type.
        /// </summary>
        public ACTTestComponentType()
        {
            Label = DefaultHeader = Resources.ACTTestReportComponentHeaderText;
        }

        /// <summary>
        /// Assigned once for the type in the static constructor. Each call of the factory creates
        /// its own default configuration and view model rather than sharing one.
        /// </summary>
        private static readonly Func<IDataProvider, System.Windows.FrameworkElement> componentVisualFactory;

        static ACTTestComponentType()
        {
            componentVisualFactory = (dataProvider) =>
            {
                var componentViewModel = new ACTTestComponentViewModel(new IxtadorSuiteCore.Configuration.ACTTestConfiguration(), dataProvider);
                return new AudiometryComponentView()
                {
                    Content = componentViewModel
                };
            };
        }
    }
}
