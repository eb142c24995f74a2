/*
 * Registers the reflex graph as an exported report component type. It holds the 400 by 180 default
 * size that ReflexGraphComponent falls back to when no size is given.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.SyteRio.Views;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.SyteRio.Model.Components
{
    [Export(typeof(IReportComponentType))]
    public class ReflexGraphComponentType : ComponentType<ReflexGraphComponentType>
    {
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory;
        public static readonly int Height = 180;
        public static readonly int Width = 400;

        static ReflexGraphComponentType()
        {
            // Builds a preview from a default configuration and the provider's design-time flag,
            // wrapped in a TympanometryComponentView.
            ComponentVisualFactory = dataProvider =>
            {
                var componentViewModel = new ReflexGraphComponentViewModel(
                    new ReflexGraphConfiguration(), dataProvider, new Size(Width, Height), dataProvider.IsDesignTime);

                return new TympanometryComponentView { Content = componentViewModel };
            };
        }
    }
}
