/*
 * Registers the test-information component type for MEF discovery as an IReportComponentType. Its
 * static constructor sets up a factory that builds a view model from a data provider and places it
 * in an OaeComponentView.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.AlriNex.Views;
using IDataProvider = ValbeLia.IxtadorCore.Domain.Model.IDataProvider;

namespace ValbeLia.AlriNex.Models.Components
{
    [Export(typeof(IReportComponentType))]
    public class OaeTestInformationComponentType : ComponentType<OaeTestInformationComponentType>
    {
        static OaeTestInformationComponentType()
        {
            // The view model gets no component configuration and a configuration with both flags
            // false, matching a newly created component.
            componentVisualFactory = provider =>
            {
                var viewModel = new OaeTestInformationComponentViewModel(
                    null,
                    new TestInformationConfiguration(false, false),
                    provider);
                return new OaeComponentView { Content = viewModel };
            };
        }

        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;
    }
}
