/*
 * Registers tympanometry test information as an exported report component type and provides its
 * preview visual. CreateReportComponentVisual builds its factory once, caches it in visualFactory,
 * and runs it for each data provider. The view it returns has already been laid out at the default
 * size.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyteRio.Views;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Domain.Model;

namespace ValbeLia.SyteRio.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class TympanometryTestInformationComponentType : ComponentType<TympanometryTestInformationComponentType>
    {
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;

        static TympanometryTestInformationComponentType()
        {
            componentVisualFactory = dataProvider =>
                                         {
                                             // Passes null where
                                             // TympanometryTestInformationComponent passes its
                                             // componentConfiguration. It uses the same false,
                                             // true configuration flags as that component's
                                             // default.
                                             var componentViewModel =
                                                 new TympanometryTestInformationComponentViewModel(
                                                     null,
                                                     new TestInformationConfiguration(false, true),
                                                     dataProvider);

                                             return new TympanometryComponentView { Content = componentViewModel };
                                         };
        }

        /// <summary>
        /// Creates a visual element representing this component.
        /// </summary>
        /// <returns>The component visual.</returns>
        public override FrameworkElement CreateReportComponentVisual(IDataProvider dataProvider)
        {
            // The factory is created on the first call, while visualFactory is null, and reused on
            // every later call.
            if (visualFactory == null)
            {
                visualFactory = provider =>
                                    {
                                        // This factory uses the parameterless
                                        // TestInformationConfiguration, not the false, true flags
                                        // of the static factory.
                                        var componentViewModel =
                                            new TympanometryTestInformationComponentViewModel(
                                                null,
                                                new TestInformationConfiguration(),
                                                provider);

                                        // Here the view model goes into DataContext, whereas the
                                        // static factory sets it as Content.
                                        var componentView =
                                            new TympanometryComponentView
                                                {
                                                    DataContext = componentViewModel
                                                };

                                        // Measure, then Arrange at DefaultWidth by DefaultHeight,
                                        // then UpdateLayout, give the view a computed layout
                                        // before it is returned, even though it is not yet in a
                                        // window. WPF requires Measure before Arrange.
                                        componentView.Measure(new Size(DefaultWidth, DefaultHeight));
                                        componentView.Arrange(new Rect(new Size(DefaultWidth, DefaultHeight)));
                                        componentView.UpdateLayout();

                                        return componentView;
                                    };
            }

            return visualFactory(dataProvider);
        }
    }
}
