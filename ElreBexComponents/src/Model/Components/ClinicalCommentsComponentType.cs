/*
 * Registers clinical comments as a report component type and supplies factories for new components
 * and for copies. Its visual is a general component view around a view model at the default size.
 * The view is measured, arranged and laid out before it is returned.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    [Export(typeof (IReportComponentType))]
    public class ClinicalCommentsComponentType : ComponentType<ClinicalCommentsComponentType>
    {
        public override System.Windows.FrameworkElement CreateReportComponentVisual(IDataProvider dataProvider)
        {
            // The factory is built on the first request and reused after that; each call still
            // produces a new view.
            if (visualFactory == null)
            {
                visualFactory = provider =>
                {
                    var clinicalCommentsViewModel = new ClinicalCommentsViewModel(provider, new Size(DefaultWidth, DefaultHeight));

                    var componentView = new GeneralComponentView {Content = clinicalCommentsViewModel};
                    // Running measure, arrange and a layout update here gives the view its final
                    // size at the default dimensions before it leaves the method.
                    componentView.Measure(new Size(DefaultWidth, DefaultHeight));
                    componentView.Arrange(new Rect(new Size(DefaultWidth, DefaultHeight)));
                    componentView.UpdateLayout();

                    return componentView;
                };
            }

            return visualFactory(dataProvider);
        }

        protected override Func<IReportComponent> CreateComponentFactory()
        {
            return () => new ClinicalCommentsComponent();
        }

        protected override Func<IReportComponent, IReportComponent> CreateCopyFactory()
        {
            return component => new ClinicalCommentsComponent(component);
        }
    }
}
