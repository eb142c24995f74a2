/*
 * Registers the approval block as a report component type for composition export and supplies the
 * factories that create new components and copies of existing ones. Its static constructor also
 * prepares a visual factory that wraps a view model in a general component view. That view model
 * gets a default configuration and no component configuration.
 */
using System;
using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class ApprovalBlockComponentType : ComponentType<ApprovalBlockComponentType>
    {
        static ApprovalBlockComponentType()
        {
            componentVisualFactory = dataProvider =>
            {
                var viewModel = new ApprovalBlockViewModel(null, new ApprovalBlockConfiguration(), dataProvider);
                return new GeneralComponentView { Content = viewModel };
            };
        }

        protected override Func<IReportComponent> CreateComponentFactory()
        {
            return () => new ApprovalBlockComponent();
        }

        protected override Func<IReportComponent, IReportComponent> CreateCopyFactory()
        {
            // The copy constructor that takes IReportComponent expects the argument to be an
            // ApprovalBlockComponent.
            return component => new ApprovalBlockComponent(component);
        }

        private static readonly Func<IDataProvider, System.Windows.FrameworkElement> componentVisualFactory;
    }
}
