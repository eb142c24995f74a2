using System;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class AudiogramComponentType : ComponentType<AudiogramComponentType>
    {
        /// <summary>
        /// Create audiogram component visual.
        /// </summary>
        /// <returns>An audiogram component visual.</returns>
        public override FrameworkElement CreateReportComponentVisual(
            IDataProvider dataProvider)
        {
            // The factory is built on the first call and reused after that. Every call still makes
            // a new default configuration, view model and view.
            if (visualFactory == null)
            {
                visualFactory = new Func<IDataProvider, FrameworkElement>((provider) =>
                {
                    var componentViewModel =
                        new AudiogramComponentViewModel(
                            new AudiogramConfiguration(),
                            provider);

                    var componentView =
                        new AudiometryComponentView
                        {
                            Content = componentViewModel
                        };

                    // As the measure/arrange/layout update occurs, the visual is updated
                    // with a scaled view which is not desired. In order to make sure that
                    // the audiogram doesn't scale at this point, we force an update of the
                    // visual to ensure that it gets scaled in the sizes appropriately for
                    // the chosen arrange size
                    componentView.Measure(new Size(DefaultWidth, DefaultHeight));
                    // WPF requires Measure before Arrange. UpdateLayout then flushes any pending
                    // layout pass at DefaultWidth by DefaultHeight.
                    componentView.Arrange(new Rect(new Size(DefaultWidth, DefaultHeight)));
                    componentView.UpdateLayout();

                    return componentView;
                });
            }

            return visualFactory(dataProvider);
        }
    }
}
