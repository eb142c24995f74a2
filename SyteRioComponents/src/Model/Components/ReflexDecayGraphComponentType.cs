/*
 * Registers the reflex decay graph as an exported report component type. It also sets up a static
 * factory that builds a preview visual from a data provider.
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
    public class ReflexDecayGraphComponentType : ComponentType<ReflexDecayGraphComponentType>
	{
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory;
        public static readonly int Height = 180;
        public static readonly int Width = 400;

        static ReflexDecayGraphComponentType()
        {
            // Each call builds a new view model from a default configuration, a fixed 400 by 180
            // size and the provider's design-time flag. That view model becomes the Content of a
            // new TympanometryComponentView.
            ComponentVisualFactory = dataProvider =>
            {
                var componentViewModel = new ReflexDecayGraphComponentViewModel(
                    new ReflexDecayGraphConfiguration(), dataProvider,
                    new Size(Width, Height), dataProvider.IsDesignTime);

                return new TympanometryComponentView { Content = componentViewModel };
            };
        }
    }
}
